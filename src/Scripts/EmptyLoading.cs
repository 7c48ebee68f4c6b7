using UnityEngine;

/// <summary>
/// The script of the empty scene loaded between two levels, so the memory of the level left is freed before the
/// next one is loaded.
/// </summary>
public class EmptyLoading : MonoBehaviour
{
    /// <summary>
    /// The scene to load next (set by LevelBase.LoadLevel).
    /// </summary>
    public static string LevelNameToLoad;

    private void Start()
    {
        Application.LoadLevel(LevelNameToLoad);
    }
}
