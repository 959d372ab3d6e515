/*
 * Holds the player's serialized item and body damage lists, a finish particle, and a map from body
 * type to transform, all exposed through getters. The getters return the list fields themselves,
 * so a caller that modifies a list modifies this component's data.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

public class PlayerHBody : SerializedMonoBehaviour
{
    [SerializeField] private List<PlayerDamageController.ActiveItemInfo> _activeItemInfos = new();
    [SerializeField] private List<PlayerDamageController.BodyDamageInfo> _bodyItemInfos = new();
    [SerializeField] private Dictionary<EHBodyType, Transform> _hBodys = new();

    [SerializeField] private GameObject _finishPerticle;

    public Transform GetHBody(EHBodyType hBody)
    {
        // Scans the dictionary linearly; a body type with no entry returns null.
        foreach (var h in _hBodys)
        {
            if (hBody == h.Key) return h.Value;
        }

        return default;
    }

    public GameObject GetFinishPerticle()
    {
        return _finishPerticle;
    }

    public List<PlayerDamageController.ActiveItemInfo> GetActiveItemInfos()
    {
        return _activeItemInfos;
    }

    public List<PlayerDamageController.BodyDamageInfo> GetBodyItemInfos()
    {
        return _bodyItemInfos;
    }
}
