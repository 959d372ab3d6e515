using UnityEngine;

namespace MsProject
{
    public enum EAudioType
    {
        SE,
    }

    /// <summary>
    /// Plays one-shot sounds on its own AudioSource, kept across scene loads.
    /// </summary>
    public class AudioManager : SingletonDontDestroyMonoBehaviour<AudioManager>
    {
        [SerializeField] private AudioSource _seSource;

        public void PlayOneShot(AudioClip clip, EAudioType type)
        {
            _seSource.PlayOneShot(clip);
        }

        public void PlayOneShotClipData(ScriptableClipData clipData)
        {
            PlayOneShot(clipData.Clip, EAudioType.SE);
        }
    }
}
