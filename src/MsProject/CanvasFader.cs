using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Darkens and clears the screen with a full-screen CanvasGroup. The token is not watched: a fade runs to
    /// its end.
    /// </summary>
    public class CanvasFader : SingletonMonoBehaviour<CanvasFader>
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private float _fadeDuration = 0.5f;

        /// <summary> アルファ1へ：画面が暗くなる </summary>
        public UniTask FadeIn(CancellationToken token = default) => _canvasGroup.FadeAlpha(1, _fadeDuration);

        public UniTask FadeOut(CancellationToken token = default) => _canvasGroup.FadeAlpha(0, _fadeDuration);
    }
}
