/*
 * Plays the clip of a named voice from an inspector-filled list on the unit's audio source;
 * PlayDamageDeadVoice passes its keyword straight to PlayVoice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Plays the unit's voices by name.
    /// </summary>
    public class UnitVoice : MonoBehaviour
    {
        [Serializable]
        public class Voice
        {
            public string Name;
            public AudioClip Clip;
        }

        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private List<Voice> _voices = new();

        public void PlayVoice(string voiceName)
        {
            // The first entry with the name wins; an unknown name plays nothing.
            var voice = _voices.Find(v => v.Name == voiceName);
            if (voice != null) _audioSource.PlayOneShot(voice.Clip);
        }

        public void PlayDamageDeadVoice(string keyword)
        {
            PlayVoice(keyword);
        }
    }
}
