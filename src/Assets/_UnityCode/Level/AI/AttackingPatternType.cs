/// <summary>
/// The attacking patterns the AI can put on its bar and send forward. The names are the ones the unit tuning
/// parameters list in the attacking patterns section (spaces removed) and the ones levels name in AIDirector;
/// every value but None has a line there (the AI duel level uses them all). The troops are the tuning's.
/// </summary>
public enum AttackingPatternType
{
	None,
	SamuraiCharge,  // samurai
	SpearAdvance,  // yari
	SwordAndBow,  // samurai with archers behind
	CavalryRaid,  // cavalry
	MixedLine,  // yari, samurai and archers
	GunLine,  // matchlocks
	SiegeAssault,  // cannon with samurai
	NinjaRaid,  // ninja
	MonkWarband,  // naginata and archer monks
	MonkCavalry,  // naginata cavalry
	PeasantHorde,  // heimin
	RoninBand  // ronin
}
