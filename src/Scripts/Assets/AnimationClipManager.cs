using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds the animation clips of every atom type in one list.
///
/// The atom types register their clips through CollectAnimations and keep the returned indices; the
/// clip list of a unit type (GetAddedClipListCopy) is what its prefabs play. A clip is loaded the first
/// time an atom plays it (AtomAnimationPlayer.EnsureClipIsLoaded).
///
/// The events of a clip follow from its name, which tells the unit (KAT_, YAR_, GUN_...) and the move
/// (fire, throw_torch, atk_kill, def_parry...): a gun fires in GUN_fire, a fight's blow lands in the
/// attacker's atk_* clip, and so on.
/// </summary>
public class AnimationClipManager
{
    private class ClipEvent
    {
        public string NamePart;
        public AnimationEventType Type;
        public float NormalizedTime;
        public Vector3 Position;
        public bool Sound;

        public ClipEvent(string namePart, AnimationEventType type, float normalizedTime, Vector3 position, bool sound)
        {
            NamePart = namePart;
            Type = type;
            NormalizedTime = normalizedTime;
            Position = position;
            Sound = sound;
        }
    }

    // Positions are in the atom's frame: x forward, y up.
    private static readonly ClipEvent[] ms_clipEvents = new ClipEvent[]
    {
        new ClipEvent("BOW_fire", AnimationEventType.FireArrow, 0.15f, new Vector3(0.4f, 1.4f, 0), false),
        new ClipEvent("GUN_fire", AnimationEventType.FireGun, 0.1f, new Vector3(0.7f, 1.3f, 0), false),
        new ClipEvent("GUN_crouch_fire", AnimationEventType.FireGun, 0.1f, new Vector3(0.7f, 0.9f, 0), false),
        new ClipEvent("misfire", AnimationEventType.GunMisfire, 0.2f, new Vector3(0.6f, 1.2f, 0), false),
        new ClipEvent("CAN_fire", AnimationEventType.CannonFire, 0.2f, new Vector3(1.2f, 0.6f, 0), false),
        new ClipEvent("shuriken", AnimationEventType.ThrowShuriken, 0.4f, new Vector3(0.4f, 1.3f, 0), false),
        new ClipEvent("throw_torch", AnimationEventType.ThrowTorch, 0.5f, new Vector3(0.3f, 1.7f, 0), false),
        new ClipEvent("_atk_parry_", AnimationEventType.Clash, 0.5f, new Vector3(0.5f, 1.2f, 0), false),
        new ClipEvent("_atk_armorhit_", AnimationEventType.ArmorHit, 0.5f, new Vector3(0.6f, 1.1f, 0), false),
        new ClipEvent("_atk_kill_", AnimationEventType.KillHit, 0.5f, new Vector3(0.6f, 1.1f, 0), false),

        new ClipEvent("_fire_", AnimationEventType.FireProjectile, 0.1f, Vector3.zero, true),
        new ClipEvent("shuriken", AnimationEventType.FireProjectile, 0.4f, Vector3.zero, true),
        new ClipEvent("throw_torch", AnimationEventType.FireProjectile, 0.5f, Vector3.zero, true),
        new ClipEvent("misfire", AnimationEventType.AnimWeaponGunMisfire, 0.2f, Vector3.zero, true),
        new ClipEvent("preaim", AnimationEventType.AnimWeaponArrowBowPullBack, 0.3f, Vector3.zero, true),
        new ClipEvent("_walk_", AnimationEventType.Footstep, 0.25f, Vector3.zero, true),
        new ClipEvent("_walk_", AnimationEventType.Footstep, 0.75f, Vector3.zero, true),
        new ClipEvent("_trot_", AnimationEventType.HorseFootstep, 0.25f, Vector3.zero, true),
        new ClipEvent("_trot_", AnimationEventType.HorseFootstep, 0.75f, Vector3.zero, true),
        new ClipEvent("_gallop_", AnimationEventType.HorseFootstep, 0.5f, Vector3.zero, true),
        new ClipEvent("_cheer_", AnimationEventType.AnimHumanCheerVocal, 0.2f, Vector3.zero, true),
        new ClipEvent("_atk_", AnimationEventType.AnimWeaponKatanaSwoosh, 0.35f, Vector3.zero, true),
        new ClipEvent("_def_parry_", AnimationEventType.AnimWeaponKatanaImpactSword, 0.5f, Vector3.zero, true),
        new ClipEvent("_def_armorhit_", AnimationEventType.AnimWeaponKatanaImpactArmor, 0.5f, Vector3.zero, true),
        new ClipEvent("_def_kill", AnimationEventType.AnimHumanDeathVocal, 0.4f, Vector3.zero, true),
        new ClipEvent("_def_kill", AnimationEventType.Bodyfall, 0.8f, Vector3.zero, true),
        new ClipEvent("death", AnimationEventType.AnimHumanDeathVocal, 0.4f, Vector3.zero, true),
        new ClipEvent("death", AnimationEventType.Bodyfall, 0.8f, Vector3.zero, true),
        new ClipEvent("smokebomb", AnimationEventType.AnimSmokeBomb, 0.3f, Vector3.zero, true),
        new ClipEvent("drum_idle", AnimationEventType.AnimTaikoDrumOne, 0.25f, Vector3.zero, true),
        new ClipEvent("drum_idle", AnimationEventType.AnimTaikoDrumTwo, 0.75f, Vector3.zero, true),
    };

