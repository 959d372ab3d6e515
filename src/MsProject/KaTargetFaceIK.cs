using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// While active, turns the head bone toward the target after the animation has posed it.
    /// </summary>
    public class KaTargetFaceIK : MonoBehaviour
    {
        [SerializeField] private Transform _headBone;
        [SerializeField] private Transform _target;
        private bool _isActive;

        public void SetActive(bool isActive)
        {
            _isActive = isActive;
        }

        private void LateUpdate()
        {
            if (_isActive) _headBone.LookAt(_target);
        }
    }
}
