/*
 * A trigger that swaps the positions of a Player-tagged collider and _target, plays an optional
 * sound, and spawns a timed effect at the player's new position. It then starts a cooldown. If
 * _target is also a PositionSwapper, the cooldown runs on it as well, so its trigger does not fire
 * on the arriving player and swap them straight back.
 */
using System.Collections;
using UnityEngine;

public class PositionSwapper : MonoBehaviour
{
    [SerializeField] private Transform _target;

    [SerializeField] private AudioClip _se;
    [SerializeField] private AudioSource _audioSource;

    [SerializeField] private GameObject _effectPrefab;      // 瞬間エフェクト Prefab
    [SerializeField] private float _effectDuration = 2f;    // エフェクトが消えるまでの時間

    [SerializeField] private float _cooldown = 1f;

    private Collider _collider;

    private bool _ready = true;

    private void Awake()
    {
        _collider = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        if (!_ready) return;

        var targetPos = _target.position;
        var playerPos = other.transform.position;

        other.transform.position = targetPos;
        _target.position = playerPos;

        if (_audioSource != null && _se != null)
        {
            _audioSource.PlayOneShot(_se);
        }

        if (_effectPrefab != null)
        {
            var effect = Instantiate(_effectPrefab, targetPos, Quaternion.identity);
            Destroy(effect, _effectDuration);
        }

        StartCoroutine(Cooldown());

        if (_target.TryGetComponent(out PositionSwapper swapper))
            swapper.StartCoroutine(swapper.Cooldown());
    }

    public IEnumerator Cooldown()
    {
        _ready = false;

        // Disabling the collider stops trigger events during the wait, and _ready blocks entries
        // even when there is no collider.
        if (_collider != null) _collider.enabled = false;

        yield return new WaitForSeconds(_cooldown);

        if (_collider != null) _collider.enabled = true;

        _ready = true;
    }
}
