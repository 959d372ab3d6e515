using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// The avatar's sight. While the watched insect is within the view angle and distance of the eye, the hunt
    /// gauge fills by _huntPerSecond.
    /// </summary>
    public class KaVisionHuntGauge : MonoBehaviour
    {
        [SerializeField] private Transform _eye;
        [SerializeField] private float _viewAngle = 60f;
        [SerializeField] private float _viewDistance = 5f;
        [SerializeField] private float _huntPerSecond = 1f;
        private GameObject _watchTarget;
        private bool _isActive;

        public bool IsInSight
        {
            get
            {
                if (!_isActive || _watchTarget == null) return false;

                var toTarget = _watchTarget.transform.position - _eye.position;
                return toTarget.magnitude <= _viewDistance && Vector3.Angle(_eye.forward, toTarget) <= _viewAngle;
            }
        }

        public void SetWatchTarget(GameObject target)
        {
            _watchTarget = target;
        }

        public void SetActive(bool isActive)
        {
            _isActive = isActive;
        }

        private void Update()
        {
            if (IsInSight) KaGameManager.Instance.AddHunt(_huntPerSecond * Time.deltaTime);
        }
    }
}
