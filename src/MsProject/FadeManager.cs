using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MsProject
{
    /// <summary>
    /// Loads a scene behind its own fade. It is kept across scene loads, so the fade outlives the old scene.
    /// </summary>
    public class FadeManager : SingletonDontDestroyMonoBehaviour<FadeManager>
    {
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private float _fadeDuration = 0.5f;

        public async UniTask AsyncLoadScene(string sceneName)
        {
            await _canvasGroup.FadeAlpha(1, _fadeDuration);
            SceneManager.LoadScene(sceneName);
            await _canvasGroup.FadeAlpha(0, _fadeDuration);
        }
    }
}
