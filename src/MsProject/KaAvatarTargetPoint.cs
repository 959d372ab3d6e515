using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// One place on the avatar that the insect can hit, with the states its damage and its down play.
    /// </summary>
    public class KaAvatarTargetPoint : MonoBehaviour
    {
        [SerializeField] private string _damageStateName;
        [SerializeField] private float _damageDelay = 1f;
        [SerializeField] private string _downStateName;
        [SerializeField] private KaFinishPoint _finishPoint;
        private AvatarDamageController _damageTarget;

        public string DamageStateName => _damageStateName;
        public float DamageDelay => _damageDelay;
        public string DownStateName => _downStateName;
        public KaFinishPoint FinishPoint => _finishPoint;

        public void SetDamageTarget(AvatarDamageController damageTarget)
        {
            _damageTarget = damageTarget;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player")) _damageTarget.Damage(this);
        }
    }
}
