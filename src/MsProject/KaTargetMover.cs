using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Walks the avatar after its target while chasing: she faces it and stops short of it. Heights are left
    /// out, so she stays on the ground.
    /// </summary>
    public class KaTargetMover : MonoBehaviour
    {
        [SerializeField] private float _speed = 1.5f;
        [SerializeField] private float _stopDistance = 1f;
        [SerializeField] private float _frontAngle = 45f;
        private Transform _target;
        private bool _isChasing;

        public bool IsTargetInFront =>
            _target != null && Vector3.Angle(Flat(transform.forward), Flat(_target.position - transform.position)) <= _frontAngle;

        public void SetTarget(Transform target)
        {
            _target = target;
        }

        public void SetChasing(bool isChasing)
        {
            _isChasing = isChasing;
        }

        private void Update()
        {
            if (!_isChasing || _target == null) return;

            var toTarget = Flat(_target.position - transform.position);
            if (toTarget.sqrMagnitude <= 0) return;

            transform.rotation = Quaternion.LookRotation(toTarget);
            var step = Mathf.Min(_speed * Time.deltaTime, toTarget.magnitude - _stopDistance);
            if (step > 0) transform.position += toTarget.normalized * step;
        }

        private static Vector3 Flat(Vector3 vector) => new(vector.x, 0, vector.z);
    }
}
