/*
 * Looks up per-building ambient and fire sound settings from Level.SoundTuningValuesBuildings:
 * clip, volume, minimum and maximum distance, and minimum and maximum pitch. Every method switches
 * over the same nine building types, so a new building type has to be added to all ten switches.
 * Unlike the 2D helper, these methods do not reduce the type to its base type first, and they use
 * WatchtowerBuilding rather than Watchtower. Types that no case covers get fixed defaults: a null
 * clip, a volume of 0.5, distances of 0 and a pitch of 1.
 */
using UnityEngine;

public static class AudioHelperBuildings
{
 /// <summary>
 /// The tuning object is read once, when the class is first used, and kept for the life of the
 /// program.
 /// </summary>
 static readonly SoundTuningValuesBuildings m_stvb = Level.SoundTuningValuesBuildings;

 /// <summary>
 /// Returns null for any type outside the nine buildings, including Watchtower, so callers have to
 /// handle a missing clip.
 /// </summary>
 public static AudioClip BuildingAmbSound(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQAmbSound;
   case UnitType.Market: return m_stvb.MarketAmbSound;
   case UnitType.Blacksmith: return m_stvb.BlacksmithAmbSound;
   case UnitType.LumberCamp: return m_stvb.LumberCampAmbSound;
   case UnitType.Shrine: return m_stvb.ShrineAmbSound;
   case UnitType.Dojo: return m_stvb.DojoAmbSound;
   case UnitType.Monastery: return m_stvb.MonasteryAmbSound;
   case UnitType.Barracks: return m_stvb.BarracksAmbSound;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingAmbSound;
  }
  return null;
 }

 /// <summary>
 /// Fire clips follow the same nine cases as the ambient clips, and any other type returns null.
 /// </summary>
 public static AudioClip BuildingFireSound(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQFireSound;
   case UnitType.Market: return m_stvb.MarketFireSound;
   case UnitType.Blacksmith: return m_stvb.BlacksmithFireSound;
   case UnitType.LumberCamp: return m_stvb.LumberCampFireSound;
   case UnitType.Shrine: return m_stvb.ShrineFireSound;
   case UnitType.Dojo: return m_stvb.DojoFireSound;
   case UnitType.Monastery: return m_stvb.MonasteryFireSound;
   case UnitType.Barracks: return m_stvb.BarracksFireSound;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingFireSound;
  }
  return null;
 }

 /// <summary>
 /// Types that are not listed get a volume of 0.5 rather than 0, so an unknown building is still
 /// given an audible level.
 /// </summary>
 public static float BuildingAmbVolume(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQAmbVolume;
   case UnitType.Market: return m_stvb.MarketAmbVolume;
   case UnitType.Blacksmith: return m_stvb.BlacksmithAmbVolume;
   case UnitType.LumberCamp: return m_stvb.LumberCampAmbVolume;
   case UnitType.Shrine: return m_stvb.ShrineAmbVolume;
   case UnitType.Dojo: return m_stvb.DojoAmbVolume;
   case UnitType.Monastery: return m_stvb.MonasteryAmbVolume;
   case UnitType.Barracks: return m_stvb.BarracksAmbVolume;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingAmbVolume;
  }
  return 0.5f;
 }

 /// <summary>
 /// Types that are not listed get a fire volume of 0.5, the same default as the ambient volume.
 /// </summary>
 public static float BuildingFireVolume(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQFireVolume;
   case UnitType.Market: return m_stvb.MarketFireVolume;
   case UnitType.Blacksmith: return m_stvb.BlacksmithFireVolume;
   case UnitType.LumberCamp: return m_stvb.LumberCampFireVolume;
   case UnitType.Shrine: return m_stvb.ShrineFireVolume;
   case UnitType.Dojo: return m_stvb.DojoFireVolume;
   case UnitType.Monastery: return m_stvb.MonasteryFireVolume;
   case UnitType.Barracks: return m_stvb.BarracksFireVolume;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingFireVolume;
  }
  return 0.5f;
 }

 /// <summary>
 /// Types that are not listed get a minimum distance of 0.
 /// </summary>
 public static float BuildingAmbMinDistance(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQAmbMinDistance;
   case UnitType.Market: return m_stvb.MarketAmbMinDistance;
   case UnitType.Blacksmith: return m_stvb.BlacksmithAmbMinDistance;
   case UnitType.LumberCamp: return m_stvb.LumberCampAmbMinDistance;
   case UnitType.Shrine: return m_stvb.ShrineAmbMinDistance;
   case UnitType.Dojo: return m_stvb.DojoAmbMinDistance;
   case UnitType.Monastery: return m_stvb.MonasteryAmbMinDistance;
   case UnitType.Barracks: return m_stvb.BarracksAmbMinDistance;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingAmbMinDistance;
  }
  return 0.0f;
 }

 /// <summary>
 /// Types that are not listed get a fire minimum distance of 0.
 /// </summary>
 public static float BuildingFireMinDistance(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQFireMinDistance;
   case UnitType.Market: return m_stvb.MarketFireMinDistance;
   case UnitType.Blacksmith: return m_stvb.BlacksmithFireMinDistance;
   case UnitType.LumberCamp: return m_stvb.LumberCampFireMinDistance;
   case UnitType.Shrine: return m_stvb.ShrineFireMinDistance;
   case UnitType.Dojo: return m_stvb.DojoFireMinDistance;
   case UnitType.Monastery: return m_stvb.MonasteryFireMinDistance;
   case UnitType.Barracks: return m_stvb.BarracksFireMinDistance;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingFireMinDistance;
  }
  return 0.0f;
 }

 /// <summary>
 /// Types that are not listed get 0 here and 0 from BuildingAmbMinDistance, so the minimum and
 /// maximum distances are equal for them.
 /// </summary>
 public static float BuildingAmbMaxDistance(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQAmbMaxDistance;
   case UnitType.Market: return m_stvb.MarketAmbMaxDistance;
   case UnitType.Blacksmith: return m_stvb.BlacksmithAmbMaxDistance;
   case UnitType.LumberCamp: return m_stvb.LumberCampAmbMaxDistance;
   case UnitType.Shrine: return m_stvb.ShrineAmbMaxDistance;
   case UnitType.Dojo: return m_stvb.DojoAmbMaxDistance;
   case UnitType.Monastery: return m_stvb.MonasteryAmbMaxDistance;
   case UnitType.Barracks: return m_stvb.BarracksAmbMaxDistance;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingAmbMaxDistance;
  }
  return 0.0f;
 }

 /// <summary>
 /// Types that are not listed get a fire maximum distance of 0, which matches the fire minimum
 /// default.
 /// </summary>
 public static float BuildingFireMaxDistance(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQFireMaxDistance;
   case UnitType.Market: return m_stvb.MarketFireMaxDistance;
   case UnitType.Blacksmith: return m_stvb.BlacksmithFireMaxDistance;
   case UnitType.LumberCamp: return m_stvb.LumberCampFireMaxDistance;
   case UnitType.Shrine: return m_stvb.ShrineFireMaxDistance;
   case UnitType.Dojo: return m_stvb.DojoFireMaxDistance;
   case UnitType.Monastery: return m_stvb.MonasteryFireMaxDistance;
   case UnitType.Barracks: return m_stvb.BarracksFireMaxDistance;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingFireMaxDistance;
  }
  return 0.0f;
 }

 /// <summary>
 /// Types that are not listed get a pitch of 1.0.
 /// </summary>
 public static float BuildingAmbMinPitch(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQAmbMinPitch;
   case UnitType.Market: return m_stvb.MarketAmbMinPitch;
   case UnitType.Blacksmith: return m_stvb.BlacksmithAmbMinPitch;
   case UnitType.LumberCamp: return m_stvb.LumberCampAmbMinPitch;
   case UnitType.Shrine: return m_stvb.ShrineAmbMinPitch;
   case UnitType.Dojo: return m_stvb.DojoAmbMinPitch;
   case UnitType.Monastery: return m_stvb.MonasteryAmbMinPitch;
   case UnitType.Barracks: return m_stvb.BarracksAmbMinPitch;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingAmbMinPitch;
  }
  return 1.0f;
 }

 /// <summary>
 /// Types that are not listed get a fire minimum pitch of 1.0.
 /// </summary>
 public static float BuildingFireMinPitch(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQFireMinPitch;
   case UnitType.Market: return m_stvb.MarketFireMinPitch;
   case UnitType.Blacksmith: return m_stvb.BlacksmithFireMinPitch;
   case UnitType.LumberCamp: return m_stvb.LumberCampFireMinPitch;
   case UnitType.Shrine: return m_stvb.ShrineFireMinPitch;
   case UnitType.Dojo: return m_stvb.DojoFireMinPitch;
   case UnitType.Monastery: return m_stvb.MonasteryFireMinPitch;
   case UnitType.Barracks: return m_stvb.BarracksFireMinPitch;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingFireMinPitch;
  }
  return 1.0f;
 }

 /// <summary>
 /// Types that are not listed get 1.0 here and 1.0 from the minimum, so both ends of their pitch
 /// range are the same.
 /// </summary>
 public static float BuildingAmbMaxPitch(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQAmbMaxPitch;
   case UnitType.Market: return m_stvb.MarketAmbMaxPitch;
   case UnitType.Blacksmith: return m_stvb.BlacksmithAmbMaxPitch;
   case UnitType.LumberCamp: return m_stvb.LumberCampAmbMaxPitch;
   case UnitType.Shrine: return m_stvb.ShrineAmbMaxPitch;
   case UnitType.Dojo: return m_stvb.DojoAmbMaxPitch;
   case UnitType.Monastery: return m_stvb.MonasteryAmbMaxPitch;
   case UnitType.Barracks: return m_stvb.BarracksAmbMaxPitch;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingAmbMaxPitch;
  }
  return 1.0f;
 }

 /// <summary>
 /// Types that are not listed get a fire maximum pitch of 1.0, which equals the fire minimum
 /// default.
 /// </summary>
 public static float BuildingFireMaxPitch(UnitType buildingType)
 {
  switch (buildingType)
  {
   case UnitType.HQ: return m_stvb.HQFireMaxPitch;
   case UnitType.Market: return m_stvb.MarketFireMaxPitch;
   case UnitType.Blacksmith: return m_stvb.BlacksmithFireMaxPitch;
   case UnitType.LumberCamp: return m_stvb.LumberCampFireMaxPitch;
   case UnitType.Shrine: return m_stvb.ShrineFireMaxPitch;
   case UnitType.Dojo: return m_stvb.DojoFireMaxPitch;
   case UnitType.Monastery: return m_stvb.MonasteryFireMaxPitch;
   case UnitType.Barracks: return m_stvb.BarracksFireMaxPitch;
   case UnitType.WatchtowerBuilding: return m_stvb.WatchtowerBuildingFireMaxPitch;
  }
  return 1.0f;
 }
}
