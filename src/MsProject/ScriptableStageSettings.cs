using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// A stage's gauge maxima and the start points of its hunt.
    /// </summary>
    public class ScriptableStageSettings : ScriptableObject
    {
        [SerializeField] private float _huntMaxValue = 10;
        [SerializeField] private float _suckMaxValue = 15;
        [SerializeField] private string _huntAvatarStartPointId;
        [SerializeField] private string _huntKaStartPointId;

        public float HuntMaxValue => _huntMaxValue;
        public float SuckMaxValue => _suckMaxValue;
        public string HuntAvatarStartPointId => _huntAvatarStartPointId;
        public string HuntKaStartPointId => _huntKaStartPointId;
    }
}
