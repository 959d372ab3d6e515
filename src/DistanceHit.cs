/*
 * Deals repeated damage to the player while this object is within a per-part distance of chosen
 * player body parts. Start resolves each configured body type to a transform through PlayerHBody.
 * Update then checks those transforms in order and, on the first one in range, calls DamagePlay
 * and waits _damageSpan seconds before checking again.
 */
using System;
using System.Collections.Generic;
using LorvoLor;
using MsProject;
using UnityEngine;

public class DistanceHit : MonoBehaviour
{
    [Serializable]
    public class HBodyEntry
    {
        public EHBodyType HBodyType;
        public float Distance = 0.1f;
    }

    [SerializeField] private List<HBodyEntry> _targets = new();
    [SerializeField] private EAdditiveType _additiveType;
    [SerializeField] private int   _damageValue = 1;
    [SerializeField] private float _damageSpan = 0.5f;

    [SerializeField] private Transform   _effectPlayPosition;
    [SerializeField] private GameObject   _hitEffect;
    [SerializeField] private ScriptableClipData _clipData;
    [SerializeField] private string _voiceKeyword;

    private PlayerDamageController _playerDamageController;
    private UnitComponentBase       _playerComponentBase;

    private List<(Transform T, float Distance)> _resolvedTargets = new();

    private float _timer;

    private void Start()
    {
        _playerComponentBase      = PlayerManager.Instance.PlayerComponentBase;
        _playerDamageController   = _playerComponentBase.GetComponent<PlayerDamageController>();

        var hBody = _playerComponentBase.GetComponent<PlayerHBody>();
        // Without a PlayerHBody the resolved list stays empty, so Update returns at once and no
        // distance damage is ever dealt.
        if (hBody == null) return;

        foreach (var entry in _targets)
        {
            Transform t = hBody.GetHBody(entry.HBodyType);
            // Body types that map to no transform are dropped rather than stored, so Update can
            // read t.position without a null check.
            if (t != null)
                _resolvedTargets.Add((t, entry.Distance));
        }
    }

    private void Update()
    {
        if (_resolvedTargets.Count == 0) return;

        if (_timer > 0)
        {
            _timer -= Time.deltaTime;
            return;
        }

        foreach ((Transform t, float dist) in _resolvedTargets)
        {
            if (Vector3.Distance(transform.position, t.position) <= dist)
            {
                DamagePlay();
                // Example: with _damageSpan 0.5 the timer counts down over frames and checks
                // resume once it reaches zero or below, so there is at most one hit per half
                // second.
                _timer = _damageSpan;
                return;
            }
        }
    }

    public void DamagePlay()
    {
        _playerDamageController.DamageHealth(_damageValue);
        _playerComponentBase.UnitMotion.AdditivePlay(_additiveType);
        LorvoLor.MyFunctions.PlayEffect(_effectPlayPosition != null ? _effectPlayPosition.gameObject : gameObject, _hitEffect);
        SingletonDontDestroyMonoBehaviour<AudioManager>.Instance.PlayOneShotClipData(_clipData);

        _playerComponentBase.CharacterInfo.UnitVoice?.PlayDamageDeadVoice(_voiceKeyword);
    }
}
