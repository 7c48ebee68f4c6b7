using UnityEngine;

/// <summary>
/// Marks a building placed in the battle scene, on an object tagged with the building's name ("Tent", "Market",
/// "Blacksmith", "Lumberyard", "Shrine", "Dojo", "Monastery", "Barracks", "Watchtower", "GeneralBuilding").
/// The object's position and Y rotation give the building's cell and turn.
/// </summary>
public class BuildingTemplate : MonoBehaviour
{
	public int ID = -1;
	public bool IsInitiallyDeployed = true;
	public float InitialHealthPercent = 100f;
	public bool Invulnerable;
	public bool CanBePackedUp = true;
	// The AI rebuilds its lost buildings in this order, and defends the ones that ask for it
	public int RebuildOrder;
	public bool DefendedByAI = true;
}
