using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Shakes the listed bones about their rest positions, dying out over a short time.
    /// </summary>
    public class NormalShakeManager : MonoBehaviour
    {
        [SerializeField] private List<Transform> _bones = new();
        [SerializeField] private float _amplitude = 0.02f;
        [SerializeField] private float _frequency = 30f;
        [SerializeField] private float _duration = 0.5f;
        private readonly Dictionary<Transform, Vector3> _restPositions = new();

        public void AllJiggle()
        {
            foreach (var bone in _bones) StartCoroutine(Jiggle(bone));
        }

        private IEnumerator Jiggle(Transform bone)
        {
            // The rest position is taken once, so a shake that starts during another does not drift.
            if (!_restPositions.TryGetValue(bone, out var rest)) _restPositions[bone] = rest = bone.localPosition;
            for (float elapsed = 0; elapsed < _duration; elapsed += Time.deltaTime)
            {
                var strength = _amplitude * (1 - elapsed / _duration);
                bone.localPosition = rest + Vector3.up * (Mathf.Sin(elapsed * _frequency) * strength);
                yield return null;
            }

            bone.localPosition = rest;
        }
    }
}
