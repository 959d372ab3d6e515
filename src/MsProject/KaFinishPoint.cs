using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Shown while the avatar is down. The insect touching it hides it and starts the finisher.
    /// </summary>
    public class KaFinishPoint : MonoBehaviour
    {
        [SerializeField] private AvatarDamageController _avatarDamageController;

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player")) return;

            SetActive(false);
            _avatarDamageController.ExecuteFinish();
        }
    }
}
