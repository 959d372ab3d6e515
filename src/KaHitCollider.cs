/*
 * Calls Damage on any collider entering this trigger that carries a KaDamageController.
 */
using UnityEngine;

public class KaHitCollider : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent<KaDamageController>(out var damage))
        {
            damage.Damage();
        }
    }
}
