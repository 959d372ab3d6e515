/*
 * A trigger volume that teleports a Player-tagged collider to the nearest of its listed point
 * transforms. Points are compared by squared distance, which orders them the same as true distance
 * without a square root. Null entries are skipped, and an empty list leaves the player where it
 * is.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeadPlane : MonoBehaviour
{
    [SerializeField] private List<Transform> _points = new();

    private void CollectChildren()
    {
        _points.Clear();
        foreach (Transform child in transform)
        {
            _points.Add(child);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        Transform nearest = GetNearest(other.transform.position);
        if (nearest == null) return;

        other.transform.position = nearest.position;
    }

    private Transform GetNearest(Vector3 from)
    {
        Transform best = null;
        float minSqr = float.MaxValue;

        foreach (Transform p in _points)
        {
            if (p == null) continue;
            float sqr = (p.position - from).sqrMagnitude;
            if (sqr < minSqr)
            {
                minSqr = sqr;
                best = p;
            }
        }

        return best;
    }
}
