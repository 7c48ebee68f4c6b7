/*
 * Carries only inspector data: an audio clip name and a minimum QualityLevel.
 */
using UnityEngine;

public class SpotSource : MonoBehaviour
{
    public string AudioClipName;
    public QualityLevel MinimumQuality = QualityLevel.Iphone4S;
}
