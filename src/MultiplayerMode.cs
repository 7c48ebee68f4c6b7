/// <summary>
/// Three modes valued 0 to 2, each with a descriptive alias sharing that value.
/// </summary>
public enum MultiplayerMode
{
	Mode1,
	Mode2,
	Mode3,
	SpawnFeaturingGeneralSustain = Mode1,
	AdvancedDomination = Mode2,
	PowerfulStart = Mode3
}
