using System.Collections.Generic;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Puts the avatar in one of its idle poses at random.
    /// </summary>
    public class AvatarPoseController : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private List<string> _poseStateNames = new();

        public void PlayRandomPose()
        {
            _animator.CrossFade(_poseStateNames[Random.Range(0, _poseStateNames.Count)], 0.25f);
        }
    }
}
