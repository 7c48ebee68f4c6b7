/// <summary>
/// Immutable record of one animation event: its kind, its point in the clip as normalized time, and
/// a world position; GetEventType turns a raw event name into a kind.
/// </summary>
public class AnimationEvent
{
    public AnimationEvent( AnimationEventType type, float normalizedTime, UnityEngine.Vector3 position )
    {
        Type = type;
        NormalizedTime = normalizedTime;
        Position = position;
    }

    public static AnimationEventType GetEventType( string s )
    {
        // Lower-casing happens before every "root/" is removed, so "Root/GunFire" and "gunfire"
        // both give FireGun; any unlisted name, including an empty one, gives None, and a null
        // name throws.
        switch ( s.ToLower().Replace( "root/", string.Empty ) )
        {
            case "clash":
                return AnimationEventType.Clash;
            case "armorhit":
                return AnimationEventType.ArmorHit;
            case "arrowfire":
                return AnimationEventType.FireArrow;
            case "arrowhit":
                return AnimationEventType.ArrowHit;
            case "canfire":
                return AnimationEventType.CannonFire;
            case "dust":
                return AnimationEventType.Dust;
            case "gunfire":
                return AnimationEventType.FireGun;
            case "gunhit":
                return AnimationEventType.GunHit;
            case "misfire":
                return AnimationEventType.GunMisfire;
            case "shuriken":
                return AnimationEventType.ThrowShuriken;
            case "torch":
                return AnimationEventType.ThrowTorch;

            default:
                return AnimationEventType.None;
        }
    }

    /// <summary>
    /// All three fields are set once by the constructor and cannot change afterward.
    /// </summary>
    public readonly AnimationEventType Type;
    public readonly float NormalizedTime;
    public readonly UnityEngine.Vector3 Position;
}
