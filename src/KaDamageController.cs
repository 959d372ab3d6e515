/*
 * Handles the Ka taking hits: it shows remaining health as three icons, knocks the Ka back, spins
 * its model, and ends the game after death. Damage calls Bump, which starts the knockback and the
 * spin as independent fire-and-forget tasks, then removes one health point and plays a sound. The
 * knockback holds the move controller in its Damage state for _knockbackDuration, then hands the
 * current rigidbody velocity back before returning to Play. Two subscriptions made in Start drive
 * the icons from health and hide the object, then call GameOver, after death.
 */
using System;
using Cysharp.Threading.Tasks;
using MsProject;
using R3;
using UnityEngine;

public class KaDamageController : MonoBehaviour
{
    [SerializeField] private Health _health;
    /// <summary>
    /// Needs at least three entries. Index 0 stays visible longest, and index 2 is hidden first.
    /// </summary>
    [SerializeField] private System.Collections.Generic.List<GameObject> _healthImages;
    [SerializeField] private KaMoveController _moveController;
    [SerializeField] private Rigidbody _rigidbody;

    [SerializeField] private float _knockbackPower = 3f;
    [SerializeField] private float _knockbackDuration = 0.2f;

    [SerializeField] private Transform _targetObject;
    [SerializeField] private float _spinDuration = 1.0f;
    [SerializeField] private float _spinSpeed = 720f;
    [SerializeField] private float _spinReturnDuration = 0.3f;
    [SerializeField] private AudioClip _damageSE;
    // The model's pose before the first spin; a hit during a spin returns to it, not to the
    // mid-spin pose.
    private Quaternion? _originalRotation;
    private void Start()
    {
        // Only the values 0 to 3 change the icons; any other value leaves them as they are.
        _health.CurrentHealth.Subscribe(x =>
        {
            switch (x)
            {
                case 3:
                    _healthImages[0].SetActive(true);
                    _healthImages[1].SetActive(true);
                    _healthImages[2].SetActive(true);
                    break;
                case 2:
                    _healthImages[0].SetActive(true);
                    _healthImages[1].SetActive(true);
                    _healthImages[2].SetActive(false);
                    break;
                case 1:
                    _healthImages[0].SetActive(true);
                    _healthImages[1].SetActive(false);
                    _healthImages[2].SetActive(false);
                    break;
                case 0:
                    _healthImages[0].SetActive(false);
                    _healthImages[1].SetActive(false);
                    _healthImages[2].SetActive(false);
                    break;
            }
        }).AddTo(this);

        // Skip(1) ignores the replayed initial value. After death the handler waits 1.5 s,
        // deactivates this object, then waits 3 s more before GameOver.
        _health.IsDead.Skip(1).Subscribe(async x =>
        {
            if (x)
            {
                await UniTask.Delay(TimeSpan.FromSeconds(1.5));
                
                gameObject.SetActive(false);
                
                await UniTask.Delay(TimeSpan.FromSeconds(3));
                
                SingletonMonoBehaviour<KaGameManager>.Instance.GameOver();
            }
        }).AddTo(this);
    }

    public void Damage()
    {
        Bump();

        _health.TakeDamage(1);
        if (_damageSE != null && MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance != null)
            MsProject.SingletonDontDestroyMonoBehaviour<MsProject.AudioManager>.Instance.PlayOneShot(_damageSE, MsProject.EAudioType.SE);
    }

    public void Bump()
    {
        KnockbackAsync().Forget();
        SpinAsync().Forget();
    }

    private async UniTaskVoid KnockbackAsync()
    {
        if (_moveController == null || _rigidbody == null)
        {
            return;
        }

        _moveController.SetState(EKaState.Damage);
        // Pushes the body backwards along its own facing. With power 3 it moves at 3 units per
        // second opposite transform.forward.
        _rigidbody.velocity = -transform.forward * _knockbackPower;

        await UniTask.Delay(TimeSpan.FromSeconds(_knockbackDuration));

        // Checked again because the references may have been destroyed during the wait.
        if (_moveController == null || _rigidbody == null)
        {
            return;
        }

        // The velocity left after the knockback goes to the move controller, so movement resumes
        // from it.
        _moveController.InjectVelocity(_rigidbody.velocity);
        _moveController.SetState(EKaState.Play);
    }

    private async UniTaskVoid SpinAsync()
    {
        if (_targetObject == null)
        {
            return;
        }

        // Each new spin still rotates from the model's current pose; only the end pose is shared.
        var originalRotation = _originalRotation ??= _targetObject.localRotation;
        float elapsed = 0f;

        while (elapsed < _spinDuration)
        {
            // Rotates about the local X axis at _spinSpeed degrees per second. With 720 and a
            // 1-second duration, that is about two full turns.
            _targetObject.Rotate(Vector3.right, _spinSpeed * Time.deltaTime, Space.Self);
            elapsed += Time.deltaTime;
            await UniTask.Yield();
        }

        float returnElapsed = 0f;
        var rotationAtReturnStart = _targetObject.localRotation;
        // Slerps from wherever the spin stopped back to the stored pose. Slerp clamps t, so a
        // last-frame t slightly above 1 is harmless, and the pose is set exactly afterwards.
        while (returnElapsed < _spinReturnDuration)
        {
            if (_targetObject == null)
            {
                return;
            }

            returnElapsed += Time.deltaTime;
            float t = returnElapsed / _spinReturnDuration;
            _targetObject.localRotation = Quaternion.Slerp(rotationAtReturnStart, originalRotation, t);
            await UniTask.Yield();
        }

        if (_targetObject == null)
        {
            return;
        }

        _targetObject.localRotation = originalRotation;
    }
}
