/// <summary>
/// The defensive patterns the AI can put on its bar and hold its defence points with. The names are the ones the
/// unit tuning parameters list in the defensive patterns section (spaces removed) and the ones levels name in
/// AIDirector; every value but None has a line there (the AI duel level uses them all). The troops are the tuning's.
/// </summary>
public enum DefensivePatternType
{
	None,
	SpearWall,  // yari
	ArcherLine,  // archers
	GunLine,  // matchlocks
	SamuraiGuard,  // samurai
	CannonBattery,  // cannon
	SpearAndBow,  // yari with archers behind
	MonkGuard  // naginata and matchlock monks
}
