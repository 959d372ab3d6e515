using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Gives access to the scene's one T. A destroyed instance is looked up again, so a reloaded scene's copy
    /// is found.
    /// </summary>
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }
}
