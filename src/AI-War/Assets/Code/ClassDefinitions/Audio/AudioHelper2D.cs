/*
 * Maps unit, resource and power types to 2D interface sound clips and volumes, read from the
 * tuning values in Level.SoundTuningValues2D. Each clip method has a volume twin with the same
 * branching, so a case added to one must also be added to the other or the clip and its volume
 * will disagree. Types that no case covers fall back to the generic button sound and its volume.
 */
using UnityEngine;

public static class AudioHelper2D
{
 /// <summary>
 /// A static readonly initializer reads the tuning object once, when the class is first used, so a
 /// later reassignment of Level.SoundTuningValues2D is not seen here.
 /// </summary>
 static readonly SoundTuningValues2D m_stv2D = Level.SoundTuningValues2D;

 /// <summary>
 /// None gives the plain power-button sound, building types give the building-button sound, and
 /// every other unit type gives the battle-unit sound.
 /// </summary>
 public static AudioClip UnitPowerButtonSelected(UnitType unitType)
 {
  if (unitType == UnitType.None) return m_stv2D.PowerButtonSelected;
  return Unit.IsBuildingUnit(unitType) ? m_stv2D.BuildingButtonSelected : m_stv2D.BattleUnitButtonSelected;
 }

 /// <summary>
 /// Uses the same three-way choice as UnitPowerButtonSelected so that each clip is paired with its
 /// matching volume.
 /// </summary>
 public static float UnitPowerButtonSelectedVolume(UnitType unitType)
 {
  if (unitType == UnitType.None) return m_stv2D.PowerButtonSelectedVolume;
  return Unit.IsBuildingUnit(unitType) ? m_stv2D.BuildingButtonSelectedVolume : m_stv2D.BattleUnitButtonSelectedVolume;
 }

 /// <summary>
 /// Gold, Wood, Iron and Honour each have their own clip, and any other resource type gets the
 /// generic button sound.
 /// </summary>
 public static AudioClip GetPickupResourceClip(ResourceType resourceType)
 {
  switch (resourceType)
  {
   case ResourceType.Gold: return m_stv2D.PickupGoldSound;
   case ResourceType.Wood: return m_stv2D.PickupWoodSound;
   case ResourceType.Iron: return m_stv2D.PickupIronSound;
   case ResourceType.Honour: return m_stv2D.PickupHonourSound;
  }
  return m_stv2D.GenericButtonSound;
 }

 /// <summary>
 /// The fallback is the generic button volume, which matches the fallback clip in
 /// GetPickupResourceClip.
 /// </summary>
 public static float GetPickupResourceClipVolume(ResourceType resourceType)
 {
  switch (resourceType)
  {
   case ResourceType.Gold: return m_stv2D.PickupGoldSoundVolume;
   case ResourceType.Wood: return m_stv2D.PickupWoodSoundVolume;
   case ResourceType.Iron: return m_stv2D.PickupIronSoundVolume;
   case ResourceType.Honour: return m_stv2D.PickupHonourSoundVolume;
  }
  return m_stv2D.GenericButtonSoundVolume;
 }

 /// <summary>
 /// Eight power types have their own clip, and any other power type falls back to the generic
 /// button sound.
 /// </summary>
 public static AudioClip GetApplyPowerClip(PowerType powerType)
 {
  switch (powerType)
  {
   case PowerType.Reinforce: return m_stv2D.ApplyPowerReinforce;
   case PowerType.SlayThemAll: return m_stv2D.ApplyPowerSlayThemAll;
   case PowerType.Sustain: return m_stv2D.ApplyPowerSustain;
   case PowerType.RainOfSteel: return m_stv2D.ApplyPowerRainOfSteel;
   case PowerType.Veterans: return m_stv2D.ApplyPowerVeterans;
   case PowerType.LegendarySustain: return m_stv2D.ApplyPowerLegendarySustain;
   case PowerType.RainOfFire: return m_stv2D.ApplyPowerRainOfFire;
   case PowerType.ButcherThemAll: return m_stv2D.ApplyPowerButcherThemAll;
  }
  return m_stv2D.GenericButtonSound;
 }

 /// <summary>
 /// Covers the same eight power types as GetApplyPowerClip, with the generic button volume as the
 /// fallback.
 /// </summary>
 public static float GetApplyPowerClipVolume(PowerType powerType)
 {
  switch (powerType)
  {
   case PowerType.Reinforce: return m_stv2D.ApplyPowerReinforceVolume;
   case PowerType.SlayThemAll: return m_stv2D.ApplyPowerSlayThemAllVolume;
   case PowerType.Sustain: return m_stv2D.ApplyPowerSustainVolume;
   case PowerType.RainOfSteel: return m_stv2D.ApplyPowerRainOfSteelVolume;
   case PowerType.Veterans: return m_stv2D.ApplyPowerVeteransVolume;
   case PowerType.LegendarySustain: return m_stv2D.ApplyPowerLegendarySustainVolume;
   case PowerType.RainOfFire: return m_stv2D.ApplyPowerRainOfFireVolume;
   case PowerType.ButcherThemAll: return m_stv2D.ApplyPowerButcherThemAllVolume;
  }
  return m_stv2D.GenericButtonSoundVolume;
 }

