using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Gathers a unit's parts, so other scripts reach them through one component.
    /// </summary>
    public class UnitComponentBase : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private CharacterInfo _characterInfo;
        [SerializeField] private Health _health;
        [SerializeField] private UnitMotion _unitMotion;

        public Animator Animator => _animator;
        public CharacterInfo CharacterInfo => _characterInfo;
        public Health Health => _health;
        public UnitMotion UnitMotion => _unitMotion;
    }
}
