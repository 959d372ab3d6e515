using System;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Puts a short message on screen, then fades it out.
    /// </summary>
    public class FloatingTextDisplay : SingletonMonoBehaviour<FloatingTextDisplay>
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private float _showSeconds = 2f;
        [SerializeField] private float _fadeSeconds = 0.5f;
        private int _shownCount;

        public async void Show(string message)
        {
            var shown = ++_shownCount;
            _text.text = message;
            _canvasGroup.alpha = 1;
            await UniTask.Delay(TimeSpan.FromSeconds(_showSeconds));
            // A newer message keeps the screen for its own time.
            if (shown == _shownCount) await _canvasGroup.FadeAlpha(0, _fadeSeconds);
        }
    }
}
