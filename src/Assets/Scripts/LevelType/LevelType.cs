/// <summary>
/// The lighting and art set of a battle level; selects the shaders, colours and building art of LevelTypeTuningValues.
/// </summary>
public enum LevelType
{
    DefaultMorning,
    DefaultNight,
    DefaultNight_day_shadows,
    DefaultSunrise,
    DefaultSunset,
    BrownDay,
    BrownNight,
    GreyDay,
    PaleBrownDay,
    PaleYellowDay,
    PurpleDay,
    PurpleMorning,
    Swamp_morning
}
