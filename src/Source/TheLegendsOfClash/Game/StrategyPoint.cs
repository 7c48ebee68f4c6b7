using UnityEngine;

public class StrategyPoint : MonoBehaviour
{
	/// <summary>
	/// The only data on this marker component, set per instance.
	/// </summary>
	public int Weight;
}
