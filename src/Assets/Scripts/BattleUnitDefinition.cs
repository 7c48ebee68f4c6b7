/*
 * Builds the fixed battle description of one troop type. One switch on the unit type picks up to
 * two prefab instances (left- and right-facing), a shadow prefab, the level's state list, weapon
 * classes and capability flags; whatever a case does not set keeps its field-initializer default.
 * After the switch, each created prefab is parented under the given node, shaded, optionally given
 * audio, deactivated, and given fixed animation and skinned-mesh bounds. The attack flags
 * CanContactAttack and CanRangeAttack are read from the separately supplied TuningParameters,
 * which Copy can duplicate. Level.TroopTuningValues and Level.TheLevel must be ready before a
 * definition is constructed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleUnitDefinition
{
	/// <summary>
	/// Per-type numeric tuning held in plain public fields, plus one skill flag per SkillType; a
	/// definition keeps a reference to one of these rather than its own copy.
	/// </summary>
	public class TuningParameters
	{
		public int AtomCount;
		public int AtomHitPointCount;
		/// <summary>
		/// CanContactAttack reads this value: any value above zero enables contact attacks, and
		/// zero or below disables them.
		/// </summary>
		public float ContactAttackHitChance;
		public float ContactDefendParryChance;
		/// <summary>
		/// CanRangeAttack reads this value in the same way: it must be strictly above zero to
		/// enable ranged attacks.
		/// </summary>
		public float RangeAttackHitChance;
		public float RangeDefendDeflectChance;
		public float BuildingDamagePerHit;
		public float DefendArmourHitChance;
		public UnitCost BuildCost;
		public int AttritionStepCount;
		public bool IsUniqueUnit;
		/// <summary>
		/// Readonly fixes only the array reference; the flags themselves can still be written,
		/// which is how Copy fills the new instance.
		/// </summary>
		public readonly bool[] Skills;

		public TuningParameters()
		{
			// The array gets one slot per named constant of SkillType, and every slot starts
			// false; each instance therefore owns its own array of that length.
			Skills = new bool[System.Enum.GetValues(typeof(SkillType)).Length];
		}

		/// <summary>
		/// Returns a new instance with the same scalar values and a separate Skills array, so
		/// changing the copy's skills leaves this instance unchanged. BuildCost is assigned as it
		/// stands.
		/// </summary>
		public TuningParameters Copy()
		{
			var p = new TuningParameters
			{
				AtomCount = AtomCount,
				AtomHitPointCount = AtomHitPointCount,
				ContactAttackHitChance = ContactAttackHitChance,
				ContactDefendParryChance = ContactDefendParryChance,
				RangeAttackHitChance = RangeAttackHitChance,
				RangeDefendDeflectChance = RangeDefendDeflectChance,
				BuildingDamagePerHit = BuildingDamagePerHit,
				DefendArmourHitChance = DefendArmourHitChance,
				BuildCost = BuildCost,
				AttritionStepCount = AttritionStepCount,
				IsUniqueUnit = IsUniqueUnit
			};

			// Skills is readonly and created in the constructor, so it cannot be set in the
			// initializer above and is copied element by element instead. Both arrays come from
			// the same constructor, so their lengths match.
			for (int Index = 0; Index < Skills.Length; ++Index) 
				p.Skills[Index] = Skills[Index];
			return p;
		}
	}

	public readonly UnitType Type;
	/// <summary>
	/// Comes from Level.GetStates, often borrowed from another type: Ronin, EliteSamurai and
	/// Musashi take Samurai's states, and SamuraiBodyguard and BlackDevils take Matchlock's. It
	/// stays null for a type the switch does not list.
	/// </summary>
	public readonly AtomStateMachine.State[] States;

	/// <summary>
	/// Set true only for Warbanner, Wardrum and Watchtower.
	/// </summary>
	public readonly bool KeepPrefabRotation;

	/// <summary>
	/// Defaults to None. Gun, Bow, Cannon and Shuriken cases override it, so a check against None
	/// tells whether the type has a ranged weapon class.
	/// </summary>
	public readonly WeaponClass RangeWeaponClass = WeaponClass.None;
	/// <summary>
	/// Has no initializer, so it holds the enum's zero value unless a yari-style, cavalry or ninja
	/// case sets it.
	/// </summary>
	public readonly WeaponClass ContactWeaponClass;
	public readonly bool ExecutesSpecialOrders;

	/// <summary>
	/// Clones made with Object.Instantiate and then deactivated below. Both stay null for
	/// Watchtower and for any type the switch does not list.
	/// </summary>
	public readonly Transform PrefabLeft;
	public readonly Transform PrefabRight;
	/// <summary>
	/// A shared prefab referenced from the troop tuning, not instantiated. Cannon and cavalry types
	/// use the cavalry shadow, Warbanner and Watchtower get none, and the other listed types use
	/// the character shadow.
	/// </summary>
	public readonly Transform ShadowPrefab;
	/// <summary>
	/// True only for Warbanner, Wardrum and Watchtower, the same three cases that also clear
	/// CanMove and CanBeBuffed or CanBeUncloaked.
	/// </summary>
	public readonly bool Static;
	public readonly bool CanMoveSlow;
	public readonly bool CanRangeAttackBuildings;
	public readonly bool CanMisfire;
	public readonly bool CanOnlyLOSRangeAttack;
	public readonly bool CanOnlyRangeAttackContactUnits;
	public readonly bool CanBoostViewRange;
	/// <summary>
	/// Default 2; EliteCannon, Ninja, EliteNinja and Watchtower lower it to 1.
	/// </summary>
	public readonly int MinimumRangeAttackDistance = 2;

	/// <summary>
	/// Stores the reference passed in, so later edits to that TuningParameters object show through
	/// CanContactAttack and CanRangeAttack.
	/// </summary>
	public readonly TuningParameters TuningValues;

	/// <summary>
	/// The flags from here down default to true, and each is cleared only by the cases that name
	/// it; for example, only General sets CanSelect false.
	/// </summary>
	public readonly bool CanSelect = true;
	/// <summary>
	/// Cleared for SamuraiBodyguard, General, Cannon, Warbanner, Wardrum and Watchtower.
	/// EliteCannon sets it true explicitly but clears CanMoveUpDown instead.
	/// </summary>
	public readonly bool CanMove = true;
	public readonly bool CanMoveUpDown = true;
	public readonly bool CanBeBuffed = true;
	/// <summary>
	/// Cleared for SamuraiBodyguard, General, the three yari types Heimin, Yari and EliteYari, the
	/// four matchlock types, and both ninjas. BlackDevils keeps the default.
	/// </summary>
	public readonly bool MovesAfterDeploy = true;
	public readonly bool CanBeUncloaked = true;
	public readonly bool CanBeContactAttackMissed = true;
	public readonly bool CanContactAttackBuildings = true;
	/// <summary>
	/// Cleared for Cannon, EliteCannon, Warbanner, Wardrum and Watchtower.
	/// </summary>
	public readonly bool CanBePlacedBehindGeneral = true;
	
	/// <summary>
	/// Readonly fields can be assigned only here or in their initializers, which is why every
	/// per-type difference lives in this one switch. prefabParent must be non-null whenever the
	/// chosen case loads a prefab.
	/// </summary>
	public BattleUnitDefinition(UnitType unitType, TuningParameters tuningParameters, Transform prefabParent)
	{
		// Short local aliases for the level's troop tuning and the level itself, used by every
		// case.
		var tvs = Level.TroopTuningValues;
		var l = Level.TheLevel;
		TuningValues = tuningParameters;
		this.Type = unitType;

		// Clip-index lists from the level. The first is filled by every listed case except
		// Warbanner and Watchtower; the second only where a type also draws on a second clip set,
		// such as Matchlock's or Archer's. Both stay null otherwise.
		int[] samuraiIndices = null;
		int[] retainerIndices = null;
		// There is no default branch: an unlisted type leaves both prefabs, ShadowPrefab and
		// States null, and every flag at its initializer value.
		switch (unitType)
		{
			// Loads the retainer model but takes the Samurai clip indices and states.
			case UnitType.Ronin:
				// Resources.Load returns null when nothing exists at the path. The cast then
				// yields null and reading .transform throws, so each path here must name an
				// existing GameObject asset.
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_retainer", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_retainer_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				States = l.GetStates(UnitType.Samurai);
				break;
			case UnitType.Samurai:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				States = l.GetStates(UnitType.Samurai);
				break;
			case UnitType.EliteSamurai:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				States = l.GetStates(UnitType.Samurai);
				break;
			// Samurai clips plus the Matchlock clip set and Matchlock states; it cannot move and
			// fires a gun only with line of sight.
			case UnitType.SamuraiBodyguard:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/body_guard/body_guard", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/body_guard/body_guard_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Matchlock);
				States = l.GetStates(UnitType.Matchlock);
				MovesAfterDeploy = false;
				CanMove = false;
				CanOnlyLOSRangeAttack = true;
				RangeWeaponClass = WeaponClass.Gun;
				break;
			// Loads the same models and states as SamuraiBodyguard but keeps CanMove and
			// MovesAfterDeploy at true.
			case UnitType.BlackDevils:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/body_guard/body_guard", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/body_guard/body_guard_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Matchlock);
				States = l.GetStates(UnitType.Matchlock);
				CanOnlyLOSRangeAttack = true;
				RangeWeaponClass = WeaponClass.Gun;
				break;

			// Loads the same elite samurai models as EliteSamurai, with Samurai clips and states.
			case UnitType.Musashi:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/samurai/samurai_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				States = l.GetStates(UnitType.Samurai);
				break;

			// The only case that clears CanSelect. It also executes special orders and cannot
			// move.
			case UnitType.General:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/general/general_player", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/general/general_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.General);
				States = l.GetStates(UnitType.General);
				ExecutesSpecialOrders = true;
				CanSelect = false;
                MovesAfterDeploy = false;
                CanMove = false;
				break;

			// Archer, CrimsonFeathers, ArcherMonk, EliteArcher and EliteArcherMonk share one setup
			// and differ only in the models loaded.
			case UnitType.Archer:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/archer/Archer", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/archer/Archer_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Archer);
				States = l.GetStates(UnitType.Archer);
				CanRangeAttackBuildings = true;
				CanBoostViewRange = true;
				RangeWeaponClass = WeaponClass.Bow;
				break;
			// Both sides load the same asset path, and each Instantiate call still produces a
			// separate clone.
			case UnitType.CrimsonFeathers:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/archer/Archer_consumable", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/archer/Archer_consumable", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Archer);
				States = l.GetStates(UnitType.Archer);
				CanRangeAttackBuildings = true;
				CanBoostViewRange = true;
				RangeWeaponClass = WeaponClass.Bow;
				break;
			case UnitType.ArcherMonk:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_archer/monk_archer", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_archer/monk_archer_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Archer);
				States = l.GetStates(UnitType.Archer);
				CanRangeAttackBuildings = true;
				CanBoostViewRange = true;
				RangeWeaponClass = WeaponClass.Bow;
				break;
			case UnitType.EliteArcher:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/archer/Archer_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/archer/Archer_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Archer);
				States = l.GetStates(UnitType.Archer);
				CanRangeAttackBuildings = true;
				CanBoostViewRange = true;
				RangeWeaponClass = WeaponClass.Bow;
				break;
			case UnitType.EliteArcherMonk:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_archer/monk_archer_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_archer/monk_archer_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Archer);
				States = l.GetStates(UnitType.Archer);
				CanRangeAttackBuildings = true;
				CanBoostViewRange = true;
				RangeWeaponClass = WeaponClass.Bow;
				break;

			// Uses Yari clips and states. Unlike Yari and EliteYari, Heimin does not execute
			// special orders.
			case UnitType.Heimin:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/yari/Yari_heimin", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/yari/Yari_heimin_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Yari);
				States = l.GetStates(UnitType.Yari);
				MovesAfterDeploy = false;
				ContactWeaponClass = WeaponClass.Yari;
				break;
			case UnitType.Yari:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/yari/Yari", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/yari/Yari_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Yari);
				ExecutesSpecialOrders = true;
				States = l.GetStates(UnitType.Yari);
				MovesAfterDeploy = false;
				ContactWeaponClass = WeaponClass.Yari;
				break;
			case UnitType.EliteYari:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/yari/Yari_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/yari/Yari_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Yari);
				States = l.GetStates(UnitType.Yari);
				ExecutesSpecialOrders = true;
				MovesAfterDeploy = false;
				ContactWeaponClass = WeaponClass.Yari;
				break;
			// Takes Yari clips and states but, unlike the yari types, keeps MovesAfterDeploy true.
			case UnitType.NaginataMonk:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_naginata/monk_naginata", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_naginata/monk_naginata_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Yari);
				States = l.GetStates(UnitType.Yari);
				ContactWeaponClass = WeaponClass.Yari;
				break;
			// Like CrimsonFeathers, this uses one asset path for both facing clones.
			case UnitType.StoneTempleMonks:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_consumable", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_consumable", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Yari);
				States = l.GetStates(UnitType.Yari);
				ContactWeaponClass = WeaponClass.Yari;

				break;
			case UnitType.EliteNaginataMonk:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_naginata/monk_naginata_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_naginata/monk_naginata_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Yari);
				States = l.GetStates(UnitType.Yari);
				ContactWeaponClass = WeaponClass.Yari;

				break;

			// CanMisfire is set only by the four matchlock cases.
			case UnitType.Matchlock:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/matchlock/matchlock", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/matchlock/matchlock_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Matchlock);
				States = l.GetStates(UnitType.Matchlock);
				MovesAfterDeploy = false;
				CanMisfire = true;
                CanOnlyLOSRangeAttack = true;
				RangeWeaponClass = WeaponClass.Gun;
				break;
			case UnitType.EliteMatchlock:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/matchlock/matchlock_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/matchlock/matchlock_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Matchlock);
				States = l.GetStates(UnitType.Matchlock);
                MovesAfterDeploy = false;
				CanMisfire = true;
                CanOnlyLOSRangeAttack = true;
				RangeWeaponClass = WeaponClass.Gun;
				break;
			case UnitType.MatchlockMonk:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_matchlock/monk_matchlock", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_matchlock/monk_matchlock_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Matchlock);
				States = l.GetStates(UnitType.Matchlock);
                MovesAfterDeploy = false;
				CanMisfire = true; 
                CanOnlyLOSRangeAttack = true;
				RangeWeaponClass = WeaponClass.Gun;
                break;
			case UnitType.EliteMatchlockMonk:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_matchlock/monk_matchlock_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/monks/monk_matchlock/monk_matchlock_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Samurai);
				retainerIndices = l.GetAnimationClipIndices(UnitType.Matchlock);
				States = l.GetStates(UnitType.Matchlock);
                MovesAfterDeploy = false;
				CanMisfire = true;
                CanOnlyLOSRangeAttack = true;
				RangeWeaponClass = WeaponClass.Gun;
				break;

			// Uses the cavalry shadow and cannot move. It is the first case here that clears
			// CanContactAttackBuildings while allowing ranged attacks on buildings.
			case UnitType.Cannon:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cannon/cannon and cannoneer", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cannon/cannon and cannoneer_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CavalryShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Cannon);
				States = l.GetStates(UnitType.Cannon);
				CanMove = false;
				CanRangeAttackBuildings = true;
                CanContactAttackBuildings = false;
                CanBePlacedBehindGeneral = false;
				RangeWeaponClass  = WeaponClass.Cannon;
				break;
			// Unlike Cannon, this can move, but it clears CanMoveUpDown and can fire from distance
			// 1.
			case UnitType.EliteCannon:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cannon/cannon and cannoneer_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cannon/cannon and cannoneer_right_elite", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CavalryShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Cannon);
				States = l.GetStates(UnitType.Cannon);
				CanMove = true;
				CanMoveUpDown = false;
				CanRangeAttackBuildings = true;
                CanContactAttackBuildings = false;
                CanBePlacedBehindGeneral = false;
                RangeWeaponClass = WeaponClass.Cannon;
				MinimumRangeAttackDistance = 1;
				break;

			// CanMoveSlow is set only by the four cavalry cases.
			case UnitType.Cavalry:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_samurai", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_samurai_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CavalryShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Cavalry);
				States = l.GetStates(UnitType.Cavalry);
				ContactWeaponClass = WeaponClass.Cavalry;
				CanMoveSlow = true;
				break;
			case UnitType.EliteCavalry:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_samurai_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_samurai_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CavalryShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Cavalry);
				States = l.GetStates(UnitType.Cavalry);
				ContactWeaponClass = WeaponClass.Cavalry;
				CanMoveSlow = true;
				break;
			case UnitType.NaginataCavalry:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_monk", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_monk_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CavalryShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Cavalry);
				States = l.GetStates(UnitType.Cavalry);
				ContactWeaponClass = WeaponClass.Cavalry;
				CanMoveSlow = true;
				break;
			case UnitType.EliteNaginataCavalry:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_monk_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/cavalry/cavalry_monk_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CavalryShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Cavalry);
				States = l.GetStates(UnitType.Cavalry);
				ContactWeaponClass = WeaponClass.Cavalry;
				CanMoveSlow = true;
				break;

			// The only type given both a contact and a ranged weapon class. Its ranged attack
			// needs line of sight, is limited to contact units and works from distance 1.
			case UnitType.Ninja:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/ninja/ninja", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/ninja/ninja_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Ninja);
				States = l.GetStates(UnitType.Ninja);
                CanOnlyLOSRangeAttack = true;
                ContactWeaponClass = WeaponClass.DualKatana;
                RangeWeaponClass = WeaponClass.Shuriken;
				CanOnlyRangeAttackContactUnits = true;
				ExecutesSpecialOrders = true;
				MovesAfterDeploy = false;
				MinimumRangeAttackDistance = 1;
				break;
			case UnitType.EliteNinja:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/ninja/ninja_elite", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/ninja/ninja_elite_right", typeof(GameObject))).transform);
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Ninja);
				States = l.GetStates(UnitType.Ninja);
                CanOnlyLOSRangeAttack = true;
				ContactWeaponClass = WeaponClass.DualKatana;
				RangeWeaponClass = WeaponClass.Shuriken;
				CanOnlyRangeAttackContactUnits = true;
				ExecutesSpecialOrders = true;
				MovesAfterDeploy = false;
				MinimumRangeAttackDistance = 1;
				break;

			// Loads no shadow and no clip lists; the same banner asset is cloned for both sides.
			case UnitType.Warbanner:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/warbanner/warbanner_boost_flag", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/warbanner/warbanner_boost_flag", typeof(GameObject))).transform);
				KeepPrefabRotation = true;
				States = l.GetStates(UnitType.Warbanner);
				CanMove = false;
				Static = true;
				CanBeBuffed = false;
				CanBeContactAttackMissed = false;
                CanContactAttackBuildings = false;
                CanBePlacedBehindGeneral = false;
                break;
			// Unlike Warbanner, this gets a shadow and its own clip indices.
			case UnitType.Wardrum:
				PrefabLeft = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/drum/drum_with_drummer_left", typeof(GameObject))).transform);
				PrefabRight = (Transform)Object.Instantiate(((GameObject)Resources.Load("Prefabs/Units/Troops/drum/drum_with_drummer_right", typeof(GameObject))).transform);
				KeepPrefabRotation = true;
				ShadowPrefab = tvs.CharacterShadowPrefab;
				samuraiIndices = l.GetAnimationClipIndices(UnitType.Wardrum);
				States = l.GetStates(UnitType.Wardrum);
				CanMove = false;
				Static = true;
				CanBeBuffed = false;
				CanBeContactAttackMissed = false;
                CanContactAttackBuildings = false;
                CanBePlacedBehindGeneral = false;
                break;
			// Loads no prefab, so the setup after the switch is skipped. It is the only case that
			// clears CanBeUncloaked.
			case UnitType.Watchtower:
				KeepPrefabRotation = true;
				States = l.GetStates(UnitType.Watchtower);
				CanMove = false;
				Static = true;
				CanContactAttackBuildings = false;
				RangeWeaponClass = WeaponClass.Bow;
				CanBeUncloaked = false;
				MinimumRangeAttackDistance = 1;
				CanRangeAttackBuildings = true;
                CanBePlacedBehindGeneral = false;
                break;
		}

		// The null check covers Watchtower and unlisted types, which have no clone to prepare.
		if (PrefabLeft != null)
		{
			// Groups the template clone under the caller's node.
			PrefabLeft.transform.parent = prefabParent.transform;
			Level.TheLevel.ApplyCharacterShader(PrefabLeft);
			// The audio component is added only when sound tuning is loaded.
			if (Level.SoundTuning != null)
			{
				PrefabLeft.gameObject.AddComponent<UnitAudioPlayer>();
			}
			// Deactivates the clone and all of its children so the template is neither shown nor
			// updated.
			PrefabLeft.gameObject.SetActiveRecursively(false);
			// With culling based on user bounds, the Animation component uses localBounds to
			// decide culling. The box set next is centred at y 0.5 with size 1 by 1 by 2.5, so it
			// spans y 0 to 1 and z from -1.25 to 1.25.
			PrefabLeft.animation.cullingType = AnimationCullingType.BasedOnUserBounds;
			PrefabLeft.animation.localBounds = new Bounds(new Vector3(0.0f, 0.5f, 0.0f), new Vector3(1.0f, 1.0f, 2.5f));
			// Sets fixed bounds on every skinned mesh in the clone's hierarchy.
			SetMeshBounds(PrefabLeft);
		}
		// The right-facing clone goes through the same steps as the left one.
		if (PrefabRight != null)
		{
			PrefabRight.transform.parent = prefabParent.transform;
			Level.TheLevel.ApplyCharacterShader(PrefabRight);
			if (Level.SoundTuning != null)
			{
				PrefabRight.gameObject.AddComponent<UnitAudioPlayer>();
			}
			PrefabRight.gameObject.SetActiveRecursively(false);
			PrefabRight.animation.cullingType = AnimationCullingType.BasedOnUserBounds;
			PrefabRight.animation.localBounds = new Bounds(new Vector3(0.0f, 0.5f, 0.0f), new Vector3(1.0f, 1.0f, 2.5f));
			SetMeshBounds(PrefabRight);
		}
	}

	/// <summary>
	/// Derived from the current tuning, not from ContactWeaponClass: a hit chance of 0 gives false
	/// and 0.3 gives true.
	/// </summary>
	public bool CanContactAttack
	{
		get { return TuningValues.ContactAttackHitChance > 0.0f; }
	}

	/// <summary>
	/// Derived the same way from RangeAttackHitChance; it is independent of RangeWeaponClass being
	/// None.
	/// </summary>
	public bool CanRangeAttack
	{
		get { return TuningValues.RangeAttackHitChance > 0.0f; }
	}

	/// <summary>
	/// Walks the hierarchy depth-first from the given node. Each SkinnedMeshRenderer gets
	/// zero-centred bounds of 1 by 2.5 by 1, divided by that node's own localScale. For example, a
	/// scale of (2, 0.5, 1) gives a size of (0.5, 5, 1). A zero scale component makes that size
	/// component infinite.
	/// </summary>
	static void SetMeshBounds(Transform node)
	{
		// Set local bounds
		var k = node.GetComponent<SkinnedMeshRenderer>();
		if (k != null)
		{
			k.localBounds = new Bounds(new Vector3(0.0f, 0.0f, 0.0f), new Vector3(1.0f / node.localScale.x, 2.5f / node.localScale.y, 1.0f / node.localScale.z));
		}
		// The child count is read once before the loop, and each child is handled by the same
		// method recursively.
		var childCount = node.childCount;
		for (var childCounter = 0; childCounter < childCount; ++childCounter)
		{
			var child = node.GetChild(childCounter);
			SetMeshBounds(child);
		}
	}

	/// <summary>
	/// Adds the first clip list and then, when present, the second to each prefab that exists, with
	/// the same lists for both facings.
	/// </summary>
	void AssignAnimationClipsToPrefabs(AnimationClipManager animationClipManager, IEnumerable<int> animationIndices1, IEnumerable<int> animationIndices2)
	{
		if (PrefabLeft != null)
		{
			AssignAnimationClipsToPrefab(PrefabLeft, animationIndices1, animationClipManager);
			if (animationIndices2 != null)
			{
				AssignAnimationClipsToPrefab(PrefabLeft, animationIndices2, animationClipManager);
			}
		}
		if (PrefabRight != null)
		{
			AssignAnimationClipsToPrefab(PrefabRight, animationIndices1, animationClipManager);
			if (animationIndices2 != null)
			{
				AssignAnimationClipsToPrefab(PrefabRight, animationIndices2, animationClipManager);
			}
		}
	}

	/// <summary>
	/// A null list adds nothing. Otherwise each index selects an entry of the manager's
	/// AnimationClipInfos, and that entry's clip is added to the prefab's Animation under the
	/// entry's name.
	/// </summary>
	static void AssignAnimationClipsToPrefab(Transform prefab, IEnumerable<int> clipIndices, AnimationClipManager animationClipManager)
	{
		if (clipIndices == null)
		{
			return;
		}
		foreach (int clipIndex in clipIndices)
		{
			var animationClipInfo = animationClipManager.AnimationClipInfos[clipIndex];
			// The legacy Animation component registers the clip under ClipName, so it can later be
			// played by that name.
			prefab.animation.AddClip(animationClipInfo.Clip, animationClipInfo.ClipName);
		}
	}
}
