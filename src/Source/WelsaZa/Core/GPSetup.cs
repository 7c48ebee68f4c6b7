/*
 * Stores per-level settings set in the inspector: completion bonus limits and star thresholds,
 * penalties for dead units and elapsed seconds, the player's starting resources, the buildings,
 * units and powers offered to the player, and editor flags. It has no methods, and only the field
 * defaults here are set in code.
 */
using UnityEngine;

public class GPSetup : MonoBehaviour
{
    // Completion bonus.
    public int CompletionBonus;
    public int MaxCompletionSeconds;
    public int MaxCompletionDeaths;
    public int TwoStarThreshold;
    public int ThreeStarThreshold;

    /// <summary>
    /// These defaults apply unless the inspector sets other values.
    /// </summary>
    public int DeadUnitPenalty = 50;
    public int PerSecondPenalty = 1;

    // Initial player resource amounts.
    public int PlayerInitialGold = 100;
    public int PlayerInitialWood = 100;
    public int PlayerInitialIron = 100;
    public int PlayerInitialHonour = 100;
    public int PlayerInitialCommandPower = 3;

    // Available units and powers for the player.
    public UnitType[] BuildingsAvailableToPlayer;
    public UnitType[] UnitsAvailableToPlayer;
    public PowerType[] PowersAvailableToPlayer;

    public bool EditorCompletionValuesEnabled = true;
    public bool EditorInitialResourcesEnabled = true;
    public bool EditorAvailableUnitsEnabled = true;
    public bool EditorAvailablePowersEnabled = true;
    public bool EditorAvailableBuildingsEnabled = true;
}