    private readonly List<AtomAnimation> m_animationClipInfos = new List<AtomAnimation>();
    private readonly List<int> m_addedClipList = new List<int>();

    public List<AtomAnimation> AnimationClipInfos { get { return m_animationClipInfos; } }

    /// Starts the clip list of a unit type.
    public void ResetAddedClipList()
    {
        m_addedClipList.Clear();
    }

    /// The clips added since ResetAddedClipList.
    public int[] GetAddedClipListCopy()
    {
        return m_addedClipList.ToArray();
    }

    /// A looping body animation (idle, walk, aim loop).
    public int AddLayer0Animation(string clipName)
    {
        return AddAnimation(clipName, AnimationLayer.Body, true, Atom.DefaultLayer0RotationSpeed, 0, 0);
    }

    /// A one-shot animation that plays now and then instead of the body animation at layer0AnimationIndex.
    public void AddLayer0VarietyAnimation(string clipName, int layer0AnimationIndex)
    {
        int index = AddAnimation(clipName, AnimationLayer.Action, false, Atom.DefaultLayer0RotationSpeed, 0, 0);
        AtomAnimation layer0Animation = m_animationClipInfos[layer0AnimationIndex];
        if (layer0Animation.Variations == null)
        {
            layer0Animation.Variations = new List<int>();
        }
        layer0Animation.Variations.Add(index);
    }

    /// A one-shot action animation.
    public int AddLayer1Animation(string clipName)
    {
        return AddLayer1Animation(clipName, Atom.DefaultLayer1RotationSpeed);
    }

    /// A one-shot action animation during which the atom turns at rotationSpeed degrees a second.
    public int AddLayer1Animation(string clipName, float rotationSpeed)
    {
        return AddAnimation(clipName, AnimationLayer.Action, false, rotationSpeed, 0, 0);
    }

    /// A one-shot action animation that cross fades from the previous one (a fight's blows).
    public int AddLayer1Animation(string clipName, float crossfadeTime, float randomSpeedVariation)
    {
        return AddAnimation(clipName, AnimationLayer.Action, false, Atom.DefaultLayer1RotationSpeed, crossfadeTime, randomSpeedVariation);
    }

    public void SetTimeScale(int animationIndex, float timeScale)
    {
        m_animationClipInfos[animationIndex].TimeScale = timeScale;
    }

    private int AddAnimation(string clipName, AnimationLayer layer, bool looping, float rotationSpeed, float crossfadeTime, float randomSpeedVariation)
    {
        List<AnimationEvent> events = new List<AnimationEvent>();
        List<AnimationEvent> soundEvents = new List<AnimationEvent>();
        foreach (ClipEvent clipEvent in ms_clipEvents)
        {
            if (clipName.IndexOf(clipEvent.NamePart, System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                AnimationEvent animationEvent = new AnimationEvent(clipEvent.Type, clipEvent.NormalizedTime, clipEvent.Position);
                (clipEvent.Sound ? soundEvents : events).Add(animationEvent);
            }
        }

        AtomAnimation animation = new AtomAnimation
        {
            ClipFileName = clipName,
            Layer = layer,
            Looping = looping,
            RotationSpeed = rotationSpeed,
            CrossfadeTime = crossfadeTime,
            RandomSpeedVariation = randomSpeedVariation,
            TimeScale = 1,
            Events = events.Count > 0 ? events.ToArray() : null,
            SoundEvents = soundEvents.Count > 0 ? soundEvents.ToArray() : null
        };

        int index = m_animationClipInfos.Count;
        m_animationClipInfos.Add(animation);
        m_addedClipList.Add(index);
        return index;
    }
}
