/*
 * Loads a budgeted set of randomised audio clips for battle animation events and projectile
 * impacts, then serves and tunes them at play time. The constructor reads a text asset that maps
 * each variation key to a list of file names. It builds one load record per clip list, sorts the
 * records by load priority, and fills the lists round-robin until a byte budget is reached. At
 * play time the two Get…SoundVariation methods pick a random clip from the matching list. The
 * ConfigureAudioSource overloads and AnimationEventPriority read per-event volume, distance, pitch
 * and priority from the two tuning objects kept by the constructor.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Owns every preloaded clip list. Its public methods only read from those lists, which the
/// constructor fills once. The 3D tuning object drives animation-event playback and the projectile
/// tuning object drives impact playback. Both supply the load priorities that decide which lists
/// are filled first when memory is short.
/// </summary>
public class DynamicAudioSystem
{
    /// <summary>
    /// Kept for AnimationEventPriority and the animation-event overload of ConfigureAudioSource. It
    /// is also passed to GetPriorities during construction for the per-event load priorities.
    /// </summary>
    private readonly SoundTuningValues3D m_soundTuningValues3D;
    /// <summary>
    /// Kept for the projectile-impact overload of ConfigureAudioSource. Its load priorities are
    /// read in GetPriorities for the impact clip lists.
    /// </summary>
    private readonly SoundTuningValuesProjectiles m_soundTuningValuesProjectiles;

    /// <summary>
    /// Each list below is filled only through a PriorityRecord that holds a reference to that same
    /// list instance, so Clips.Add in the constructor fills the field. A list with no record in
    /// GetPriorities stays empty, and the getters return null for its event. Clips in a list are
    /// distinct files, because LoadAudioClip removes each file name once it is chosen.
    /// </summary>
    readonly List<AudioClip> m_footstepVariations = new List<AudioClip>();
    readonly List<AudioClip> m_bodyfallVariations = new List<AudioClip>();
    readonly List<AudioClip> m_horseDeathVariations = new List<AudioClip>();
    readonly List<AudioClip> m_horseSnortVariations = new List<AudioClip>();
    readonly List<AudioClip> m_horseFootstepVariations = new List<AudioClip>();
    readonly List<AudioClip> m_horseBodyfallVariations = new List<AudioClip>();
    readonly List<AudioClip> m_humanCheerVariations = new List<AudioClip>();
    readonly List<AudioClip> m_humanHandGrabVariations = new List<AudioClip>();
    readonly List<AudioClip> m_humanDeathVocalVariations = new List<AudioClip>();
    readonly List<AudioClip> m_humanExertionVocalVariations = new List<AudioClip>();
    readonly List<AudioClip> m_humanInjuredVocalVariations = new List<AudioClip>();
    readonly List<AudioClip> m_spearHitFleshVariations = new List<AudioClip>();
    readonly List<AudioClip> m_spearHitSwordVariations = new List<AudioClip>();
    readonly List<AudioClip> m_katanaHitArmourVariations = new List<AudioClip>();
    readonly List<AudioClip> m_katanaHitFleshVariations = new List<AudioClip>();
    readonly List<AudioClip> m_katanaHitSwordVariations = new List<AudioClip>();
    readonly List<AudioClip> m_katanaHitWoodVariations = new List<AudioClip>();
    readonly List<AudioClip> m_katanaSwooshVariations = new List<AudioClip>();
    readonly List<AudioClip> m_bowPullBackVariations = new List<AudioClip>();
    readonly List<AudioClip> m_taikoDrumOneVariations = new List<AudioClip>();
    readonly List<AudioClip> m_taikoDrumTwoVariations = new List<AudioClip>();
    readonly List<AudioClip> m_taikoDrumRimShotVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireArrowVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireBulletNearVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireBulletMediumVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireBulletFarVariations = new List<AudioClip>();
    readonly List<AudioClip> m_gunMisfireVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireCannonballNearVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireCannonballMediumVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireCannonballFarVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireFireArrowVariations = new List<AudioClip>();
    readonly List<AudioClip> m_throwTorchVariations = new List<AudioClip>();
    readonly List<AudioClip> m_arrowImpactMissVariations = new List<AudioClip>();
    readonly List<AudioClip> m_arrowImpactDeflectVariations = new List<AudioClip>();
    readonly List<AudioClip> m_arrowImpactHitArmourVariations = new List<AudioClip>();
    readonly List<AudioClip> m_arrowImpactKillVariations = new List<AudioClip>();
    readonly List<AudioClip> m_bulletImpactHitArmourVariations = new List<AudioClip>();
    readonly List<AudioClip> m_bulletImpactKillVariations = new List<AudioClip>();
    readonly List<AudioClip> m_cannonballImpactHitBuildingVariations = new List<AudioClip>();
    readonly List<AudioClip> m_cannonballImpactKillVariations = new List<AudioClip>();
    readonly List<AudioClip> m_cannonballImpactMissVariations = new List<AudioClip>();
    readonly List<AudioClip> m_fireArrowImpactHitBuildingVariations = new List<AudioClip>();
    readonly List<AudioClip> m_torchImpactHitBuildingVariations = new List<AudioClip>();
    readonly List<AudioClip> m_smokeBombVariations = new List<AudioClip>();

    /// <summary>
    /// Ties one clip list to the enum values that build its variation key in LoadAudioClip, plus
    /// the load priority that orders it. Unused dimensions are passed as the None member of each
    /// enum, which LoadAudioClip leaves out of the key.
    /// </summary>
    private class PriorityRecord
    {
        /// <summary>
        /// Load-order priority taken from a …LoadPriority tuning field. Higher values are loaded
        /// earlier in each round, because PriorityRecordComparer sorts in descending order.
        /// </summary>
        public readonly int Priority;
        public readonly AnimationEventType EventType;
        public readonly SurfaceType SurfaceType;
        public readonly ProjectileType ProjectileType;
        public readonly ProjectileOutcome ProjectileOutcome;
        public readonly ProjectileRange ProjectileRange;
        /// <summary>
        /// The same list object as one of the class's clip fields, not a copy. Adding here is how
        /// the constructor populates the lookup lists used by the getters.
        /// </summary>
        public readonly List<AudioClip> Clips;

        public PriorityRecord(int priority, AnimationEventType eventType, SurfaceType surfaceType, ProjectileType projectileType, ProjectileOutcome projectileOutcome, ProjectileRange projectileRange, List<AudioClip> clips)
        {
            this.Priority = priority;
            this.EventType = eventType;
            this.SurfaceType = surfaceType;
            this.ProjectileType = projectileType;
            this.ProjectileOutcome = projectileOutcome;
            this.ProjectileRange = projectileRange;
            this.Clips = clips;
        }
    }

    /// <summary>
    /// Fills the clip lists in rounds. In each round, every record, taken from highest to lowest
    /// load priority, gets at most one more clip. This spreads the memory budget so that
    /// high-priority events get variety first and low-priority events still get at least one clip
    /// when the budget allows. Example: with records A(9) and B(5), the load order is A1, B1, A2,
    /// B2, and so on until the budget is hit or 100 rounds pass.
    /// </summary>
    public DynamicAudioSystem(int maximumSoundBufferSize, TextAsset variationsTextAsset, SoundTuningValues3D soundTuningValues3D, SoundTuningValuesProjectiles soundTuningValuesProjectiles)
    {
        this.m_soundTuningValues3D = soundTuningValues3D;
        this.m_soundTuningValuesProjectiles = soundTuningValuesProjectiles;

        // Running estimate in bytes of the audio loaded so far. It is compared against
        // maximumSoundBufferSize after every successful load.
        int bufferSize = 0;

        // This dictionary is local and is mutated by LoadAudioClip, which removes each chosen file
        // name. Because of that, later rounds draw from the names still left and never load the
        // same file twice for a key.
        Dictionary<string, List<string>> variationNames = LoadVariations(variationsTextAsset);
        List<PriorityRecord> priorities = GetPriorities(soundTuningValues3D, soundTuningValuesProjectiles);
        // Must run before the loop so that each round visits records in descending load priority.
        // List.Sort is not a stable sort, so records with equal priority may be visited in any
        // order relative to each other.
        priorities.Sort(PriorityRecordComparer);
        // The cap of 100 rounds bounds the work and limits each list to at most 100 clips. It
        // applies even when the budget is never reached, for example when the variation files
        // contain fewer names than that.
        for (int variationIndex = 0; variationIndex < 100; ++variationIndex)
        {
            foreach (PriorityRecord priorityRecord in priorities)
            {
                // Every call consumes one file name for the record's key. A record whose names are
                // used up keeps returning null, so it is skipped in all later rounds without
                // ending the loop.
                AudioClip audioClip = LoadAudioClip(priorityRecord.EventType, priorityRecord.SurfaceType, priorityRecord.ProjectileType, priorityRecord.ProjectileOutcome, priorityRecord.ProjectileRange, variationNames);
                // A null result covers two cases: the key has no names left, or Resources.Load
                // found nothing at the built path. In both cases no bytes are counted.
                if (audioClip != null)
                {
                    // The clip is added before the budget check, so the clip that crosses the
                    // limit is still kept. The total can therefore overshoot
                    // maximumSoundBufferSize by up to one clip's size.
                    priorityRecord.Clips.Add(audioClip);

                    // Assumes 16-bit per channel
                    bufferSize += audioClip.samples * audioClip.channels * 2;
                    // Example: a stereo clip of 44,100 samples adds 44,100 × 2 × 2 = 176,400
                    // bytes. With a 1,000,000-byte budget, loading stops partway through the sixth
                    // such clip's round, once the running total reaches the limit. The comparison
                    // is ≥, so hitting the budget exactly also stops loading.
                    if (bufferSize >= maximumSoundBufferSize)
                    {
                        // Leaves only the inner loop. The matching check after the inner loop is
                        // needed to also stop the outer round loop.
                        break;
                    }
                }
            }

            // Repeats the budget test so that the break inside the foreach also ends the 100-round
            // loop. Without it, the next round would load one more clip per record past the
            // budget.
            if (bufferSize >= maximumSoundBufferSize)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Maps a projectile type and outcome to its preloaded impact list and returns one random clip
    /// from it, or null. It returns null when the combination has no case here, or when the list
    /// was left empty by the budget or by a lack of file names. Callers must handle a null clip.
    /// </summary>
    public AudioClip GetProjectileImpactSoundVariation(ProjectileType projectileType, SurfaceType surfaceType, ProjectileOutcome impactType)
    {
        List<AudioClip> variations = null;
        // Only the listed type and outcome pairs select a list. Any other pair leaves variations
        // null, for example Bullet with Miss, or any projectile type not named below.
        switch (projectileType)
        {
            case ProjectileType.Arrow:
                switch (impactType)
                {
                    case ProjectileOutcome.Deflect:
                        variations = this.m_arrowImpactDeflectVariations;
                        break;

                    case ProjectileOutcome.HitArmour:
                        variations = this.m_arrowImpactHitArmourVariations;
                        break;

                    case ProjectileOutcome.Kill:
                        variations = this.m_arrowImpactKillVariations;
                        break;

                    case ProjectileOutcome.Miss:
                        variations = this.m_arrowImpactMissVariations;
                        break;
                }
                break;

            // Bullets only have HitArmour and Kill impact lists. Other outcomes fall through to a
            // null return.
            case ProjectileType.Bullet:
                switch (impactType)
                {
                    case ProjectileOutcome.HitArmour:
                        variations = this.m_bulletImpactHitArmourVariations;
                        break;

                    case ProjectileOutcome.Kill:
                        variations = this.m_bulletImpactKillVariations;
                        break;
                }
                break;

            // Cannonballs have HitBuilding, Kill and Miss lists. Deflect and HitArmour are not
            // matched and return null.
            case ProjectileType.Cannonball:
                switch (impactType)
                {
                    case ProjectileOutcome.HitBuilding:
                        variations = this.m_cannonballImpactHitBuildingVariations;
                        break;

                    case ProjectileOutcome.Kill:
                        variations = this.m_cannonballImpactKillVariations;
                        break;

                    case ProjectileOutcome.Miss:
                        variations = this.m_cannonballImpactMissVariations;
                        break;
                }
                break;

            // Both arrow types share the building-impact list whatever the outcome. This differs
            // from ConfigureAudioSource, which maps these types to Arrow tuning unless the outcome
            // is HitBuilding.
            case ProjectileType.FireArrow:
            case ProjectileType.CrimsonFeathersArrow:
                variations = this.m_fireArrowImpactHitBuildingVariations;
                break;

            case ProjectileType.Torch:
                variations = this.m_torchImpactHitBuildingVariations;
                break;
        }

        // Both guards are needed: variations is null for unmatched combinations, and a matched
        // list may hold no clips. In either case no random index is drawn.
        if (variations != null && variations.Count > 0)
        {
            // VisualRandom is called with bounds 0 and Count to choose an index. The list is not
            // changed, so the same clip can be returned again on a later call.
            return variations[LevelBase.VisualRandom(0, variations.Count)];
        }

        return null;
    }

    /// <summary>
    /// Returns a random preloaded clip for an animation event, or null. Most events map straight to
    /// one list. FireProjectile also branches on projectile type, and for bullets and cannonballs
    /// on range as well. Any event or combination with no case here returns null.
    /// </summary>
    public AudioClip GetAnimationEventSoundVariation(AnimationEventType eventType, SurfaceType surfaceType, ProjectileType projectileType, ProjectileRange projectileRange)
    {
        List<AudioClip> variations = null;
        switch (eventType)
        {
            case AnimationEventType.Bodyfall:
                variations = this.m_bodyfallVariations;
                break;

            case AnimationEventType.Footstep:
                variations = this.m_footstepVariations;
                break;

            case AnimationEventType.AnimSmokeBomb:
                variations = this.m_smokeBombVariations;
                break;

            case AnimationEventType.AnimHorseDeath:
                variations = this.m_horseDeathVariations;
                break;

            case AnimationEventType.AnimHorseSnort:
                variations = this.m_horseSnortVariations;
                break;

            case AnimationEventType.HorseBodyFall:
                variations = this.m_horseBodyfallVariations;
                break;

            case AnimationEventType.HorseFootstep:
                variations = this.m_horseFootstepVariations;
                break;

            case AnimationEventType.AnimHumanCheerVocal:
                variations = this.m_humanCheerVariations;
                break;

            case AnimationEventType.AnimHumanHandGrab:
                variations = this.m_humanHandGrabVariations;
                break;

            case AnimationEventType.AnimHumanDeathVocal:
                variations = this.m_humanDeathVocalVariations;
                break;

            case AnimationEventType.AnimHumanExertionVocal:
                variations = this.m_humanExertionVocalVariations;
                break;

            case AnimationEventType.AnimHumanInjuredVocal:
                variations = this.m_humanInjuredVocalVariations;
                break;

            case AnimationEventType.AnimWeaponSpearHitFlesh:
                variations = this.m_spearHitFleshVariations;
                break;

            case AnimationEventType.AnimWeaponSpearHitSword:
                variations = this.m_spearHitSwordVariations;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactArmor:
                variations = this.m_katanaHitArmourVariations;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactFlesh:
                variations = this.m_katanaHitFleshVariations;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactSword:
                variations = this.m_katanaHitSwordVariations;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactWoodWeapon:
                variations = this.m_katanaHitWoodVariations;
                break;

            case AnimationEventType.AnimWeaponKatanaSwoosh:
                variations = this.m_katanaSwooshVariations;
                break;

            case AnimationEventType.AnimWeaponArrowBowPullBack:
                variations = this.m_bowPullBackVariations;
                break;

            case AnimationEventType.AnimWeaponGunMisfire:
                variations = this.m_gunMisfireVariations;
                break;

            case AnimationEventType.AnimTaikoDrumOne:
                variations = this.m_taikoDrumOneVariations;
                break;

            case AnimationEventType.AnimTaikoDrumTwo:
                variations = this.m_taikoDrumTwoVariations;
                break;

            case AnimationEventType.AnimTaikoDrumRimShot:
                variations = this.m_taikoDrumRimShotVariations;
                break;

            // Arrow, fire-arrow and torch launches ignore projectileRange. Bullets and cannonballs
            // need a Near, Medium or Far range, because None or any other value leaves variations
            // null.
            case AnimationEventType.FireProjectile:
                switch (projectileType)
                {
                    case ProjectileType.Arrow:
                        variations = this.m_fireArrowVariations;
                        break;

                    case ProjectileType.FireArrow:
                    // CrimsonFeathersArrow shares the fire-arrow launch list, just as it does in
                    // the impact lookup and in both tuning methods.
                    case ProjectileType.CrimsonFeathersArrow:
                        variations = this.m_fireFireArrowVariations;
                        break;

                    case ProjectileType.Torch:
                        variations = this.m_throwTorchVariations;
                        break;

                    // Bullet and cannonball launches each have three range lists, and each list is
                    // loaded under its own key, such as FireProjectileBulletNear, with its own
                    // load priority.
                    case ProjectileType.Bullet:
                        switch (projectileRange)
                        {
                            case ProjectileRange.Near:
                                variations = this.m_fireBulletNearVariations;
                                break;

                            case ProjectileRange.Medium:
                                variations = this.m_fireBulletMediumVariations;
                                break;

                            case ProjectileRange.Far:
                                variations = this.m_fireBulletFarVariations;
                                break;
                        }
                        break;

                    case ProjectileType.Cannonball:
                        switch (projectileRange)
                        {
                            case ProjectileRange.Near:
                                variations = this.m_fireCannonballNearVariations;
                                break;

                            case ProjectileRange.Medium:
                                variations = this.m_fireCannonballMediumVariations;
                                break;

                            case ProjectileRange.Far:
                                variations = this.m_fireCannonballFarVariations;
                                break;
                        }
                        break;
                }
                break;
        }

        // Same selection rule as the impact getter: a null or empty list gives null, and otherwise
        // one clip is picked by index without being removed.
        if (variations != null && variations.Count > 0)
        {
            return variations[LevelBase.VisualRandom(0, variations.Count)];
        }

        return null;
    }

    /// <summary>
    /// Parses the variation text into a map from key to file names. Each entry is a header, read
    /// with ReadWords and split on spaces, whose first word is the key and whose second word is the
    /// count. It is followed by that many ReadLine calls, each giving one file name. Example: a
    /// header "FootstepEarth 3" followed by three lines yields the key FootstepEarth with a list of
    /// three names.
    /// </summary>
    private static Dictionary<string, List<string>> LoadVariations(TextAsset variationsTextAsset)
    {
        // The whole asset text is read from memory through one StringReader, so headers and name
        // lines must appear in exactly the order described above.
        StringReader stringReader = new StringReader(variationsTextAsset.text);

        Dictionary<string, List<string>> variationNames = new Dictionary<string, List<string>>();

        // The only exit is an empty word array from ReadWords, which marks the end of input.
        while (true)
        {
            string[] words = stringReader.ReadWords(' ');
            if (words.Length == 0)
            {
                break;
            }

            // A header whose first word is empty is skipped without reading any name lines after
            // it.
            if (string.IsNullOrEmpty(words[0]))
            {
                continue;
            }

            // int.Parse throws a FormatException if the second word is not an integer. A header
            // with only one word fails at the index before parsing. A count of 0 gives an empty
            // list, and LoadAudioClip then returns null for that key.
            int numberOfVariations = int.Parse(words[1]);

            List<string> variationList = new List<string>();
            // The reads assume exactly numberOfVariations name lines follow the header. ReadLine
            // returns null at the end of input, so a short file adds null names to the list.
            for (int variationIndex = 0; variationIndex < numberOfVariations; ++variationIndex)
            {
                variationList.Add(stringReader.ReadLine());
            }

            // Dictionary.Add throws an ArgumentException if the same key appears twice in the
            // asset, so each key may be declared only once.
            variationNames.Add(words[0], variationList);
        }

        return variationNames;
    }

    /// <summary>
    /// Builds the variation key, picks one remaining file name for that key at random, removes it
    /// from the shared list, and loads the clip from Resources. Because of the removal, repeated
    /// calls for one key return different files until the names run out, after which they return
    /// null.
    /// </summary>
    private static AudioClip LoadAudioClip(AnimationEventType animationEventType, SurfaceType surfaceType, ProjectileType projectileType, ProjectileOutcome impactType, ProjectileRange projectileRange, Dictionary<string, List<string>> variationNames)
    {
        // The key is the event name, followed by the projectile type, then the outcome, then the
        // surface, then the range. Each part is appended only if it is not None, and enum values
        // append their names. Example: ProjectileImpact, Arrow, Miss and Earth give
        // ProjectileImpactArrowMissEarth. FireProjectile, Bullet and Near give
        // FireProjectileBulletNear.
        string variationKey = animationEventType.ToString();
        if (projectileType != ProjectileType.None)
        {
            variationKey += projectileType;
        }

        if (impactType != ProjectileOutcome.None)
        {
            variationKey += impactType;
        }

        if (surfaceType != SurfaceType.None)
        {
            variationKey += surfaceType;
        }

        if (projectileRange != ProjectileRange.None)
        {
            variationKey += projectileRange;
        }

        // The indexer throws a KeyNotFoundException if the asset has no entry for the built key.
        // Every record from GetPriorities therefore needs a matching header in the variations
        // text.
        List<string> variations = variationNames[variationKey];
        // Reached once every name for this key has been consumed in earlier rounds, or when the
        // asset declares zero names for it.
        if (variations.Count == 0)
        {
            return null;
        }

        // Random choice, so which subset of files ends up loaded under a tight budget can differ
        // from run to run.
        int selectedVariationIndex = LevelBase.VisualRandom(0, variations.Count);

        // The resource path is the folder named by the key plus the file name. Example:
        // Audio/AnimationEvents/FootstepEarth/ followed by the chosen name.
        string audioFile = "Audio/AnimationEvents/" + variationKey + "/" + variations[selectedVariationIndex];
        // The name is removed before the load result is known, so a path that fails to load is not
        // retried.
        variations.RemoveAt(selectedVariationIndex);

        // Resources.Load returns null when nothing is found at the path. The constructor treats
        // that as no clip and adds no bytes.
        AudioClip o = (AudioClip)Resources.Load(audioFile, typeof(AudioClip));
        return o;
    }

    /// <summary>
    /// Comparison for List.Sort that orders records by descending Priority, because right is
    /// compared to left. Example: priorities 3, 9 and 5 sort to 9, 5, 3.
    /// </summary>
    static int PriorityRecordComparer(PriorityRecord left, PriorityRecord right)
    {
        return right.Priority.CompareTo(left.Priority);
    }

    /// <summary>
    /// Creates one load record per clip list. Each record pairs a …LoadPriority tuning value with
    /// the enum values that form its key and a reference to the field it fills. Animation-event and
    /// launch priorities come from the 3D tuning, and impact priorities come from the projectile
    /// tuning. The order of the records here does not matter, since the constructor sorts them.
    /// </summary>
    private List<PriorityRecord> GetPriorities(SoundTuningValues3D soundTuningValues3D, SoundTuningValuesProjectiles soundTuningValuesProjectiles)
    {
        List<PriorityRecord> records = new List<PriorityRecord>();

        // Footsteps and body falls are loaded only as Earth-surface variants, so their keys end in
        // Earth.
        records.Add(new PriorityRecord(soundTuningValues3D.FootstepEarthLoadPriority, AnimationEventType.Footstep, SurfaceType.Earth, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_footstepVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.BodyfallEarthLoadPriority, AnimationEventType.Bodyfall, SurfaceType.Earth, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_bodyfallVariations));

        records.Add(new PriorityRecord(soundTuningValues3D.AnimHumanDeathVocalLoadPriority, AnimationEventType.AnimHumanDeathVocal, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_humanDeathVocalVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimHumanExertionVocalLoadPriority, AnimationEventType.AnimHumanExertionVocal, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_humanExertionVocalVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimHumanInjuredVocalLoadPriority, AnimationEventType.AnimHumanInjuredVocal, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_humanInjuredVocalVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimSmokeBombLoadPriority, AnimationEventType.AnimSmokeBomb, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_smokeBombVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponKatanaImpactSwordLoadPriority, AnimationEventType.AnimWeaponKatanaImpactSword, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_katanaHitSwordVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponKatanaSwooshLoadPriority, AnimationEventType.AnimWeaponKatanaSwoosh, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_katanaSwooshVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponArrowBowPullBackLoadPriority, AnimationEventType.AnimWeaponArrowBowPullBack, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_bowPullBackVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponKatanaImpactFleshLoadPriority, AnimationEventType.AnimWeaponKatanaImpactFlesh, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_katanaHitFleshVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponKatanaImpactArmorLoadPriority, AnimationEventType.AnimWeaponKatanaImpactArmor, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_katanaHitArmourVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponSpearHitFleshLoadPriority, AnimationEventType.AnimWeaponSpearHitFlesh, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_spearHitFleshVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponSpearHitSwordLoadPriority, AnimationEventType.AnimWeaponSpearHitSword, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_spearHitSwordVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimWeaponGunMisfireLoadPriority, AnimationEventType.AnimWeaponGunMisfire, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_gunMisfireVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimHumanHandGrabLoadPriority, AnimationEventType.AnimHumanHandGrab, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_humanHandGrabVariations));

        // Launch sounds share the FireProjectile event and differ by projectile type. Bullet and
        // cannonball launches also differ by range, which gives six separate range keys. The
        // fire-arrow record uses ProjectileType.FireArrow only, and CrimsonFeathersArrow reuses
        // that list at lookup time.
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileArrowLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Arrow, ProjectileOutcome.None, ProjectileRange.None, this.m_fireArrowVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileNearBulletLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Bullet, ProjectileOutcome.None, ProjectileRange.Near, this.m_fireBulletNearVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileMediumBulletLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Bullet, ProjectileOutcome.None, ProjectileRange.Medium, this.m_fireBulletMediumVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileFarBulletLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Bullet, ProjectileOutcome.None, ProjectileRange.Far, this.m_fireBulletFarVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileNearCannonballLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Cannonball, ProjectileOutcome.None, ProjectileRange.Near, this.m_fireCannonballNearVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileMediumCannonballLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Cannonball, ProjectileOutcome.None, ProjectileRange.Medium, this.m_fireCannonballMediumVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileFarCannonballLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Cannonball, ProjectileOutcome.None, ProjectileRange.Far, this.m_fireCannonballFarVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileFireArrowLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.FireArrow, ProjectileOutcome.None, ProjectileRange.None, this.m_fireFireArrowVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.FireProjectileTorchLoadPriority, AnimationEventType.FireProjectile, SurfaceType.None, ProjectileType.Torch, ProjectileOutcome.None, ProjectileRange.None, this.m_throwTorchVariations));

        records.Add(new PriorityRecord(soundTuningValues3D.AnimHumanCheerVocalLoadPriority, AnimationEventType.AnimHumanCheerVocal, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_humanCheerVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.HorseBodyFallEarthLoadPriority, AnimationEventType.HorseBodyFall, SurfaceType.Earth, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_horseBodyfallVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.HorseFootstepEarthLoadPriority, AnimationEventType.HorseFootstep, SurfaceType.Earth, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_horseFootstepVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimTaikoDrumOneLoadPriority, AnimationEventType.AnimTaikoDrumOne, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_taikoDrumOneVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimTaikoDrumTwoLoadPriority, AnimationEventType.AnimTaikoDrumTwo, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_taikoDrumTwoVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimTaikoDrumRimShotLoadPriority, AnimationEventType.AnimTaikoDrumRimShot, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_taikoDrumRimShotVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimHorseSnortLoadPriority, AnimationEventType.AnimHorseSnort, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_horseSnortVariations));
        records.Add(new PriorityRecord(soundTuningValues3D.AnimHorseDeathLoadPriority, AnimationEventType.AnimHorseDeath, SurfaceType.None, ProjectileType.None, ProjectileOutcome.None, ProjectileRange.None, this.m_horseDeathVariations));

        // Impact records use the ProjectileImpact event. Only the miss records add the Earth
        // surface, so their keys look like ProjectileImpactArrowMissEarth, while the others look
        // like ProjectileImpactArrowKill.
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.ArrowHitArmourImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Arrow, ProjectileOutcome.HitArmour, ProjectileRange.None, this.m_arrowImpactHitArmourVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.ArrowKillImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Arrow, ProjectileOutcome.Kill, ProjectileRange.None, this.m_arrowImpactKillVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.ArrowMissEarthImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.Earth, ProjectileType.Arrow, ProjectileOutcome.Miss, ProjectileRange.None, this.m_arrowImpactMissVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.BulletHitArmourImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Bullet, ProjectileOutcome.HitArmour, ProjectileRange.None, this.m_bulletImpactHitArmourVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.BulletKillImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Bullet, ProjectileOutcome.Kill, ProjectileRange.None, this.m_bulletImpactKillVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.CannonballHitBuildingImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Cannonball, ProjectileOutcome.HitBuilding, ProjectileRange.None, this.m_cannonballImpactHitBuildingVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.CannonballKillImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Cannonball, ProjectileOutcome.Kill, ProjectileRange.None, this.m_cannonballImpactKillVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.CannonballMissEarthImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.Earth, ProjectileType.Cannonball, ProjectileOutcome.Miss, ProjectileRange.None, this.m_cannonballImpactMissVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.FireArrowHitBuildingImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.FireArrow, ProjectileOutcome.HitBuilding, ProjectileRange.None, this.m_fireArrowImpactHitBuildingVariations));
        records.Add(new PriorityRecord(soundTuningValuesProjectiles.TorchHitBuildingImpactLoadPriority, AnimationEventType.ProjectileImpact, SurfaceType.None, ProjectileType.Torch, ProjectileOutcome.HitBuilding, ProjectileRange.None, this.m_torchImpactHitBuildingVariations));

        return records;
    }

    /// <summary>
    /// Returns the gameplay play priority for an animation event from the 3D tuning's …Priority
    /// fields. These are separate from the …LoadPriority values used for loading and the
    /// …UnityPriority values written to AudioSource.priority. Unmatched events return 0.
    /// </summary>
    public int AnimationEventPriority(AnimationEventType eventType, SurfaceType surfaceType, ProjectileType projectileType, ProjectileRange projectileRange)
    {
        switch (eventType)
        {
            case AnimationEventType.Footstep:
                return this.m_soundTuningValues3D.FootstepEarthPriority;

            case AnimationEventType.Bodyfall:
                return this.m_soundTuningValues3D.BodyfallEarthPriority;

            case AnimationEventType.AnimSmokeBomb:
                return this.m_soundTuningValues3D.AnimSmokeBombPriority;

            case AnimationEventType.AnimHumanDeathVocal:
                return this.m_soundTuningValues3D.AnimHumanDeathVocalPriority;

            case AnimationEventType.AnimHumanExertionVocal:
                return this.m_soundTuningValues3D.AnimHumanExertionVocalPriority;

            case AnimationEventType.AnimHumanInjuredVocal:
                return this.m_soundTuningValues3D.AnimHumanInjuredVocalPriority;

            case AnimationEventType.AnimWeaponSpearHitFlesh:
                return this.m_soundTuningValues3D.AnimWeaponSpearHitFleshPriority;

            case AnimationEventType.AnimWeaponSpearHitSword:
                return this.m_soundTuningValues3D.AnimWeaponSpearHitSwordPriority;

            case AnimationEventType.AnimWeaponKatanaImpactSword:
                return this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordPriority;

            case AnimationEventType.AnimWeaponKatanaSwoosh:
                return this.m_soundTuningValues3D.AnimWeaponKatanaSwooshPriority;

            case AnimationEventType.AnimWeaponArrowBowPullBack:
                return this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackPriority;

            case AnimationEventType.AnimWeaponGunMisfire:
                return this.m_soundTuningValues3D.AnimWeaponGunMisfirePriority;

            case AnimationEventType.AnimWeaponKatanaImpactFlesh:
                return this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshPriority;

            case AnimationEventType.AnimWeaponKatanaImpactArmor:
                return this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorPriority;

            case AnimationEventType.AnimHumanHandGrab:
                return this.m_soundTuningValues3D.AnimHumanHandGrabPriority;

            // Launch priorities are resolved from the projectile type and, for bullets and
            // cannonballs, from the range as well. Shuriken has a priority here, although it has
            // no clip list in this class.
            case AnimationEventType.FireProjectile:
                switch (projectileType)
                {
                    case ProjectileType.Arrow:
                        return this.m_soundTuningValues3D.FireProjectileArrowPriority;

                    case ProjectileType.FireArrow:
                    case ProjectileType.CrimsonFeathersArrow:
                        return this.m_soundTuningValues3D.FireProjectileFireArrowPriority;

                    case ProjectileType.Torch:
                        return this.m_soundTuningValues3D.FireProjectileTorchPriority;

                    case ProjectileType.Shuriken:
                        return this.m_soundTuningValues3D.FireProjectileShurikenPriority;

                    // If the range is not Near, Medium or Far, the inner switch matches nothing.
                    // The break then leaves the outer switch, and the method falls through to
                    // return 0. The same happens for cannonballs.
                    case ProjectileType.Bullet:
                        switch (projectileRange)
                        {
                            case ProjectileRange.Near:
                                return this.m_soundTuningValues3D.FireProjectileNearBulletPriority;

                            case ProjectileRange.Medium:
                                return this.m_soundTuningValues3D.FireProjectileMediumBulletPriority;

                            case ProjectileRange.Far:
                                return this.m_soundTuningValues3D.FireProjectileFarBulletPriority;
                        }
                        break;

                    case ProjectileType.Cannonball:
                        switch (projectileRange)
                        {
                            case ProjectileRange.Near:
                                return this.m_soundTuningValues3D.FireProjectileNearCannonballPriority;

                            case ProjectileRange.Medium:
                                return this.m_soundTuningValues3D.FireProjectileMediumCannonballPriority;

                            case ProjectileRange.Far:
                                return this.m_soundTuningValues3D.FireProjectileFarCannonballPriority;
                        }
                        break;
                }
                break;

            case AnimationEventType.AnimHumanCheerVocal:
                return this.m_soundTuningValues3D.AnimHumanCheerVocalPriority;

            case AnimationEventType.HorseBodyFall:
                return this.m_soundTuningValues3D.HorseBodyFallEarthPriority;

            case AnimationEventType.HorseFootstep:
                return this.m_soundTuningValues3D.HorseFootstepEarthPriority;

            case AnimationEventType.AnimTaikoDrumOne:
                return this.m_soundTuningValues3D.AnimTaikoDrumOnePriority;

            case AnimationEventType.AnimTaikoDrumTwo:
                return this.m_soundTuningValues3D.AnimTaikoDrumTwoPriority;

            case AnimationEventType.AnimTaikoDrumRimShot:
                return this.m_soundTuningValues3D.AnimTaikoDrumRimShotPriority;

            case AnimationEventType.AnimHorseSnort:
                return this.m_soundTuningValues3D.AnimHorseSnortPriority;

            case AnimationEventType.AnimHorseDeath:
                return this.m_soundTuningValues3D.AnimHorseDeathPriority;
        }

        // Fallback for any event or combination without a case, including ProjectileImpact and
        // unmatched launch combinations.
        return 0;
    }

    /// <summary>
    /// Applies impact tuning to an AudioSource: volume, min and max distance, Unity priority and a
    /// random pitch. Only volume and pitch are always set. When no case matches, minDistance,
    /// maxDistance and priority keep whatever values the source already had, and volume and pitch
    /// use the defaults below.
    /// </summary>
    public void ConfigureAudioSource(AudioSource source, ProjectileType projectileType, SurfaceType surfaceType, ProjectileOutcome impactType)
    {
        // Defaults of volume 1 and pitch range 1 to 1 are used for unmatched combinations. In that
        // case the result is the projectile volume scale alone and a pitch of 1, assuming
        // VisualRandom returns the bound when both bounds are equal.
        float volume = 1.0f;
        float minPitch = 1.0f;
        float maxPitch = 1.0f;

        // Fire and crimson arrows use the plain Arrow impact tuning for every outcome except
        // HitBuilding. Example: FireArrow with Kill becomes Arrow with Kill and reads the
        // ArrowKillImpact values. The FireArrow case below is therefore only reached for
        // HitBuilding.
        if (projectileType == ProjectileType.FireArrow || projectileType == ProjectileType.CrimsonFeathersArrow)
        {
            if (impactType != ProjectileOutcome.HitBuilding)
            {
                projectileType = ProjectileType.Arrow;
            }
        }

        switch (projectileType)
        {
            case ProjectileType.Arrow:
                switch (impactType)
                {
                    case ProjectileOutcome.Miss:
                        volume = this.m_soundTuningValuesProjectiles.ArrowMissEarthImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.ArrowMissEarthImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.ArrowMissEarthImpactMaxDistance;
                        // The tuning value is subtracted from 255, so a larger tuning number gives
                        // a smaller AudioSource.priority. In Unity a smaller priority value means
                        // more important. Example: a tuning value of 200 gives priority 55.
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.ArrowMissEarthImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.ArrowMissEarthImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.ArrowMissEarthImpactMaxPitch;
                        break;

                    case ProjectileOutcome.HitArmour:
                        volume = this.m_soundTuningValuesProjectiles.ArrowHitArmourImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.ArrowHitArmourImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.ArrowHitArmourImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.ArrowHitArmourImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.ArrowHitArmourImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.ArrowHitArmourImpactMaxPitch;
                        break;

                    case ProjectileOutcome.Kill:
                        volume = this.m_soundTuningValuesProjectiles.ArrowKillImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.ArrowKillImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.ArrowKillImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.ArrowKillImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.ArrowKillImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.ArrowKillImpactMaxPitch;
                        break;
                }

                break;

            // Bullets only have HitArmour and Kill tuning. Any other outcome leaves the source's
            // distances and priority unchanged and uses the default volume and pitch.
            case ProjectileType.Bullet:
                switch (impactType)
                {
                    case ProjectileOutcome.HitArmour:
                        volume = this.m_soundTuningValuesProjectiles.BulletHitArmourImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.BulletHitArmourImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.BulletHitArmourImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.BulletHitArmourImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.BulletHitArmourImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.BulletHitArmourImpactMaxPitch;
                        break;

                    case ProjectileOutcome.Kill:
                        volume = this.m_soundTuningValuesProjectiles.BulletKillImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.BulletKillImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.BulletKillImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.BulletKillImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.BulletKillImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.BulletKillImpactMaxPitch;
                        break;
                }

                break;

            case ProjectileType.Cannonball:
                switch (impactType)
                {
                    case ProjectileOutcome.Miss:
                        volume = this.m_soundTuningValuesProjectiles.CannonballMissEarthImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.CannonballMissEarthImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.CannonballMissEarthImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.CannonballMissEarthImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.CannonballMissEarthImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.CannonballMissEarthImpactMaxPitch;
                        break;

                    case ProjectileOutcome.HitBuilding:
                        volume = this.m_soundTuningValuesProjectiles.CannonballHitBuildingImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.CannonballHitBuildingImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.CannonballHitBuildingImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.CannonballHitBuildingImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.CannonballHitBuildingImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.CannonballHitBuildingImpactMaxPitch;
                        break;

                    case ProjectileOutcome.Kill:
                        volume = this.m_soundTuningValuesProjectiles.CannonballKillImpactVolume;
                        source.minDistance = this.m_soundTuningValuesProjectiles.CannonballKillImpactMinDistance;
                        source.maxDistance = this.m_soundTuningValuesProjectiles.CannonballKillImpactMaxDistance;
                        source.priority = 255 - this.m_soundTuningValuesProjectiles.CannonballKillImpactUnityPriority;
                        minPitch = this.m_soundTuningValuesProjectiles.CannonballKillImpactMinPitch;
                        maxPitch = this.m_soundTuningValuesProjectiles.CannonballKillImpactMaxPitch;
                        break;
                }

                break;

            // Reached only with HitBuilding, because of the remapping above. Both arrow types
            // share the fire-arrow building tuning.
            case ProjectileType.FireArrow:
            case ProjectileType.CrimsonFeathersArrow:
                volume = this.m_soundTuningValuesProjectiles.FireArrowHitBuildingImpactVolume;
                source.minDistance = this.m_soundTuningValuesProjectiles.FireArrowHitBuildingImpactMinDistance;
                source.maxDistance = this.m_soundTuningValuesProjectiles.FireArrowHitBuildingImpactMaxDistance;
                source.priority = 255 - this.m_soundTuningValuesProjectiles.FireArrowHitBuildingImpactUnityPriority;
                minPitch = this.m_soundTuningValuesProjectiles.FireArrowHitBuildingImpactMinPitch;
                maxPitch = this.m_soundTuningValuesProjectiles.FireArrowHitBuildingImpactMaxPitch;
                break;

            case ProjectileType.Torch:
                volume = this.m_soundTuningValuesProjectiles.TorchHitBuildingImpactVolume;
                source.minDistance = this.m_soundTuningValuesProjectiles.TorchHitBuildingImpactMinDistance;
                source.maxDistance = this.m_soundTuningValuesProjectiles.TorchHitBuildingImpactMaxDistance;
                source.priority = 255 - this.m_soundTuningValuesProjectiles.TorchHitBuildingImpactUnityPriority;
                minPitch = this.m_soundTuningValuesProjectiles.TorchHitBuildingImpactMinPitch;
                maxPitch = this.m_soundTuningValuesProjectiles.TorchHitBuildingImpactMaxPitch;
                break;
        }

        // The tuned volume is scaled by the level's projectile volume. Example: a tuning volume of
        // 0.8 and a level scale of 0.5 give 0.4.
        source.volume = volume * Level.TheLevel.ProjectileVolume;
        // A new pitch is drawn between the tuned bounds on each call, so repeated impacts vary
        // slightly. Example: bounds 0.9 and 1.1 give a pitch in that range.
        source.pitch = LevelBase.VisualRandom(minPitch, maxPitch);
    }

    /// <summary>
    /// Animation-event counterpart of the impact overload. It sets the same five AudioSource
    /// properties from the 3D tuning, using the Unity priority inversion, and scales volume by
    /// BattleUnitVolume instead of ProjectileVolume. Unmatched events keep the source's existing
    /// distances and priority.
    /// </summary>
    public void ConfigureAudioSource(AudioSource source, AnimationEventType eventType, SurfaceType surfaceType, ProjectileType projectileType, ProjectileRange projectileRange)
    {
        float volume = 1.0f;
        float minPitch = 1.0f;
        float maxPitch = 1.0f;

        // Each case copies one event's six tuning values. Footstep, body-fall and horse events
        // read the Earth-named fields, which matches the Earth-only clips loaded for them.
        switch (eventType)
        {
            case AnimationEventType.AnimHorseDeath:
                volume = this.m_soundTuningValues3D.AnimHorseDeathVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHorseDeathMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHorseDeathMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHorseDeathUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHorseDeathMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHorseDeathMaxPitch;
                break;

            case AnimationEventType.AnimHorseSnort:
                volume = this.m_soundTuningValues3D.AnimHorseSnortVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHorseSnortMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHorseSnortMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHorseSnortUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHorseSnortMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHorseSnortMaxPitch;
                break;

            case AnimationEventType.AnimHumanCheerVocal:
                volume = this.m_soundTuningValues3D.AnimHumanCheerVocalVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHumanCheerVocalMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHumanCheerVocalMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHumanCheerVocalUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHumanCheerVocalMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHumanCheerVocalMaxPitch;
                break;

            case AnimationEventType.AnimHumanDeathVocal:
                volume = this.m_soundTuningValues3D.AnimHumanDeathVocalVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHumanDeathVocalMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHumanDeathVocalMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHumanDeathVocalUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHumanDeathVocalMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHumanDeathVocalMaxPitch;
                break;

            case AnimationEventType.AnimHumanExertionVocal:
                volume = this.m_soundTuningValues3D.AnimHumanExertionVocalVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHumanExertionVocalMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHumanExertionVocalMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHumanExertionVocalUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHumanExertionVocalMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHumanExertionVocalMaxPitch;
                break;

            case AnimationEventType.AnimHumanHandGrab:
                volume = this.m_soundTuningValues3D.AnimHumanHandGrabVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHumanHandGrabMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHumanHandGrabMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHumanHandGrabUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHumanHandGrabMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHumanHandGrabMaxPitch;
                break;

            case AnimationEventType.AnimHumanInjuredVocal:
                volume = this.m_soundTuningValues3D.AnimHumanInjuredVocalVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimHumanInjuredVocalMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimHumanInjuredVocalMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimHumanInjuredVocalUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimHumanInjuredVocalMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimHumanInjuredVocalMaxPitch;
                break;

            case AnimationEventType.AnimSmokeBomb:
                volume = this.m_soundTuningValues3D.AnimSmokeBombVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimSmokeBombMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimSmokeBombMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimSmokeBombUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimSmokeBombMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimSmokeBombMaxPitch;
                break;

            case AnimationEventType.AnimTaikoDrumOne:
                volume = this.m_soundTuningValues3D.AnimTaikoDrumOneVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimTaikoDrumOneMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimTaikoDrumOneMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimTaikoDrumOneUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimTaikoDrumOneMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimTaikoDrumOneMaxPitch;
                break;

            case AnimationEventType.AnimTaikoDrumTwo:
                volume = this.m_soundTuningValues3D.AnimTaikoDrumTwoVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimTaikoDrumTwoMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimTaikoDrumTwoMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimTaikoDrumTwoUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimTaikoDrumTwoMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimTaikoDrumTwoMaxPitch;
                break;

            case AnimationEventType.AnimTaikoDrumRimShot:
                volume = this.m_soundTuningValues3D.AnimTaikoDrumRimShotVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimTaikoDrumRimShotMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimTaikoDrumRimShotMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimTaikoDrumRimShotUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimTaikoDrumRimShotMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimTaikoDrumRimShotMaxPitch;
                break;

            case AnimationEventType.AnimWeaponArrowBowPullBack:
                volume = this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponArrowBowPullBackMaxPitch;
                break;

            case AnimationEventType.AnimWeaponGunMisfire:
                volume = this.m_soundTuningValues3D.AnimWeaponGunMisfireVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponGunMisfireMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponGunMisfireMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponGunMisfireUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponGunMisfireMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponGunMisfireMaxPitch;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactArmor:
                volume = this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponKatanaImpactArmorMaxPitch;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactFlesh:
                volume = this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponKatanaImpactFleshMaxPitch;
                break;

            case AnimationEventType.AnimWeaponKatanaImpactSword:
                volume = this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponKatanaImpactSwordMaxPitch;
                break;

            case AnimationEventType.AnimWeaponKatanaSwoosh:
                volume = this.m_soundTuningValues3D.AnimWeaponKatanaSwooshVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponKatanaSwooshMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponKatanaSwooshMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponKatanaSwooshUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponKatanaSwooshMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponKatanaSwooshMaxPitch;
                break;

            case AnimationEventType.AnimWeaponSpearHitFlesh:
                volume = this.m_soundTuningValues3D.AnimWeaponSpearHitFleshVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponSpearHitFleshMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponSpearHitFleshMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponSpearHitFleshUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponSpearHitFleshMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponSpearHitFleshMaxPitch;
                break;

            case AnimationEventType.AnimWeaponSpearHitSword:
                volume = this.m_soundTuningValues3D.AnimWeaponSpearHitSwordVolume;
                source.minDistance = this.m_soundTuningValues3D.AnimWeaponSpearHitSwordMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.AnimWeaponSpearHitSwordMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.AnimWeaponSpearHitSwordUnityPriority;
                minPitch = this.m_soundTuningValues3D.AnimWeaponSpearHitSwordMinPitch;
                maxPitch = this.m_soundTuningValues3D.AnimWeaponSpearHitSwordMaxPitch;
                break;

            case AnimationEventType.Bodyfall:
                volume = this.m_soundTuningValues3D.BodyfallEarthVolume;
                source.minDistance = this.m_soundTuningValues3D.BodyfallEarthMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.BodyfallEarthMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.BodyfallEarthUnityPriority;
                minPitch = this.m_soundTuningValues3D.BodyfallEarthMinPitch;
                maxPitch = this.m_soundTuningValues3D.BodyfallEarthMaxPitch;
                break;

            // Launch tuning follows the same branching as GetAnimationEventSoundVariation: first
            // by projectile type, then by range for bullets and cannonballs. A bullet or
            // cannonball with range None, or any other value, matches no case and keeps the
            // defaults.
            case AnimationEventType.FireProjectile:
                switch (projectileType)
                {
                    case ProjectileType.Arrow:
                        volume = this.m_soundTuningValues3D.FireProjectileArrowVolume;
                        source.minDistance = this.m_soundTuningValues3D.FireProjectileArrowMinDistance;
                        source.maxDistance = this.m_soundTuningValues3D.FireProjectileArrowMaxDistance;
                        source.priority = 255 - this.m_soundTuningValues3D.FireProjectileArrowUnityPriority;
                        minPitch = this.m_soundTuningValues3D.FireProjectileArrowMinPitch;
                        maxPitch = this.m_soundTuningValues3D.FireProjectileArrowMaxPitch;
                        break;

                    case ProjectileType.Bullet:
                        switch (projectileRange)
                        {
                            case ProjectileRange.Near:
                                volume = this.m_soundTuningValues3D.FireProjectileNearBulletVolume;
                                source.minDistance = this.m_soundTuningValues3D.FireProjectileNearBulletMinDistance;
                                source.maxDistance = this.m_soundTuningValues3D.FireProjectileNearBulletMaxDistance;
                                source.priority = 255 - this.m_soundTuningValues3D.FireProjectileNearBulletUnityPriority;
                                minPitch = this.m_soundTuningValues3D.FireProjectileNearBulletMinPitch;
                                maxPitch = this.m_soundTuningValues3D.FireProjectileNearBulletMaxPitch;
                                break;

                            case ProjectileRange.Medium:
                                volume = this.m_soundTuningValues3D.FireProjectileMediumBulletVolume;
                                source.minDistance = this.m_soundTuningValues3D.FireProjectileMediumBulletMinDistance;
                                source.maxDistance = this.m_soundTuningValues3D.FireProjectileMediumBulletMaxDistance;
                                source.priority = 255 - this.m_soundTuningValues3D.FireProjectileMediumBulletUnityPriority;
                                minPitch = this.m_soundTuningValues3D.FireProjectileMediumBulletMinPitch;
                                maxPitch = this.m_soundTuningValues3D.FireProjectileMediumBulletMaxPitch;
                                break;

                            case ProjectileRange.Far:
                                volume = this.m_soundTuningValues3D.FireProjectileFarBulletVolume;
                                source.minDistance = this.m_soundTuningValues3D.FireProjectileFarBulletMinDistance;
                                source.maxDistance = this.m_soundTuningValues3D.FireProjectileFarBulletMaxDistance;
                                source.priority = 255 - this.m_soundTuningValues3D.FireProjectileFarBulletUnityPriority;
                                minPitch = this.m_soundTuningValues3D.FireProjectileFarBulletMinPitch;
                                maxPitch = this.m_soundTuningValues3D.FireProjectileFarBulletMaxPitch;
                                break;
                        }
                        break;

                    case ProjectileType.Cannonball:
                        switch (projectileRange)
                        {
                            case ProjectileRange.Near:
                                volume = this.m_soundTuningValues3D.FireProjectileNearCannonballVolume;
                                source.minDistance = this.m_soundTuningValues3D.FireProjectileNearCannonballMinDistance;
                                source.maxDistance = this.m_soundTuningValues3D.FireProjectileNearCannonballMaxDistance;
                                source.priority = 255 - this.m_soundTuningValues3D.FireProjectileNearCannonballUnityPriority;
                                minPitch = this.m_soundTuningValues3D.FireProjectileNearCannonballMinPitch;
                                maxPitch = this.m_soundTuningValues3D.FireProjectileNearCannonballMaxPitch;
                                break;

                            case ProjectileRange.Medium:
                                volume = this.m_soundTuningValues3D.FireProjectileMediumCannonballVolume;
                                source.minDistance = this.m_soundTuningValues3D.FireProjectileMediumCannonballMinDistance;
                                source.maxDistance = this.m_soundTuningValues3D.FireProjectileMediumCannonballMaxDistance;
                                source.priority = 255 - this.m_soundTuningValues3D.FireProjectileMediumCannonballUnityPriority;
                                minPitch = this.m_soundTuningValues3D.FireProjectileMediumCannonballMinPitch;
                                maxPitch = this.m_soundTuningValues3D.FireProjectileMediumCannonballMaxPitch;
                                break;

                            case ProjectileRange.Far:
                                volume = this.m_soundTuningValues3D.FireProjectileFarCannonballVolume;
                                source.minDistance = this.m_soundTuningValues3D.FireProjectileFarCannonballMinDistance;
                                source.maxDistance = this.m_soundTuningValues3D.FireProjectileFarCannonballMaxDistance;
                                source.priority = 255 - this.m_soundTuningValues3D.FireProjectileFarCannonballUnityPriority;
                                minPitch = this.m_soundTuningValues3D.FireProjectileFarCannonballMinPitch;
                                maxPitch = this.m_soundTuningValues3D.FireProjectileFarCannonballMaxPitch;
                                break;
                        }
                        break;

                    // CrimsonFeathersArrow launches use the fire-arrow launch tuning, consistent
                    // with the shared launch clip list.
                    case ProjectileType.FireArrow:
                    case ProjectileType.CrimsonFeathersArrow:
                        volume = this.m_soundTuningValues3D.FireProjectileFireArrowVolume;
                        source.minDistance = this.m_soundTuningValues3D.FireProjectileFireArrowMinDistance;
                        source.maxDistance = this.m_soundTuningValues3D.FireProjectileFireArrowMaxDistance;
                        source.priority = 255 - this.m_soundTuningValues3D.FireProjectileFireArrowUnityPriority;
                        minPitch = this.m_soundTuningValues3D.FireProjectileFireArrowMinPitch;
                        maxPitch = this.m_soundTuningValues3D.FireProjectileFireArrowMaxPitch;
                        break;

                    case ProjectileType.Torch:
                        volume = this.m_soundTuningValues3D.FireProjectileTorchVolume;
                        source.minDistance = this.m_soundTuningValues3D.FireProjectileTorchMinDistance;
                        source.maxDistance = this.m_soundTuningValues3D.FireProjectileTorchMaxDistance;
                        source.priority = 255 - this.m_soundTuningValues3D.FireProjectileTorchUnityPriority;
                        minPitch = this.m_soundTuningValues3D.FireProjectileTorchMinPitch;
                        maxPitch = this.m_soundTuningValues3D.FireProjectileTorchMaxPitch;
                        break;

                    // Shuriken launches have tuning here even though
                    // GetAnimationEventSoundVariation returns null for them. The source is
                    // configured whatever clip the caller assigns.
                    case ProjectileType.Shuriken:
                        volume = this.m_soundTuningValues3D.FireProjectileShurikenVolume;
                        source.minDistance = this.m_soundTuningValues3D.FireProjectileShurikenMinDistance;
                        source.maxDistance = this.m_soundTuningValues3D.FireProjectileShurikenMaxDistance;
                        source.priority = 255 - this.m_soundTuningValues3D.FireProjectileShurikenUnityPriority;
                        minPitch = this.m_soundTuningValues3D.FireProjectileShurikenMinPitch;
                        maxPitch = this.m_soundTuningValues3D.FireProjectileShurikenMaxPitch;
                        break;
                }

                break;

            case AnimationEventType.Footstep:
                volume = this.m_soundTuningValues3D.FootstepEarthVolume;
                source.minDistance = this.m_soundTuningValues3D.FootstepEarthMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.FootstepEarthMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.FootstepEarthUnityPriority;
                minPitch = this.m_soundTuningValues3D.FootstepEarthMinPitch;
                maxPitch = this.m_soundTuningValues3D.FootstepEarthMaxPitch;
                break;

            case AnimationEventType.HorseBodyFall:
                volume = this.m_soundTuningValues3D.HorseBodyFallEarthVolume;
                source.minDistance = this.m_soundTuningValues3D.HorseBodyFallEarthMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.HorseBodyFallEarthMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.HorseBodyFallEarthUnityPriority;
                minPitch = this.m_soundTuningValues3D.HorseBodyFallEarthMinPitch;
                maxPitch = this.m_soundTuningValues3D.HorseBodyFallEarthMaxPitch;
                break;

            case AnimationEventType.HorseFootstep:
                volume = this.m_soundTuningValues3D.HorseFootstepEarthVolume;
                source.minDistance = this.m_soundTuningValues3D.HorseFootstepEarthMinDistance;
                source.maxDistance = this.m_soundTuningValues3D.HorseFootstepEarthMaxDistance;
                source.priority = 255 - this.m_soundTuningValues3D.HorseFootstepEarthUnityPriority;
                minPitch = this.m_soundTuningValues3D.HorseFootstepEarthMinPitch;
                maxPitch = this.m_soundTuningValues3D.HorseFootstepEarthMaxPitch;
                break;
        }

        // Animation events are scaled by the level's battle-unit volume. Example: a tuning volume
        // of 0.6 with a level scale of 0.5 gives 0.3.
        source.volume = volume * Level.TheLevel.BattleUnitVolume;
        // The pitch is randomised per call between the event's tuned bounds. With the defaults, an
        // unmatched event gets bounds of 1 and 1.
        source.pitch = LevelBase.VisualRandom(minPitch, maxPitch);
    }
}
