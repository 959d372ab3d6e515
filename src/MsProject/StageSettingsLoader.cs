using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Makes the scene's stage settings the current ones when the scene wakes up.
    /// </summary>
    public class StageSettingsLoader : MonoBehaviour
    {
        [SerializeField] private ScriptableStageSettings _stageSettings;

        public static ScriptableStageSettings Current { get; private set; }

        private void Awake()
        {
            Current = _stageSettings;
        }
    }
}
