/*
 * Looks up Transform, Transform[], Shader, Color and float settings for a LevelType value, reading
 * every one of them from the single tuning object cached in m_lttv. Each method switches over the
 * same thirteen named level types and sends any other value to a default branch that reads the
 * matching Default field. The Transform, Transform[] and Shader lookups check the type's own field
 * first and use the Default field when that check finds null, so a type's override can be left
 * empty. The Color and float lookups have no such fallback and return the type's own field as it
 * is. The methods write nothing themselves and share no state except m_lttv, so they can be called
 * in any order and any number of times.
 */
using UnityEngine;

/// <summary>
/// Being static, the class is never instantiated and callers name it directly. Its only state is
/// m_lttv, which is initialized once, and every method after that is a plain read through it.
/// </summary>
public static class LevelTypeHelper
{
    /// <summary>
    /// C# runs this initializer once, before m_lttv is first read, and the readonly modifier stops
    /// it from being reassigned later. If Level.LevelTypeTuningValues is null at that moment,
    /// m_lttv stays null for the rest of the run and every method here throws
    /// NullReferenceException. If Level.LevelTypeTuningValues later returns a different object,
    /// these methods go on reading the first one. If evaluating it throws, type initialization
    /// fails and each later call into this class throws TypeInitializationException.
    /// </summary>
    private static readonly LevelTypeTuningValues m_lttv = Level.LevelTypeTuningValues;
    
    /// <summary>
    /// Returns the Path3 transform for levelType. Each case uses an explicit != null test rather
    /// than ??, because on a Transform that test goes through UnityEngine.Object's overloaded
    /// equality, which also treats a destroyed or unassigned object as null. The ?? operator would
    /// only see a true null reference and would return the dead object instead of DefaultPath3.
    /// </summary>
    public static Transform Path3(LevelType levelType)
    {
        // Exactly thirteen level types are named here. Any other value reaches the default branch,
        // whether it is another enum member or an integer cast to LevelType that no member names.
        switch (levelType)
        {
             // Worked case: when DefaultNightPath3 is assigned, Path3(LevelType.DefaultNight)
             // returns it. If that object is later destroyed, the same call returns DefaultPath3
             // from then on, and the tuning data does not need to change.
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath3 != null ? m_lttv.DefaultNightPath3 : m_lttv.DefaultPath3;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath3 != null ? m_lttv.DefaultMorningPath3 : m_lttv.DefaultPath3;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath3 != null ? m_lttv.PurpleDayPath3 : m_lttv.DefaultPath3;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath3 != null ? m_lttv.PaleBrownDayPath3 : m_lttv.DefaultPath3;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath3 != null ? m_lttv.PaleYellowDayPath3 : m_lttv.DefaultPath3;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath3 != null ? m_lttv.PurpleMorningPath3 : m_lttv.DefaultPath3;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath3 != null ? m_lttv.DefaultSunsetPath3 : m_lttv.DefaultPath3;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath3 != null ? m_lttv.DefaultSunrisePath3 : m_lttv.DefaultPath3;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath3 != null ? m_lttv.Swamp_morningPath3 : m_lttv.DefaultPath3;
             case LevelType.GreyDay: return m_lttv.GreyDayPath3 != null ? m_lttv.GreyDayPath3 : m_lttv.DefaultPath3;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath3 != null ? m_lttv.DefaultNight_day_shadowsPath3 : m_lttv.DefaultPath3;
             case LevelType.BrownDay: return m_lttv.BrownDayPath3 != null ? m_lttv.BrownDayPath3 : m_lttv.DefaultPath3;
             case LevelType.BrownNight: return m_lttv.BrownNightPath3 != null ? m_lttv.BrownNightPath3 : m_lttv.DefaultPath3;
            // DefaultPath3 is returned without any null test. If it is also empty, Path3 gives
            // callers null, or an object that compares equal to null, for every level type that
            // has no usable override of its own.
            default: return m_lttv.DefaultPath3;
        }
    }
    
    /// <summary>
    /// Works like Path3 but reads the Path30 fields. The two methods resolve separately. For
    /// example, if BrownDayPath30 is set and BrownDayPath3 is not, Path30(BrownDay) returns
    /// BrownDayPath30 while Path3(BrownDay) returns DefaultPath3.
    /// </summary>
    public static Transform Path30(LevelType levelType)
    {
        switch (levelType)
        {
             // The fallback is never a sibling type. An empty PurpleMorningPath30 does not borrow
             // DefaultMorningPath30 or PurpleDayPath30; it goes straight to DefaultPath30.
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath30 != null ? m_lttv.DefaultNightPath30 : m_lttv.DefaultPath30;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath30 != null ? m_lttv.DefaultMorningPath30 : m_lttv.DefaultPath30;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath30 != null ? m_lttv.PurpleDayPath30 : m_lttv.DefaultPath30;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath30 != null ? m_lttv.PaleBrownDayPath30 : m_lttv.DefaultPath30;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath30 != null ? m_lttv.PaleYellowDayPath30 : m_lttv.DefaultPath30;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath30 != null ? m_lttv.PurpleMorningPath30 : m_lttv.DefaultPath30;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath30 != null ? m_lttv.DefaultSunsetPath30 : m_lttv.DefaultPath30;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath30 != null ? m_lttv.DefaultSunrisePath30 : m_lttv.DefaultPath30;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath30 != null ? m_lttv.Swamp_morningPath30 : m_lttv.DefaultPath30;
             case LevelType.GreyDay: return m_lttv.GreyDayPath30 != null ? m_lttv.GreyDayPath30 : m_lttv.DefaultPath30;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath30 != null ? m_lttv.DefaultNight_day_shadowsPath30 : m_lttv.DefaultPath30;
             case LevelType.BrownDay: return m_lttv.BrownDayPath30 != null ? m_lttv.BrownDayPath30 : m_lttv.DefaultPath30;
             case LevelType.BrownNight: return m_lttv.BrownNightPath30 != null ? m_lttv.BrownNightPath30 : m_lttv.DefaultPath30;
            // An integer that no LevelType member names lands here too and gets DefaultPath30, so
            // an out-of-range value passed in does not throw.
            default: return m_lttv.DefaultPath30;
        }
    }
    
