/// <summary>
/// Classes run 0 to 8 with None 8, NumberWeaponClasses 9; Lance equals Cavalry.
/// </summary>
public enum WeaponClass
{
	Katana,
	DualKatana,
	Yari,
	Cavalry,
	Bow,
	Gun,
	Cannon,
	Shuriken,
	None,
	NumberWeaponClasses,
	Lance = Cavalry
}
