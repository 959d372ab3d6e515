/*
 * Holds a character's face, voice and bone shake components in serialized fields and exposes each
 * through a read-only property; Stage fills all three when building the avatar.
 */
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// A character's face, voice and bone shake.
    /// </summary>
    public class CharacterInfo : MonoBehaviour
    {
        [SerializeField] private UnitShape _unitShape;
        [SerializeField] private UnitVoice _unitVoice;
        [SerializeField] private NormalShakeManager _normalShakeManager;

        public UnitShape UnitShape => _unitShape;
        public UnitVoice UnitVoice => _unitVoice;
        public NormalShakeManager NormalShakeManager => _normalShakeManager;
    }
}
