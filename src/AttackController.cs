using UnityEngine;

/// <summary>
/// Counts the time since the current attack motion started. AttackState sets it back to 0 on entry.
/// </summary>
public class AttackController : MonoBehaviour
{
    public float MotionTimer;

    private void Update()
    {
        MotionTimer += Time.deltaTime;
    }
}
