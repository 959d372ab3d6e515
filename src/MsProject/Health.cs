using R3;
using UnityEngine;

namespace MsProject
{
    /// <summary>
    /// A unit's health points. Damage never takes them below 0, and at 0 the unit is dead.
    /// </summary>
    public class Health : MonoBehaviour
    {
        [SerializeField] private int _maxHealth = 3;
        private ReactiveProperty<int> _currentHealth;

        public ReadOnlyReactiveProperty<int> CurrentHealth => _currentHealth;
        public ReadOnlyReactiveProperty<bool> IsDead { get; private set; }

        private void Awake()
        {
            _currentHealth = new ReactiveProperty<int>(_maxHealth);
            IsDead = _currentHealth.Select(x => x <= 0).ToReadOnlyReactiveProperty();
        }

        public void TakeDamage(int damage)
        {
            _currentHealth.Value = Mathf.Max(_currentHealth.Value - damage, 0);
        }

        public void FullHeal()
        {
            _currentHealth.Value = _maxHealth;
        }
    }
}
