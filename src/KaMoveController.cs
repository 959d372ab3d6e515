using UnityEngine;

public enum EKaState
{
    Event,
    Play,
    Damage,
}

/// <summary>
/// Flies the insect. Only in Play does it steer toward the input; in Event and Damage the rigidbody keeps
/// whatever velocity it was given.
/// </summary>
public class KaMoveController : MonoBehaviour
{
    [SerializeField] private Rigidbody _rigidbody;
    [SerializeField] private float _speed = 3f;
    [Tooltip("大きいほど入力の方向へ早く向きを変える")]
    [SerializeField] private float _steering = 5f;

    private EKaState _state = EKaState.Event;
    private Vector3 _velocity;

    public void SetState(EKaState state)
    {
        _state = state;
    }

    /// <summary>
    /// Steering goes on from this velocity, so a knockback slows down instead of stopping dead.
    /// </summary>
    public void InjectVelocity(Vector3 velocity)
    {
        _velocity = velocity;
    }

    private void Update()
    {
        if (_state != EKaState.Play) return;

        var input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        _velocity = Vector3.Lerp(_velocity, input * _speed, _steering * Time.deltaTime);
        _rigidbody.velocity = _velocity;
    }
}