    /// <summary>
    /// Resolves the Path3012 transform. Each case matches exactly one enum value and returns at
    /// once, so the order of the cases does not affect the result. A newly added level type needs a
    /// case here and in each of the other thirty methods, otherwise it gets the Default values
    /// everywhere without any error.
    /// </summary>
    public static Transform Path3012(LevelType levelType)
    {
        switch (levelType)
        {
             // DefaultNight reads DefaultNightPath3012 only. DefaultNight_day_shadows has its own
             // case further down, so the two types never share a field even though their names
             // share a prefix.
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath3012 != null ? m_lttv.DefaultNightPath3012 : m_lttv.DefaultPath3012;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath3012 != null ? m_lttv.DefaultMorningPath3012 : m_lttv.DefaultPath3012;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath3012 != null ? m_lttv.PurpleDayPath3012 : m_lttv.DefaultPath3012;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath3012 != null ? m_lttv.PaleBrownDayPath3012 : m_lttv.DefaultPath3012;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath3012 != null ? m_lttv.PaleYellowDayPath3012 : m_lttv.DefaultPath3012;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath3012 != null ? m_lttv.PurpleMorningPath3012 : m_lttv.DefaultPath3012;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath3012 != null ? m_lttv.DefaultSunsetPath3012 : m_lttv.DefaultPath3012;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath3012 != null ? m_lttv.DefaultSunrisePath3012 : m_lttv.DefaultPath3012;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath3012 != null ? m_lttv.Swamp_morningPath3012 : m_lttv.DefaultPath3012;
             case LevelType.GreyDay: return m_lttv.GreyDayPath3012 != null ? m_lttv.GreyDayPath3012 : m_lttv.DefaultPath3012;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath3012 != null ? m_lttv.DefaultNight_day_shadowsPath3012 : m_lttv.DefaultPath3012;
             case LevelType.BrownDay: return m_lttv.BrownDayPath3012 != null ? m_lttv.BrownDayPath3012 : m_lttv.DefaultPath3012;
             case LevelType.BrownNight: return m_lttv.BrownNightPath3012 != null ? m_lttv.BrownNightPath3012 : m_lttv.DefaultPath3012;
            // A level type with no case of its own and a listed type whose override is empty both
            // end up with DefaultPath3012. The returned value alone cannot tell the two apart.
            default: return m_lttv.DefaultPath3012;
        }
    }
    
