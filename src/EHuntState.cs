/// <summary>
/// The avatar's hunt loop. Off is first, so it is the starting value.
/// </summary>
public enum EHuntState
{
    Off,
    Hunt,
    Attack,
    Damage,
    Down,
}
