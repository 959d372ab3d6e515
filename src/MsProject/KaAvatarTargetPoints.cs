using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// The avatar's points that the insect can hit, shown only during the hunt.
    /// </summary>
    public class KaAvatarTargetPoints : MonoBehaviour
    {
        public void SetDamageTarget(AvatarDamageController damageTarget)
        {
            foreach (var point in GetComponentsInChildren<KaAvatarTargetPoint>(true)) point.SetDamageTarget(damageTarget);
        }

        public void SetActive(bool isActive)
        {
            foreach (var point in GetComponentsInChildren<KaAvatarTargetPoint>(true)) point.gameObject.SetActive(isActive);
        }
    }
}
