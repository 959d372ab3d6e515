/// <summary>
/// The body parts that PlayerHBody can point at.
/// </summary>
public enum EHBodyType
{
    Head,
    Neck,
    Chest,
    Hip,
}
