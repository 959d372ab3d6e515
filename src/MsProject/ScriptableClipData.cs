using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// A sound as an asset, so several objects can share it.
    /// </summary>
    public class ScriptableClipData : ScriptableObject
    {
        [SerializeField] private AudioClip _clip;

        public AudioClip Clip => _clip;
    }
}
