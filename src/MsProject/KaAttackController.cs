using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// The insect's sucking attack. The hunt start cancels it and pulls the insect away from the avatar.
    /// </summary>
    public class KaAttackController : MonoBehaviour
    {
        [SerializeField] private float _retreatDistance = 1f;

        public void CancelAttack()
        {
            KaGameManager.Instance.LoopEnd();
        }

        public void DetachAndRetreat()
        {
            transform.SetParent(null);
            transform.position -= transform.forward * _retreatDistance;
        }
    }
}
