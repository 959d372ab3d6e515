/*
 * Hands an amount of damage to the Health component reached through the unit component set in the
 * inspector.
 */
using System;
using MsProject;
using UnityEngine;

/// <summary>
/// Takes damage for the player's unit.
/// </summary>
public class PlayerDamageController : MonoBehaviour
{
    [Serializable]
    public class ActiveItemInfo { }

    [Serializable]
    public class BodyDamageInfo { }

    [SerializeField] private UnitComponentBase _unitComponent;

    public void DamageHealth(int damage)
    {
        _unitComponent.Health.TakeDamage(damage);
    }
}
