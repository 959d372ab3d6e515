using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// Points the scene's scripts at the player's unit.
    /// </summary>
    public class PlayerManager : SingletonMonoBehaviour<PlayerManager>
    {
        [SerializeField] private UnitComponentBase _playerComponentBase;

        public UnitComponentBase PlayerComponentBase => _playerComponentBase;
    }
}
