using UnityEngine;

/// <summary>
/// Represents an (AI's) slot for (AI) deployment on a particular location on a hex.
/// </summary>
public class AIBuildingSlot
{
    public readonly UnitType UnitType;
    public readonly int XPos;
    public readonly int YPos;
    public readonly int HexRotation;
    public readonly float InitialHealthAmount;
    public readonly bool Defend;
    public readonly int ID;
    
    public bool Occupied;
    
    public AIBuildingSlot(UnitType unitType, bool defend, int initialHealthPercent, int id, int xPos, int yPos, int hexRotation)
    {
        UnitType = unitType;
        XPos = xPos;
        YPos = yPos;
        HexRotation = hexRotation;
        Occupied = false;
        // Stores the percent as a fraction floored at zero, with no upper clamp: 75 gives 0.75,
        // -10 gives 0, 150 gives 1.5.
        InitialHealthAmount = Mathf.Max(initialHealthPercent / 100f, 0f);
        Defend = defend;
        ID = id;
    }
}
