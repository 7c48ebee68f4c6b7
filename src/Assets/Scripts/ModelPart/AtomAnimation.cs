/*
 * Holds the settings for one animation clip: clip, layer, events, variations, crossfade,
 * translation and speed tweaks. The clip itself can be loaded later by the player from
 * ClipFileName.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtomAnimation {
    public AnimationClip Clip;
    public string ClipFileName;
    public AnimationLayer Layer;
    public AnimationEvent[] Events;
    public AnimationEvent[] SoundEvents;
    public List<int> Variations;
    public float CrossfadeTime;
    public Vector3? Translation;
    public float RandomSpeedVariation;
    public float RotationSpeed;
    public float TimeScale;
    public bool Looping;

    public string ClipName { get { return Clip.name; } }
    public float Length { get { return Clip.length; } }
}
