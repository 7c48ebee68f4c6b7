using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Sound, music and the living scenery of a battle scene as the player builds it: no sound is heard, the sources'
// state is what runs.
[Collection("Engine")]
public class SoundTests
{
    // The options' volumes (kept in the profile) set the music and the units' sounds; a unit whose sources are all
    // playing gives one of its lowest priority to a new sound of at least that priority, and drops any other.
    [Fact]
    public void TheOptionsVolumesApplyAndABusyUnitKeepsItsSourcesForItsMostImportantSounds()
    {
        Play.NewPlayer("Hanzo");
        ProfileManager.ActivePlayerProfile.NonEffectsVolume = 0.2f;
        ProfileManager.ActivePlayerProfile.EffectsVolume = 0.1f;
        Host.LoadScene("Chap1_40_GP");
        Host.RunFrame();
        Level level = Level.TheLevel;
        Host.RunFrames(10);
        // The profile's 0.2 non-effects setting gives 0.8 at the music source.
        Assert.Equal(0.8f, GameObject.Find("MusicPlayer").audio.volume, 3);

        // Bodyfall (0) ranks below footsteps (1) and the death vocal (5) above them. With every
        // source busy, the bodyfall is dropped and the vocal takes a source.
        Level.SoundTuningValues3D.FootstepEarthPriority = 1;
        Level.SoundTuningValues3D.BodyfallEarthPriority = 0;
        Level.SoundTuningValues3D.AnimHumanDeathVocalPriority = 5;
        level.CreateInitialBattleUnit(UnitType.Samurai, 6, 2, Side.Left, 1001, true);
        UnitAudioPlayer player = GameObject.Find("Unit audio 1001").GetComponent<UnitAudioPlayer>();
        AudioSource[] sources = player.GetComponents<AudioSource>();
        // All sources are freed so the footsteps below take exactly one each.
        foreach (AudioSource source in sources)
            source.Stop();
        // One footstep per source: afterwards every source is busy at priority 1.
        for (int i = 0; i < sources.Length; ++i)
            player.TryPlayAudio(AnimationEventType.Footstep, SurfaceType.Earth, ProjectileType.None, ProjectileRange.None);
        player.TryPlayAudio(AnimationEventType.Bodyfall, SurfaceType.Earth, ProjectileType.None, ProjectileRange.None);
        player.TryPlayAudio(AnimationEventType.AnimHumanDeathVocal, SurfaceType.None, ProjectileType.None, ProjectileRange.None);
        // An equal priority also takes a footstep's source, so the footstep count does not rise.
        player.TryPlayAudio(AnimationEventType.Footstep, SurfaceType.Earth, ProjectileType.None, ProjectileRange.None);

        int footsteps = 0, deaths = 0;
        foreach (AudioSource source in sources)
        {
            Assert.True(source.isPlaying);
            // The profile's 0.1 effects setting gives 0.4 at each unit source.
            Assert.Equal(0.4f, source.volume, 3);
            footsteps += source.clip.name.StartsWith("FootstepEarth") ? 1 : 0;
            deaths += source.clip.name.StartsWith("AnimHumanDeathVocal") ? 1 : 0;
        }
        Assert.Equal(1, deaths);
        // With 4 sources: 4 footsteps, the bodyfall dropped, and the vocal replacing one footstep.
        // The last footstep replaces another footstep, leaving 3 footsteps and 1 death.
        Assert.Equal(sources.Length - 1, footsteps);
    }

    [Fact]
    public void TheSceneryOfABattleLives()
    {
        Play.Start("Chap1_40_GP");
        Host.RunFrame();
        Transform blades = GameObject.Find("windmill_blades").transform;
        Transform boat = GameObject.Find("boat").transform;
        // Read after the first frame, so the 60 frames below must move both.
        Quaternion bladesAt = blades.localRotation;
        float boatAt = boat.position.y;
        Host.RunFrames(60);
        Assert.NotEqual(bladesAt, blades.localRotation);
        Assert.NotEqual(boatAt, boat.position.y);
        Assert.True(GameObject.Find("butterflies").GetComponent<ParticleEmitter>().emit);
        // 60 × 10 frames span the butterflies' ten seconds.
        Host.RunFrames(60 * 10);

        Assert.False(GameObject.Find("butterflies").GetComponent<ParticleEmitter>().emit);   // they come out for ten seconds
        Assert.NotNull(GameObject.Find("Flock"));
        Assert.True(GameObject.Find("SpotSource").audio.isPlaying);
        Assert.True(GameObject.Find("tree").renderer.materials[0].GetFloat("_WindEdgeFlutterFreqScale") > 0f);
        Play.AssertNoException();
    }
}