 /// <summary>
 /// The type is reduced to its base type first, so a variant uses its base type's sound; any base
 /// type not listed gets the generic button sound.
 /// </summary>
 public static AudioClip GetSelectUnitClip(UnitType unitType)
 {
  unitType = Unit.GetBaseType(unitType);
  switch (unitType)
  {
   case UnitType.HQ: return m_stv2D.HqSound;
   case UnitType.Market: return m_stv2D.MarketSound;
   case UnitType.BlackDevils: return m_stv2D.BlackDevilsSound;
   case UnitType.Blacksmith: return m_stv2D.BlacksmithSound;
   case UnitType.LumberCamp: return m_stv2D.LumberCampSound;
   case UnitType.Shrine: return m_stv2D.ShrineSound;
   case UnitType.Cannon: return m_stv2D.CannonSound;
   case UnitType.Dojo: return m_stv2D.DojoSound;
   case UnitType.Monastery: return m_stv2D.MonasterySound;
   case UnitType.Barracks: return m_stv2D.BarracksSound;
   case UnitType.Watchtower: return m_stv2D.WatchtowerSound;
   case UnitType.Ninja: return m_stv2D.NinjaSound;
   case UnitType.Archer: return m_stv2D.ArchersSound;
   case UnitType.ArcherMonk: return m_stv2D.ArcherMonksSound;
   case UnitType.CrimsonFeathers: return m_stv2D.CrimsonFeathersSound;
   case UnitType.Samurai: return m_stv2D.SamuraiSound;
   case UnitType.SamuraiBodyguard: return m_stv2D.SamuraiBodyguardSound;
   case UnitType.Yari: return m_stv2D.YarisSound;
   case UnitType.Cavalry: return m_stv2D.CavalrySound;
   case UnitType.Musashi: return m_stv2D.MusashiSound;
   case UnitType.Heimin: return m_stv2D.HeiminsSound;
   // Ronin uses the Retainers sound fields.
   case UnitType.Ronin: return m_stv2D.RetainersSound;
   case UnitType.Wardrum: return m_stv2D.WardrumSound;
   case UnitType.Matchlock: return m_stv2D.MatchlocksSound;
   case UnitType.MatchlockMonk: return m_stv2D.MatchlockMonksSound;
   case UnitType.NaginataMonk: return m_stv2D.NaginataMonksSound;
   case UnitType.StoneTempleMonks: return m_stv2D.StoneTempleMonksSound;
   case UnitType.NaginataCavalry: return m_stv2D.NaginataCavalrySound;
   case UnitType.GeneralBuilding: return m_stv2D.GeneralBuildingSound;
  }
  return m_stv2D.GenericButtonSound;
 }

 /// <summary>
 /// Applies the same base-type reduction and the same cases as GetSelectUnitClip, so a clip and its
 /// volume always come from the same entry.
 /// </summary>
 public static float GetSelectUnitClipVolume(UnitType unitType)
 {
  unitType = Unit.GetBaseType(unitType);
  switch (unitType)
  {
   case UnitType.HQ: return m_stv2D.HqSoundVolume;
   case UnitType.Market: return m_stv2D.MarketSoundVolume;
   case UnitType.BlackDevils: return m_stv2D.BlackDevilsSoundVolume;
   case UnitType.Blacksmith: return m_stv2D.BlacksmithSoundVolume;
   case UnitType.LumberCamp: return m_stv2D.LumberCampSoundVolume;
   case UnitType.Shrine: return m_stv2D.ShrineSoundVolume;
   case UnitType.Cannon: return m_stv2D.CannonSoundVolume;
   case UnitType.Dojo: return m_stv2D.DojoSoundVolume;
   case UnitType.Monastery: return m_stv2D.MonasterySoundVolume;
   case UnitType.Barracks: return m_stv2D.BarracksSoundVolume;
   case UnitType.Watchtower: return m_stv2D.WatchtowerSoundVolume;
   case UnitType.Ninja: return m_stv2D.NinjaSoundVolume;
   case UnitType.Archer: return m_stv2D.ArchersSoundVolume;
   case UnitType.ArcherMonk: return m_stv2D.ArcherMonksSoundVolume;
   case UnitType.CrimsonFeathers: return m_stv2D.CrimsonFeathersSoundVolume;
   case UnitType.Samurai: return m_stv2D.SamuraiSoundVolume;
   case UnitType.SamuraiBodyguard: return m_stv2D.SamuraiBodyguardSoundVolume;
   case UnitType.Yari: return m_stv2D.YarisSoundVolume;
   case UnitType.Cavalry: return m_stv2D.CavalrySoundVolume;
   case UnitType.Musashi: return m_stv2D.MusashiSoundVolume;
   case UnitType.Heimin: return m_stv2D.HeiminsSoundVolume;
   case UnitType.Ronin: return m_stv2D.RetainersSoundVolume;
   case UnitType.Wardrum: return m_stv2D.WardrumSoundVolume;
   case UnitType.Matchlock: return m_stv2D.MatchlocksSoundVolume;
   case UnitType.MatchlockMonk: return m_stv2D.MatchlockMonksSoundVolume;
   case UnitType.NaginataMonk: return m_stv2D.NaginataMonksSoundVolume;
   case UnitType.StoneTempleMonks: return m_stv2D.StoneTempleMonksSoundVolume;
   case UnitType.NaginataCavalry: return m_stv2D.NaginataCavalrySoundVolume;
   case UnitType.GeneralBuilding: return m_stv2D.GeneralBuildingSoundVolume;
  }
  return m_stv2D.GenericButtonSoundVolume;
 }
}
