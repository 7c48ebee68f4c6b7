/// <summary>
/// Int-backed, with None as 0 and nine powers numbered 1 to 9.
/// </summary>
public enum PowerType : int
{
	None,
	Reinforce,
	SlayThemAll,
	Sustain,
	RainOfSteel,
	Veterans,
	GeneralSustain,
	RainOfFire,
	LegendarySustain,
	ButcherThemAll
}
