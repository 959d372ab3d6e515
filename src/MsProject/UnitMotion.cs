using UnityEngine;

namespace MsProject
{
    public enum EAdditiveType
    {
        Small,
    }

    /// <summary>
    /// Plays the unit's additive motions, each a state named after its type on the additive layer.
    /// </summary>
    public class UnitMotion : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private int _additiveLayer = 1;
        [SerializeField] private float _fadeDuration = 0.1f;

        public void AdditivePlay(EAdditiveType type)
        {
            _animator.CrossFade(type.ToString(), _fadeDuration, _additiveLayer);
        }
    }
}
