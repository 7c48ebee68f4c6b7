/*
 * Holds inspector-set audio clips and volumes, each volume defaulting to 1.0, for Accept, Cancel,
 * Normal, Hard and Shogun buttons.
 */
using UnityEngine;

public class LevelPresentationTuningValues : MonoBehaviour
{
    public AudioClip AcceptButtonSound;
    public AudioClip CancelButtonSound;
    public AudioClip NormalButtonSound;
    public AudioClip HardButtonSound;
    public AudioClip ShogunButtonSound;

    public float AcceptButtonSoundVolume = 1.0f;
    public float CancelButtonSoundVolume = 1.0f;
    public float NormalButtonSoundVolume = 1.0f;
    public float HardButtonSoundVolume = 1.0f;
    public float ShogunButtonSoundVolume = 1.0f;
}
