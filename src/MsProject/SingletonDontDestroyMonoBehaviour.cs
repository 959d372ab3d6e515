namespace MsProject
{
    /// <summary>
    /// A singleton kept across scene loads. A second copy, such as the one a reloaded scene brings, destroys
    /// itself.
    /// </summary>
    public class SingletonDontDestroyMonoBehaviour<T> : SingletonMonoBehaviour<T> where T : UnityEngine.MonoBehaviour
    {
        protected virtual void Awake()
        {
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }
    }
}
