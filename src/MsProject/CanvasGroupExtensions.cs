using Cysharp.Threading.Tasks;
using UnityEngine;

namespace MsProject
{
    public static class CanvasGroupExtensions
    {
        /// <summary>
        /// Moves alpha from where it is to the given value over the seconds, one step a frame.
        /// </summary>
        public static async UniTask FadeAlpha(this CanvasGroup group, float alpha, float seconds)
        {
            var start = group.alpha;
            for (float elapsed = 0; elapsed < seconds; elapsed += Time.deltaTime)
            {
                group.alpha = Mathf.Lerp(start, alpha, elapsed / seconds);
                await UniTask.Yield();
            }

            group.alpha = alpha;
        }
    }
}