    /// <summary>
    /// Returns the Path30124 transform. For example, Path30124(LevelType.Swamp_morning) tests
    /// Swamp_morningPath30124; if that is null, the result is DefaultPath30124, the same object an
    /// unlisted type would get.
    /// </summary>
    public static Transform Path30124(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath30124 != null ? m_lttv.DefaultNightPath30124 : m_lttv.DefaultPath30124;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath30124 != null ? m_lttv.DefaultMorningPath30124 : m_lttv.DefaultPath30124;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath30124 != null ? m_lttv.PurpleDayPath30124 : m_lttv.DefaultPath30124;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath30124 != null ? m_lttv.PaleBrownDayPath30124 : m_lttv.DefaultPath30124;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath30124 != null ? m_lttv.PaleYellowDayPath30124 : m_lttv.DefaultPath30124;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath30124 != null ? m_lttv.PurpleMorningPath30124 : m_lttv.DefaultPath30124;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath30124 != null ? m_lttv.DefaultSunsetPath30124 : m_lttv.DefaultPath30124;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath30124 != null ? m_lttv.DefaultSunrisePath30124 : m_lttv.DefaultPath30124;
             // Each field name is the enum member's name followed by the method's suffix,
             // underscores included. So Swamp_morning reads Swamp_morningPath30124, and renaming
             // an enum member means renaming its fields in every method.
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath30124 != null ? m_lttv.Swamp_morningPath30124 : m_lttv.DefaultPath30124;
             case LevelType.GreyDay: return m_lttv.GreyDayPath30124 != null ? m_lttv.GreyDayPath30124 : m_lttv.DefaultPath30124;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath30124 != null ? m_lttv.DefaultNight_day_shadowsPath30124 : m_lttv.DefaultPath30124;
             case LevelType.BrownDay: return m_lttv.BrownDayPath30124 != null ? m_lttv.BrownDayPath30124 : m_lttv.DefaultPath30124;
             case LevelType.BrownNight: return m_lttv.BrownNightPath30124 != null ? m_lttv.BrownNightPath30124 : m_lttv.DefaultPath30124;
            // A type with no case, or any unnamed value, takes DefaultPath30124 as it is, without
            // the null test the named cases use.
            default: return m_lttv.DefaultPath30124;
        }
    }
    
    /// <summary>
    /// Returns the Path301245 transform. Nothing is cached between calls: each call reads the
    /// override and default fields afresh from m_lttv, so the result follows whatever the tuning
    /// object holds at that moment.
    /// </summary>
    public static Transform Path301245(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath301245 != null ? m_lttv.DefaultNightPath301245 : m_lttv.DefaultPath301245;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath301245 != null ? m_lttv.DefaultMorningPath301245 : m_lttv.DefaultPath301245;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath301245 != null ? m_lttv.PurpleDayPath301245 : m_lttv.DefaultPath301245;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath301245 != null ? m_lttv.PaleBrownDayPath301245 : m_lttv.DefaultPath301245;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath301245 != null ? m_lttv.PaleYellowDayPath301245 : m_lttv.DefaultPath301245;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath301245 != null ? m_lttv.PurpleMorningPath301245 : m_lttv.DefaultPath301245;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath301245 != null ? m_lttv.DefaultSunsetPath301245 : m_lttv.DefaultPath301245;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath301245 != null ? m_lttv.DefaultSunrisePath301245 : m_lttv.DefaultPath301245;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath301245 != null ? m_lttv.Swamp_morningPath301245 : m_lttv.DefaultPath301245;
             // For example, if GreyDayPath301245 is null when the level starts and is assigned
             // later, calls before the assignment return DefaultPath301245 and calls after it
             // return the new GreyDayPath301245.
             case LevelType.GreyDay: return m_lttv.GreyDayPath301245 != null ? m_lttv.GreyDayPath301245 : m_lttv.DefaultPath301245;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath301245 != null ? m_lttv.DefaultNight_day_shadowsPath301245 : m_lttv.DefaultPath301245;
             case LevelType.BrownDay: return m_lttv.BrownDayPath301245 != null ? m_lttv.BrownDayPath301245 : m_lttv.DefaultPath301245;
             case LevelType.BrownNight: return m_lttv.BrownNightPath301245 != null ? m_lttv.BrownNightPath301245 : m_lttv.DefaultPath301245;
            // This is the only source for every type without a usable override, so clearing
            // DefaultPath301245 affects all of those types at once.
            default: return m_lttv.DefaultPath301245;
        }
    }
    
    /// <summary>
    /// Returns the Path3014 transform. Any number of level types that have no own Path3014 all
    /// receive whatever DefaultPath3014 holds, so callers cannot assume that two level types give
    /// two distinct results.
    /// </summary>
    public static Transform Path3014(LevelType levelType)
    {
        switch (levelType)
        {
             // The same two-way choice as every other case. Assigning DefaultNightPath3014 changes
             // only DefaultNight; DefaultMorning, listed just below, still tests its own field.
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath3014 != null ? m_lttv.DefaultNightPath3014 : m_lttv.DefaultPath3014;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath3014 != null ? m_lttv.DefaultMorningPath3014 : m_lttv.DefaultPath3014;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath3014 != null ? m_lttv.PurpleDayPath3014 : m_lttv.DefaultPath3014;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath3014 != null ? m_lttv.PaleBrownDayPath3014 : m_lttv.DefaultPath3014;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath3014 != null ? m_lttv.PaleYellowDayPath3014 : m_lttv.DefaultPath3014;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath3014 != null ? m_lttv.PurpleMorningPath3014 : m_lttv.DefaultPath3014;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath3014 != null ? m_lttv.DefaultSunsetPath3014 : m_lttv.DefaultPath3014;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath3014 != null ? m_lttv.DefaultSunrisePath3014 : m_lttv.DefaultPath3014;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath3014 != null ? m_lttv.Swamp_morningPath3014 : m_lttv.DefaultPath3014;
             case LevelType.GreyDay: return m_lttv.GreyDayPath3014 != null ? m_lttv.GreyDayPath3014 : m_lttv.DefaultPath3014;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath3014 != null ? m_lttv.DefaultNight_day_shadowsPath3014 : m_lttv.DefaultPath3014;
             case LevelType.BrownDay: return m_lttv.BrownDayPath3014 != null ? m_lttv.BrownDayPath3014 : m_lttv.DefaultPath3014;
             case LevelType.BrownNight: return m_lttv.BrownNightPath3014 != null ? m_lttv.BrownNightPath3014 : m_lttv.DefaultPath3014;
            // The branch used when the switch value matches none of the named types. It reads
            // DefaultPath3014 directly.
            default: return m_lttv.DefaultPath3014;
        }
    }
    
    /// <summary>
    /// Returns the Path305 transform. Worked case: Path305(LevelType.DefaultSunset) with
    /// DefaultSunsetPath305 assigned returns that object; with it empty the result is
    /// DefaultPath305. DefaultSunrise, though similarly named, is tested separately on the next
    /// case.
    /// </summary>
    public static Transform Path305(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath305 != null ? m_lttv.DefaultNightPath305 : m_lttv.DefaultPath305;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath305 != null ? m_lttv.DefaultMorningPath305 : m_lttv.DefaultPath305;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath305 != null ? m_lttv.PurpleDayPath305 : m_lttv.DefaultPath305;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath305 != null ? m_lttv.PaleBrownDayPath305 : m_lttv.DefaultPath305;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath305 != null ? m_lttv.PaleYellowDayPath305 : m_lttv.DefaultPath305;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath305 != null ? m_lttv.PurpleMorningPath305 : m_lttv.DefaultPath305;
             // DefaultSunset checks only DefaultSunsetPath305. It never falls through to another
             // case, because every case returns.
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath305 != null ? m_lttv.DefaultSunsetPath305 : m_lttv.DefaultPath305;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath305 != null ? m_lttv.DefaultSunrisePath305 : m_lttv.DefaultPath305;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath305 != null ? m_lttv.Swamp_morningPath305 : m_lttv.DefaultPath305;
             case LevelType.GreyDay: return m_lttv.GreyDayPath305 != null ? m_lttv.GreyDayPath305 : m_lttv.DefaultPath305;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath305 != null ? m_lttv.DefaultNight_day_shadowsPath305 : m_lttv.DefaultPath305;
             case LevelType.BrownDay: return m_lttv.BrownDayPath305 != null ? m_lttv.BrownDayPath305 : m_lttv.DefaultPath305;
             case LevelType.BrownNight: return m_lttv.BrownNightPath305 != null ? m_lttv.BrownNightPath305 : m_lttv.DefaultPath305;
            // Any level type with no case above gets DefaultPath305. This is also the final result
            // for a listed type whose own Path305 is empty.
            default: return m_lttv.DefaultPath305;
        }
    }
    
    /// <summary>
    /// Returns the Path31 transform. Path31, Path310, Path3105, Path312 and Path315 each read their
    /// own set of fields. Filling one set, such as Path31, leaves the others falling back to their
    /// own Default fields.
    /// </summary>
    public static Transform Path31(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath31 != null ? m_lttv.DefaultNightPath31 : m_lttv.DefaultPath31;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath31 != null ? m_lttv.DefaultMorningPath31 : m_lttv.DefaultPath31;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath31 != null ? m_lttv.PurpleDayPath31 : m_lttv.DefaultPath31;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath31 != null ? m_lttv.PaleBrownDayPath31 : m_lttv.DefaultPath31;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath31 != null ? m_lttv.PaleYellowDayPath31 : m_lttv.DefaultPath31;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath31 != null ? m_lttv.PurpleMorningPath31 : m_lttv.DefaultPath31;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath31 != null ? m_lttv.DefaultSunsetPath31 : m_lttv.DefaultPath31;
             // DefaultSunrise has its own override field, DefaultSunrisePath31. If it is empty,
             // the fallback is DefaultPath31, not DefaultSunsetPath31.
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath31 != null ? m_lttv.DefaultSunrisePath31 : m_lttv.DefaultPath31;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath31 != null ? m_lttv.Swamp_morningPath31 : m_lttv.DefaultPath31;
             case LevelType.GreyDay: return m_lttv.GreyDayPath31 != null ? m_lttv.GreyDayPath31 : m_lttv.DefaultPath31;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath31 != null ? m_lttv.DefaultNight_day_shadowsPath31 : m_lttv.DefaultPath31;
             case LevelType.BrownDay: return m_lttv.BrownDayPath31 != null ? m_lttv.BrownDayPath31 : m_lttv.DefaultPath31;
             case LevelType.BrownNight: return m_lttv.BrownNightPath31 != null ? m_lttv.BrownNightPath31 : m_lttv.DefaultPath31;
            // The Default field is returned even when it is empty, so Path31 can return null here.
            default: return m_lttv.DefaultPath31;
        }
    }
    
    /// <summary>
    /// Returns the Path310 transform in the same way as Path31, but from a separate field set.
    /// Setting DefaultPath310 has no effect on what Path31 returns for any level type.
    /// </summary>
    public static Transform Path310(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath310 != null ? m_lttv.DefaultNightPath310 : m_lttv.DefaultPath310;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath310 != null ? m_lttv.DefaultMorningPath310 : m_lttv.DefaultPath310;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath310 != null ? m_lttv.PurpleDayPath310 : m_lttv.DefaultPath310;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath310 != null ? m_lttv.PaleBrownDayPath310 : m_lttv.DefaultPath310;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath310 != null ? m_lttv.PaleYellowDayPath310 : m_lttv.DefaultPath310;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath310 != null ? m_lttv.PurpleMorningPath310 : m_lttv.DefaultPath310;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath310 != null ? m_lttv.DefaultSunsetPath310 : m_lttv.DefaultPath310;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath310 != null ? m_lttv.DefaultSunrisePath310 : m_lttv.DefaultPath310;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath310 != null ? m_lttv.Swamp_morningPath310 : m_lttv.DefaultPath310;
             case LevelType.GreyDay: return m_lttv.GreyDayPath310 != null ? m_lttv.GreyDayPath310 : m_lttv.DefaultPath310;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath310 != null ? m_lttv.DefaultNight_day_shadowsPath310 : m_lttv.DefaultPath310;
             case LevelType.BrownDay: return m_lttv.BrownDayPath310 != null ? m_lttv.BrownDayPath310 : m_lttv.DefaultPath310;
             case LevelType.BrownNight: return m_lttv.BrownNightPath310 != null ? m_lttv.BrownNightPath310 : m_lttv.DefaultPath310;
            // Unnamed level types and out-of-range values reach this branch and get
            // DefaultPath310.
            default: return m_lttv.DefaultPath310;
        }
    }
    
    /// <summary>
    /// Returns the Path3105 transform. For example, if PaleBrownDayPath3105 is unassigned and
    /// PaleYellowDayPath3105 is set, PaleBrownDay gets DefaultPath3105 while PaleYellowDay gets its
    /// own. The two pale types do not fall back to each other.
    /// </summary>
    public static Transform Path3105(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath3105 != null ? m_lttv.DefaultNightPath3105 : m_lttv.DefaultPath3105;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath3105 != null ? m_lttv.DefaultMorningPath3105 : m_lttv.DefaultPath3105;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath3105 != null ? m_lttv.PurpleDayPath3105 : m_lttv.DefaultPath3105;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath3105 != null ? m_lttv.PaleBrownDayPath3105 : m_lttv.DefaultPath3105;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath3105 != null ? m_lttv.PaleYellowDayPath3105 : m_lttv.DefaultPath3105;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath3105 != null ? m_lttv.PurpleMorningPath3105 : m_lttv.DefaultPath3105;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath3105 != null ? m_lttv.DefaultSunsetPath3105 : m_lttv.DefaultPath3105;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath3105 != null ? m_lttv.DefaultSunrisePath3105 : m_lttv.DefaultPath3105;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath3105 != null ? m_lttv.Swamp_morningPath3105 : m_lttv.DefaultPath3105;
             case LevelType.GreyDay: return m_lttv.GreyDayPath3105 != null ? m_lttv.GreyDayPath3105 : m_lttv.DefaultPath3105;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath3105 != null ? m_lttv.DefaultNight_day_shadowsPath3105 : m_lttv.DefaultPath3105;
             case LevelType.BrownDay: return m_lttv.BrownDayPath3105 != null ? m_lttv.BrownDayPath3105 : m_lttv.DefaultPath3105;
             case LevelType.BrownNight: return m_lttv.BrownNightPath3105 != null ? m_lttv.BrownNightPath3105 : m_lttv.DefaultPath3105;
            // Gives DefaultPath3105 for any level type the switch does not name, without a null
            // check.
            default: return m_lttv.DefaultPath3105;
        }
    }
    
    /// <summary>
    /// Returns the Path312 transform. When an override compares equal to null, the result is the
    /// Default field and never the null override itself. A non-null result is therefore possible
    /// even for a type whose own field is empty.
    /// </summary>
    public static Transform Path312(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath312 != null ? m_lttv.DefaultNightPath312 : m_lttv.DefaultPath312;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath312 != null ? m_lttv.DefaultMorningPath312 : m_lttv.DefaultPath312;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath312 != null ? m_lttv.PurpleDayPath312 : m_lttv.DefaultPath312;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath312 != null ? m_lttv.PaleBrownDayPath312 : m_lttv.DefaultPath312;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath312 != null ? m_lttv.PaleYellowDayPath312 : m_lttv.DefaultPath312;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath312 != null ? m_lttv.PurpleMorningPath312 : m_lttv.DefaultPath312;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath312 != null ? m_lttv.DefaultSunsetPath312 : m_lttv.DefaultPath312;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath312 != null ? m_lttv.DefaultSunrisePath312 : m_lttv.DefaultPath312;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath312 != null ? m_lttv.Swamp_morningPath312 : m_lttv.DefaultPath312;
             case LevelType.GreyDay: return m_lttv.GreyDayPath312 != null ? m_lttv.GreyDayPath312 : m_lttv.DefaultPath312;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath312 != null ? m_lttv.DefaultNight_day_shadowsPath312 : m_lttv.DefaultPath312;
             case LevelType.BrownDay: return m_lttv.BrownDayPath312 != null ? m_lttv.BrownDayPath312 : m_lttv.DefaultPath312;
             case LevelType.BrownNight: return m_lttv.BrownNightPath312 != null ? m_lttv.BrownNightPath312 : m_lttv.DefaultPath312;
            // The one branch of Path312 that can hand null to the caller without first testing
            // another field: it happens when DefaultPath312 itself is empty.
            default: return m_lttv.DefaultPath312;
        }
    }
    
    /// <summary>
    /// Returns the Path315 transform. Worked case: Path315(LevelType.BrownNight) tests
    /// BrownNightPath315 first; if it is unassigned or destroyed, BrownDayPath315 is never
    /// consulted and DefaultPath315 is returned.
    /// </summary>
    public static Transform Path315(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath315 != null ? m_lttv.DefaultNightPath315 : m_lttv.DefaultPath315;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath315 != null ? m_lttv.DefaultMorningPath315 : m_lttv.DefaultPath315;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath315 != null ? m_lttv.PurpleDayPath315 : m_lttv.DefaultPath315;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath315 != null ? m_lttv.PaleBrownDayPath315 : m_lttv.DefaultPath315;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath315 != null ? m_lttv.PaleYellowDayPath315 : m_lttv.DefaultPath315;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath315 != null ? m_lttv.PurpleMorningPath315 : m_lttv.DefaultPath315;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath315 != null ? m_lttv.DefaultSunsetPath315 : m_lttv.DefaultPath315;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath315 != null ? m_lttv.DefaultSunrisePath315 : m_lttv.DefaultPath315;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath315 != null ? m_lttv.Swamp_morningPath315 : m_lttv.DefaultPath315;
             case LevelType.GreyDay: return m_lttv.GreyDayPath315 != null ? m_lttv.GreyDayPath315 : m_lttv.DefaultPath315;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath315 != null ? m_lttv.DefaultNight_day_shadowsPath315 : m_lttv.DefaultPath315;
             case LevelType.BrownDay: return m_lttv.BrownDayPath315 != null ? m_lttv.BrownDayPath315 : m_lttv.DefaultPath315;
             case LevelType.BrownNight: return m_lttv.BrownNightPath315 != null ? m_lttv.BrownNightPath315 : m_lttv.DefaultPath315;
            // Every level type that the switch does not name gets DefaultPath315.
            default: return m_lttv.DefaultPath315;
        }
    }

    /// <summary>
    /// Returns the Path32 transform by the same per-type test and fallback. A level type's Path32
    /// override is used only by this method; none of the other path lookups ever return it.
    /// </summary>
    public static Transform Path32(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPath32 != null ? m_lttv.DefaultNightPath32 : m_lttv.DefaultPath32;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPath32 != null ? m_lttv.DefaultMorningPath32 : m_lttv.DefaultPath32;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPath32 != null ? m_lttv.PurpleDayPath32 : m_lttv.DefaultPath32;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPath32 != null ? m_lttv.PaleBrownDayPath32 : m_lttv.DefaultPath32;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPath32 != null ? m_lttv.PaleYellowDayPath32 : m_lttv.DefaultPath32;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPath32 != null ? m_lttv.PurpleMorningPath32 : m_lttv.DefaultPath32;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPath32 != null ? m_lttv.DefaultSunsetPath32 : m_lttv.DefaultPath32;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePath32 != null ? m_lttv.DefaultSunrisePath32 : m_lttv.DefaultPath32;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPath32 != null ? m_lttv.Swamp_morningPath32 : m_lttv.DefaultPath32;
             case LevelType.GreyDay: return m_lttv.GreyDayPath32 != null ? m_lttv.GreyDayPath32 : m_lttv.DefaultPath32;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPath32 != null ? m_lttv.DefaultNight_day_shadowsPath32 : m_lttv.DefaultPath32;
             case LevelType.BrownDay: return m_lttv.BrownDayPath32 != null ? m_lttv.BrownDayPath32 : m_lttv.DefaultPath32;
             case LevelType.BrownNight: return m_lttv.BrownNightPath32 != null ? m_lttv.BrownNightPath32 : m_lttv.DefaultPath32;
            // Used for unnamed or out-of-range level types, and as the final result when a named
            // type has no live Path32 override.
            default: return m_lttv.DefaultPath32;
        }
    }
    
    /// <summary>
    /// Unlike the single-object lookups, this one uses ?? on a Transform[]. An array is a plain C#
    /// object, so UnityEngine.Object's equality does not apply, and ?? falls back only when the
    /// field is a null reference. The elements of the chosen array are not checked, so a destroyed
    /// Transform inside it is still returned in place.
    /// </summary>
    public static Transform[] Courtyards(LevelType levelType)
    {
        switch (levelType)
        {
             // Worked case: if DefaultNightCourtyards is null, the call returns DefaultCourtyards.
             // If it is a zero-length array, that empty array is returned and DefaultCourtyards is
             // not used, because an empty array is not null.
             case LevelType.DefaultNight: return m_lttv.DefaultNightCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.PurpleDay: return m_lttv.PurpleDayCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseCourtyards ?? m_lttv.DefaultCourtyards;
             // Swamp_morning follows the same rule. A non-null Swamp_morningCourtyards is returned
             // however many elements it holds, and code that indexes into the result must check
             // its Length.
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.GreyDay: return m_lttv.GreyDayCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.BrownDay: return m_lttv.BrownDayCourtyards ?? m_lttv.DefaultCourtyards;
             case LevelType.BrownNight: return m_lttv.BrownNightCourtyards ?? m_lttv.DefaultCourtyards;
            // DefaultCourtyards is returned unchecked and may itself be null, so callers that loop
            // over the result need to handle a null array as well as an empty one.
            default: return m_lttv.DefaultCourtyards;
        }
    }

    /// <summary>
    /// Returns the TentShadow transform. Like the path lookups, it uses the overloaded != null
    /// test, so a destroyed DefaultNightTentShadow or similar override falls back to
    /// DefaultTentShadow instead of being returned.
    /// </summary>
    public static Transform TentShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightTentShadow != null ? m_lttv.DefaultNightTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningTentShadow != null ? m_lttv.DefaultMorningTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayTentShadow != null ? m_lttv.PurpleDayTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayTentShadow != null ? m_lttv.PaleBrownDayTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayTentShadow != null ? m_lttv.PaleYellowDayTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningTentShadow != null ? m_lttv.PurpleMorningTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetTentShadow != null ? m_lttv.DefaultSunsetTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseTentShadow != null ? m_lttv.DefaultSunriseTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningTentShadow != null ? m_lttv.Swamp_morningTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayTentShadow != null ? m_lttv.GreyDayTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsTentShadow != null ? m_lttv.DefaultNight_day_shadowsTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayTentShadow != null ? m_lttv.BrownDayTentShadow : m_lttv.DefaultTentShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightTentShadow != null ? m_lttv.BrownNightTentShadow : m_lttv.DefaultTentShadow;
            // DefaultTentShadow is returned for unnamed types without a null test, so an empty
            // default leaves those types with no TentShadow transform.
            default: return m_lttv.DefaultTentShadow;
        }
    }
    
    /// <summary>
    /// Returns the MarketShadow transform. MarketShadow and TentShadow resolve separately. For
    /// example, PurpleDay can have its own PurpleDayMarketShadow while its TentShadow still comes
    /// from DefaultTentShadow.
    /// </summary>
    public static Transform MarketShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightMarketShadow != null ? m_lttv.DefaultNightMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningMarketShadow != null ? m_lttv.DefaultMorningMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayMarketShadow != null ? m_lttv.PurpleDayMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayMarketShadow != null ? m_lttv.PaleBrownDayMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayMarketShadow != null ? m_lttv.PaleYellowDayMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningMarketShadow != null ? m_lttv.PurpleMorningMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetMarketShadow != null ? m_lttv.DefaultSunsetMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseMarketShadow != null ? m_lttv.DefaultSunriseMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningMarketShadow != null ? m_lttv.Swamp_morningMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayMarketShadow != null ? m_lttv.GreyDayMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsMarketShadow != null ? m_lttv.DefaultNight_day_shadowsMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayMarketShadow != null ? m_lttv.BrownDayMarketShadow : m_lttv.DefaultMarketShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightMarketShadow != null ? m_lttv.BrownNightMarketShadow : m_lttv.DefaultMarketShadow;
            // Unlisted level types get DefaultMarketShadow.
            default: return m_lttv.DefaultMarketShadow;
        }
    }

    /// <summary>
    /// Returns the BlacksmithShadow transform. Worked case: BlacksmithShadow(LevelType.GreyDay)
    /// returns GreyDayBlacksmithShadow when it is live; when it is empty the result is
    /// DefaultBlacksmithShadow, the same as for a type with no case.
    /// </summary>
    public static Transform BlacksmithShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightBlacksmithShadow != null ? m_lttv.DefaultNightBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningBlacksmithShadow != null ? m_lttv.DefaultMorningBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayBlacksmithShadow != null ? m_lttv.PurpleDayBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayBlacksmithShadow != null ? m_lttv.PaleBrownDayBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayBlacksmithShadow != null ? m_lttv.PaleYellowDayBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningBlacksmithShadow != null ? m_lttv.PurpleMorningBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetBlacksmithShadow != null ? m_lttv.DefaultSunsetBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseBlacksmithShadow != null ? m_lttv.DefaultSunriseBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningBlacksmithShadow != null ? m_lttv.Swamp_morningBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayBlacksmithShadow != null ? m_lttv.GreyDayBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsBlacksmithShadow != null ? m_lttv.DefaultNight_day_shadowsBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayBlacksmithShadow != null ? m_lttv.BrownDayBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightBlacksmithShadow != null ? m_lttv.BrownNightBlacksmithShadow : m_lttv.DefaultBlacksmithShadow;
            // Reached by every level type this switch does not name. It returns
            // DefaultBlacksmithShadow, which may be empty.
            default: return m_lttv.DefaultBlacksmithShadow;
        }
    }

    /// <summary>
    /// Returns the LumbercampShadow transform. If both the type's field and DefaultLumbercampShadow
    /// are empty, the result compares equal to null, and callers must test it before using it.
    /// </summary>
    public static Transform LumbercampShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightLumbercampShadow != null ? m_lttv.DefaultNightLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningLumbercampShadow != null ? m_lttv.DefaultMorningLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayLumbercampShadow != null ? m_lttv.PurpleDayLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayLumbercampShadow != null ? m_lttv.PaleBrownDayLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayLumbercampShadow != null ? m_lttv.PaleYellowDayLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningLumbercampShadow != null ? m_lttv.PurpleMorningLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetLumbercampShadow != null ? m_lttv.DefaultSunsetLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseLumbercampShadow != null ? m_lttv.DefaultSunriseLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningLumbercampShadow != null ? m_lttv.Swamp_morningLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayLumbercampShadow != null ? m_lttv.GreyDayLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsLumbercampShadow != null ? m_lttv.DefaultNight_day_shadowsLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayLumbercampShadow != null ? m_lttv.BrownDayLumbercampShadow : m_lttv.DefaultLumbercampShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightLumbercampShadow != null ? m_lttv.BrownNightLumbercampShadow : m_lttv.DefaultLumbercampShadow;
            // DefaultLumbercampShadow is the only value that unlisted level types can get from
            // this method.
            default: return m_lttv.DefaultLumbercampShadow;
        }
    }

    /// <summary>
    /// Returns the ShrineShadow transform. As in every shadow lookup, DefaultNight_day_shadows uses
    /// its own field, DefaultNight_day_shadowsShrineShadow, and falls back to DefaultShrineShadow,
    /// never to DefaultNightShrineShadow.
    /// </summary>
    public static Transform ShrineShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightShrineShadow != null ? m_lttv.DefaultNightShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningShrineShadow != null ? m_lttv.DefaultMorningShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayShrineShadow != null ? m_lttv.PurpleDayShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayShrineShadow != null ? m_lttv.PaleBrownDayShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayShrineShadow != null ? m_lttv.PaleYellowDayShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningShrineShadow != null ? m_lttv.PurpleMorningShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetShrineShadow != null ? m_lttv.DefaultSunsetShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseShrineShadow != null ? m_lttv.DefaultSunriseShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningShrineShadow != null ? m_lttv.Swamp_morningShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayShrineShadow != null ? m_lttv.GreyDayShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsShrineShadow != null ? m_lttv.DefaultNight_day_shadowsShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayShrineShadow != null ? m_lttv.BrownDayShrineShadow : m_lttv.DefaultShrineShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightShrineShadow != null ? m_lttv.BrownNightShrineShadow : m_lttv.DefaultShrineShadow;
            // Unnamed types go straight to DefaultShrineShadow.
            default: return m_lttv.DefaultShrineShadow;
        }
    }

    /// <summary>
    /// Returns the DojoShadow transform. Worked case: with PaleYellowDayDojoShadow destroyed during
    /// play, DojoShadow(LevelType.PaleYellowDay) returns DefaultDojoShadow on the next call without
    /// any change to the tuning object.
    /// </summary>
    public static Transform DojoShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightDojoShadow != null ? m_lttv.DefaultNightDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningDojoShadow != null ? m_lttv.DefaultMorningDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayDojoShadow != null ? m_lttv.PurpleDayDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayDojoShadow != null ? m_lttv.PaleBrownDayDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayDojoShadow != null ? m_lttv.PaleYellowDayDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningDojoShadow != null ? m_lttv.PurpleMorningDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetDojoShadow != null ? m_lttv.DefaultSunsetDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseDojoShadow != null ? m_lttv.DefaultSunriseDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningDojoShadow != null ? m_lttv.Swamp_morningDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayDojoShadow != null ? m_lttv.GreyDayDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsDojoShadow != null ? m_lttv.DefaultNight_day_shadowsDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayDojoShadow != null ? m_lttv.BrownDayDojoShadow : m_lttv.DefaultDojoShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightDojoShadow != null ? m_lttv.BrownNightDojoShadow : m_lttv.DefaultDojoShadow;
            // All unlisted level types, and any integer outside the enum, get DefaultDojoShadow.
            default: return m_lttv.DefaultDojoShadow;
        }
    }

    /// <summary>
    /// Returns the MonasteryShadow transform. Because the fallback applies to each field on its
    /// own, a level type can mix overridden and default shadow transforms across the nine shadow
    /// lookups.
    /// </summary>
    public static Transform MonasteryShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightMonasteryShadow != null ? m_lttv.DefaultNightMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningMonasteryShadow != null ? m_lttv.DefaultMorningMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayMonasteryShadow != null ? m_lttv.PurpleDayMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayMonasteryShadow != null ? m_lttv.PaleBrownDayMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayMonasteryShadow != null ? m_lttv.PaleYellowDayMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningMonasteryShadow != null ? m_lttv.PurpleMorningMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetMonasteryShadow != null ? m_lttv.DefaultSunsetMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseMonasteryShadow != null ? m_lttv.DefaultSunriseMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningMonasteryShadow != null ? m_lttv.Swamp_morningMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayMonasteryShadow != null ? m_lttv.GreyDayMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsMonasteryShadow != null ? m_lttv.DefaultNight_day_shadowsMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayMonasteryShadow != null ? m_lttv.BrownDayMonasteryShadow : m_lttv.DefaultMonasteryShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightMonasteryShadow != null ? m_lttv.BrownNightMonasteryShadow : m_lttv.DefaultMonasteryShadow;
            // DefaultMonasteryShadow is returned as stored for every level type not named above.
            default: return m_lttv.DefaultMonasteryShadow;
        }
    }

    /// <summary>
    /// Returns the BarracksShadow transform. Worked case: BarracksShadow(LevelType.DefaultMorning)
    /// with DefaultMorningBarracksShadow empty returns DefaultBarracksShadow, never
    /// DefaultNightBarracksShadow or another morning variant.
    /// </summary>
    public static Transform BarracksShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightBarracksShadow != null ? m_lttv.DefaultNightBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningBarracksShadow != null ? m_lttv.DefaultMorningBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayBarracksShadow != null ? m_lttv.PurpleDayBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayBarracksShadow != null ? m_lttv.PaleBrownDayBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayBarracksShadow != null ? m_lttv.PaleYellowDayBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningBarracksShadow != null ? m_lttv.PurpleMorningBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetBarracksShadow != null ? m_lttv.DefaultSunsetBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseBarracksShadow != null ? m_lttv.DefaultSunriseBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningBarracksShadow != null ? m_lttv.Swamp_morningBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayBarracksShadow != null ? m_lttv.GreyDayBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsBarracksShadow != null ? m_lttv.DefaultNight_day_shadowsBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayBarracksShadow != null ? m_lttv.BrownDayBarracksShadow : m_lttv.DefaultBarracksShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightBarracksShadow != null ? m_lttv.BrownNightBarracksShadow : m_lttv.DefaultBarracksShadow;
            // The default branch for BarracksShadow. It reads DefaultBarracksShadow without
            // testing it.
            default: return m_lttv.DefaultBarracksShadow;
        }
    }

    /// <summary>
    /// Returns the WatchtowerShadow transform, the last of the shadow lookups. It uses the same
    /// test and fallback, so a new level type needs a case here as well, or it gets
    /// DefaultWatchtowerShadow.
    /// </summary>
    public static Transform WatchtowerShadow(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightWatchtowerShadow != null ? m_lttv.DefaultNightWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningWatchtowerShadow != null ? m_lttv.DefaultMorningWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.PurpleDay: return m_lttv.PurpleDayWatchtowerShadow != null ? m_lttv.PurpleDayWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayWatchtowerShadow != null ? m_lttv.PaleBrownDayWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayWatchtowerShadow != null ? m_lttv.PaleYellowDayWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningWatchtowerShadow != null ? m_lttv.PurpleMorningWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetWatchtowerShadow != null ? m_lttv.DefaultSunsetWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseWatchtowerShadow != null ? m_lttv.DefaultSunriseWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningWatchtowerShadow != null ? m_lttv.Swamp_morningWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.GreyDay: return m_lttv.GreyDayWatchtowerShadow != null ? m_lttv.GreyDayWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsWatchtowerShadow != null ? m_lttv.DefaultNight_day_shadowsWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.BrownDay: return m_lttv.BrownDayWatchtowerShadow != null ? m_lttv.BrownDayWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
             case LevelType.BrownNight: return m_lttv.BrownNightWatchtowerShadow != null ? m_lttv.BrownNightWatchtowerShadow : m_lttv.DefaultWatchtowerShadow;
            // Unnamed or out-of-range level types get DefaultWatchtowerShadow.
            default: return m_lttv.DefaultWatchtowerShadow;
        }
    }

    /// <summary>
    /// Returns the character Shader for levelType. Shader derives from UnityEngine.Object, so the
    /// overloaded != null test applies here just as for the transforms. An unassigned
    /// PurpleDayCharacterShader leads to DefaultCharacterShader, and if that is empty too, the
    /// caller receives null.
    /// </summary>
    public static Shader CharacterShader(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightCharacterShader != null ? m_lttv.DefaultNightCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningCharacterShader != null ? m_lttv.DefaultMorningCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.PurpleDay: return m_lttv.PurpleDayCharacterShader != null ? m_lttv.PurpleDayCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayCharacterShader != null ? m_lttv.PaleBrownDayCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayCharacterShader != null ? m_lttv.PaleYellowDayCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningCharacterShader != null ? m_lttv.PurpleMorningCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetCharacterShader != null ? m_lttv.DefaultSunsetCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseCharacterShader != null ? m_lttv.DefaultSunriseCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningCharacterShader != null ? m_lttv.Swamp_morningCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.GreyDay: return m_lttv.GreyDayCharacterShader != null ? m_lttv.GreyDayCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsCharacterShader != null ? m_lttv.DefaultNight_day_shadowsCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.BrownDay: return m_lttv.BrownDayCharacterShader != null ? m_lttv.BrownDayCharacterShader : m_lttv.DefaultCharacterShader;
             case LevelType.BrownNight: return m_lttv.BrownNightCharacterShader != null ? m_lttv.BrownNightCharacterShader : m_lttv.DefaultCharacterShader;
            // Unlisted level types get DefaultCharacterShader, unchecked.
            default: return m_lttv.DefaultCharacterShader;
        }
    }

    /// <summary>
    /// Returns the dissolve variant of the character shader. It resolves separately from
    /// CharacterShader. For example, BrownDay may get BrownDayCharacterShader from CharacterShader
    /// and still get DefaultCharacterDissolveShader here, so the two results are not guaranteed to
    /// come from the same level type's fields.
    /// </summary>
    public static Shader CharacterDissolveShader(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightCharacterDissolveShader != null ? m_lttv.DefaultNightCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningCharacterDissolveShader != null ? m_lttv.DefaultMorningCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.PurpleDay: return m_lttv.PurpleDayCharacterDissolveShader != null ? m_lttv.PurpleDayCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayCharacterDissolveShader != null ? m_lttv.PaleBrownDayCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayCharacterDissolveShader != null ? m_lttv.PaleYellowDayCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningCharacterDissolveShader != null ? m_lttv.PurpleMorningCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetCharacterDissolveShader != null ? m_lttv.DefaultSunsetCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseCharacterDissolveShader != null ? m_lttv.DefaultSunriseCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningCharacterDissolveShader != null ? m_lttv.Swamp_morningCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.GreyDay: return m_lttv.GreyDayCharacterDissolveShader != null ? m_lttv.GreyDayCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsCharacterDissolveShader != null ? m_lttv.DefaultNight_day_shadowsCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.BrownDay: return m_lttv.BrownDayCharacterDissolveShader != null ? m_lttv.BrownDayCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
             case LevelType.BrownNight: return m_lttv.BrownNightCharacterDissolveShader != null ? m_lttv.BrownNightCharacterDissolveShader : m_lttv.DefaultCharacterDissolveShader;
            // The fallback for unnamed level types is DefaultCharacterDissolveShader, returned
            // without a null test.
            default: return m_lttv.DefaultCharacterDissolveShader;
        }
    }
    
    /// <summary>
    /// Returns the ambient Color for levelType. Color is a struct and has no null to test, so each
    /// named type returns its own field with no fallback. For example,
    /// AmbientColour(LevelType.PaleYellowDay) returns PaleYellowDayAmbientColour whatever it holds.
    /// To make a type match the default colour, its own field must hold the same value as
    /// DefaultAmbientColour.
    /// </summary>
    public static Color AmbientColour(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightAmbientColour;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningAmbientColour;
             case LevelType.PurpleDay: return m_lttv.PurpleDayAmbientColour;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayAmbientColour;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayAmbientColour;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningAmbientColour;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetAmbientColour;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseAmbientColour;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningAmbientColour;
             case LevelType.GreyDay: return m_lttv.GreyDayAmbientColour;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsAmbientColour;
             case LevelType.BrownDay: return m_lttv.BrownDayAmbientColour;
             case LevelType.BrownNight: return m_lttv.BrownNightAmbientColour;
            // DefaultAmbientColour is used only for level types the switch does not name. A named
            // type never reaches it, however its own field is set.
            default: return m_lttv.DefaultAmbientColour;
        }
    }
    
    /// <summary>
    /// Returns the diffuse Color in the same way as AmbientColour: the named type's own field, or
    /// DefaultDiffuseColour for any other value. The ambient and diffuse colours of one type are
    /// stored and returned separately.
    /// </summary>
    public static Color DiffuseColour(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightDiffuseColour;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningDiffuseColour;
             case LevelType.PurpleDay: return m_lttv.PurpleDayDiffuseColour;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayDiffuseColour;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayDiffuseColour;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningDiffuseColour;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetDiffuseColour;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseDiffuseColour;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningDiffuseColour;
             case LevelType.GreyDay: return m_lttv.GreyDayDiffuseColour;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsDiffuseColour;
             case LevelType.BrownDay: return m_lttv.BrownDayDiffuseColour;
             case LevelType.BrownNight: return m_lttv.BrownNightDiffuseColour;
            // DefaultDiffuseColour applies only to unnamed and out-of-range level types.
            default: return m_lttv.DefaultDiffuseColour;
        }
    }
    
    /// <summary>
    /// Returns the ambient intensity as a float, read directly from the type's field with no
    /// fallback, clamp or range check. A negative or very large value stored there reaches the
    /// caller unchanged.
    /// </summary>
    public static float AmbientIntensity(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightAmbientIntensity;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningAmbientIntensity;
             case LevelType.PurpleDay: return m_lttv.PurpleDayAmbientIntensity;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayAmbientIntensity;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayAmbientIntensity;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningAmbientIntensity;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetAmbientIntensity;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunriseAmbientIntensity;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningAmbientIntensity;
             case LevelType.GreyDay: return m_lttv.GreyDayAmbientIntensity;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsAmbientIntensity;
             case LevelType.BrownDay: return m_lttv.BrownDayAmbientIntensity;
             case LevelType.BrownNight: return m_lttv.BrownNightAmbientIntensity;
            // DefaultAmbientIntensity is used for any level type not named above, and for no
            // other.
            default: return m_lttv.DefaultAmbientIntensity;
        }
    }

    /// <summary>
    /// Returns the path ambient Color. It reads its own set of fields, separate from AmbientColour.
    /// For example, PurpleMorningPathAmbientColour and PurpleMorningAmbientColour can differ, and
    /// nothing here derives one from the other.
    /// </summary>
    public static Color PathAmbientColour(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPathAmbientColour;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPathAmbientColour;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPathAmbientColour;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPathAmbientColour;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPathAmbientColour;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPathAmbientColour;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPathAmbientColour;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePathAmbientColour;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPathAmbientColour;
             case LevelType.GreyDay: return m_lttv.GreyDayPathAmbientColour;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPathAmbientColour;
             case LevelType.BrownDay: return m_lttv.BrownDayPathAmbientColour;
             case LevelType.BrownNight: return m_lttv.BrownNightPathAmbientColour;
            // Unlisted level types get DefaultPathAmbientColour.
            default: return m_lttv.DefaultPathAmbientColour;
        }
    }

    /// <summary>
    /// Returns the path diffuse Color: the named type's own PathDiffuseColour field, or
    /// DefaultPathDiffuseColour for any other value. It has no fallback from one field to another,
    /// because a Color cannot be null.
    /// </summary>
    public static Color PathDiffuseColour(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPathDiffuseColour;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPathDiffuseColour;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPathDiffuseColour;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPathDiffuseColour;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPathDiffuseColour;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPathDiffuseColour;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPathDiffuseColour;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePathDiffuseColour;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPathDiffuseColour;
             case LevelType.GreyDay: return m_lttv.GreyDayPathDiffuseColour;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPathDiffuseColour;
             case LevelType.BrownDay: return m_lttv.BrownDayPathDiffuseColour;
             case LevelType.BrownNight: return m_lttv.BrownNightPathDiffuseColour;
            // Reached only by level types the switch does not name, such as an integer cast to
            // LevelType that no member names.
            default: return m_lttv.DefaultPathDiffuseColour;
        }
    }
    
    /// <summary>
    /// Returns the path ambient intensity, the float counterpart of PathAmbientColour. Worked case:
    /// for LevelType.BrownNight the result is BrownNightPathAmbientIntensity exactly as stored,
    /// even when it equals DefaultPathAmbientIntensity or sits far outside any usual range.
    /// </summary>
    public static float PathAmbientIntensity(LevelType levelType)
    {
        switch (levelType)
        {
             case LevelType.DefaultNight: return m_lttv.DefaultNightPathAmbientIntensity;
             case LevelType.DefaultMorning: return m_lttv.DefaultMorningPathAmbientIntensity;
             case LevelType.PurpleDay: return m_lttv.PurpleDayPathAmbientIntensity;
             case LevelType.PaleBrownDay: return m_lttv.PaleBrownDayPathAmbientIntensity;
             case LevelType.PaleYellowDay: return m_lttv.PaleYellowDayPathAmbientIntensity;
             case LevelType.PurpleMorning: return m_lttv.PurpleMorningPathAmbientIntensity;
             case LevelType.DefaultSunset: return m_lttv.DefaultSunsetPathAmbientIntensity;
             case LevelType.DefaultSunrise: return m_lttv.DefaultSunrisePathAmbientIntensity;
             case LevelType.Swamp_morning: return m_lttv.Swamp_morningPathAmbientIntensity;
             case LevelType.GreyDay: return m_lttv.GreyDayPathAmbientIntensity;
             case LevelType.DefaultNight_day_shadows: return m_lttv.DefaultNight_day_shadowsPathAmbientIntensity;
             case LevelType.BrownDay: return m_lttv.BrownDayPathAmbientIntensity;
             case LevelType.BrownNight: return m_lttv.BrownNightPathAmbientIntensity;
            // The last default branch in the class. Unnamed level types get
            // DefaultPathAmbientIntensity here, just as every other lookup sends them to its own
            // Default field.
            default: return m_lttv.DefaultPathAmbientIntensity;
        }
    }
}
