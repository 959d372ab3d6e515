using System;

/// <summary>
/// One finish motion. A negative ReturnDelayOverride keeps the controller's own return delay.
/// </summary>
[Serializable]
public class FinishMoveEntry
{
    public string MotionName;
    public float ReturnDelayOverride = -1;
}
