using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Sets the face's blend shapes from presets: the damage face for a while, otherwise one of the default
    /// faces.
    /// </summary>
    public class UnitShape : MonoBehaviour
    {
        [SerializeField] private SkinnedMeshRenderer _faceRenderer;
        [SerializeField] private List<ScriptableShapeKeywordData> _defaultFaces = new();
        [SerializeField] private ScriptableShapeKeywordData _damageShape;
        [SerializeField] private float _damageFadeSeconds = 0.1f;
        [SerializeField] private float _damageHoldSeconds = 1f;
        private int _defaultFaceIndex;
        private int _presetCount;

        /// <summary>
        /// Weights move to the preset over fadeSeconds, at once when it is not positive; shapes the preset does
        /// not name go to 0. After a positive holdSeconds the default face returns, unless a newer preset came.
        /// </summary>
        public async void SetShapePreset(ScriptableShapeKeywordData preset, float fadeSeconds, float holdSeconds)
        {
            var count = ++_presetCount;
            var mesh = _faceRenderer.sharedMesh;
            var from = new float[mesh.blendShapeCount];
            var to = new float[from.Length];
            for (var i = 0; i < from.Length; i++) from[i] = _faceRenderer.GetBlendShapeWeight(i);
            foreach (var keyword in preset.Keywords)
            {
                var index = mesh.GetBlendShapeIndex(keyword.Name);
                if (index >= 0) to[index] = keyword.Weight;
            }

            for (float elapsed = 0; elapsed < fadeSeconds; elapsed += Time.deltaTime)
            {
                SetWeights(from, to, elapsed / fadeSeconds);
                await UniTask.Yield();
                if (count != _presetCount) return;
            }

            SetWeights(from, to, 1);
            if (holdSeconds <= 0) return;

            await UniTask.Delay(TimeSpan.FromSeconds(holdSeconds));
            if (count == _presetCount) SetDefaultFace(_defaultFaceIndex);
        }

        public void PlayDamageShape()
        {
            SetShapePreset(_damageShape, _damageFadeSeconds, _damageHoldSeconds);
        }

        public void SetDefaultFace(int index)
        {
            _defaultFaceIndex = index;
            SetShapePreset(_defaultFaces[index], 0, 0);
        }

        private void SetWeights(float[] from, float[] to, float t)
        {
            for (var i = 0; i < to.Length; i++) _faceRenderer.SetBlendShapeWeight(i, Mathf.Lerp(from[i], to[i], t));
        }
    }
}
