/*
 * Represents a building placed on the hex battlefield and runs it through deployment, activity,
 * pack-up and death. Construction builds the building, shadow and scaffold models, its audio
 * player and its overhead icon labels. TimeStepUpdate advances the building each simulation step:
 * a short sinking animation after death, the lifecycle countdowns, unit and power production
 * claimed from the level's units bar, and resource income. FrameStepUpdate handles the visual
 * side: icon layout, resource particles, damage and flash shader values, and fires that grow with
 * damage. Hit, ApplyPower and Destroy change hit points and tear down the owned scene objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UILabels;
using UnityEngine;

	/// <summary>
	/// Each Building has one or more GridCell objects depending on its shape.
	/// One GridCell is the "origin", from which everything is referenced.
	/// </summary>
	public class BuildingUnit : Unit
	{
		/// <summary>
		/// Lifecycle phases. Deploying and packing up share the m_scaffoldTimeLeft countdown, and
		/// only Active runs production and income.
		/// </summary>
		private enum LifeCycleState
		{
			BeingDeployed = 0,
			Active,
			BeingPackedUp,
			FinishPackingUp
		}
		
		/// <summary>
		/// Orphaned stops resource income and unit production. Idle is the normal working state.
		/// </summary>
		protected enum State
		{
			Idle = 0,
			Orphaned
		}
		
		/// <summary>
		/// Seconds a destroyed building keeps sinking before TimeStepUpdate returns DestroyMe.
		/// </summary>
		private const float DyingDuration = 4;
		private const float ExplosionDuration = 10;

		/// <summary>
		/// Per-building-type tuning values. The constructor overwrites PowersProduced on the
		/// instance it is given.
		/// </summary>
		public class TuningParameters
		{
			public PowerType[] PowersProduced;
			public ResourceType ResourceProduced;
			public float ResourceProductionCycleLength;
			public float ResourceProductionPerCycleNormal;
			public float ResourceProductionPerCycleFlag;
			public float ClutterPickupResourceQuantity;
			public float ClutterPickupSpawnTime;
			public ClutterType BonusClutterType;
			public int UnitProductionTime;
			public int CommandPowerIncrease;
			public UnitCost CostToBuild;
			public int HitPoints;
		}
		
		/// <summary>
		/// initialHealth is a fraction of total hit points, not an absolute value.
		/// </summary>
		public BuildingUnit(int id, UnitType unitType, BattleField battleField,
			TuningParameters parameters, GridCell originCell, Side side,
			Transform buildingPrefab, Transform shadowModel, Transform scaffoldModel,
			Vector3 localPosition, BuildingShape shape, UnitType[,] buildableUnits, UnitCost buildCost, float initialHealth,
			bool isInitialBuild, bool usesCustomSelectionIndicator, bool canProduceUnits, Level level) :
			base(id, unitType, battleField, side, buildCost)
		{
			m_level = level;
			m_parameters = parameters;
			m_origScaffoldModel = scaffoldModel;
			m_position = localPosition;
			m_canProduceUnits = canProduceUnits;
			Shape = shape;
			Cell = originCell;
			// Only the Left side gets the LumberCamp health upgrade, read as a percentage of base
			// hit points. For example, 200 base hit points with an upgrade value of 25 gives 0.01
			// * 200 * 25 = 50, so the total is 250. With initialHealth 0.5 the building starts at
			// 125.
			float enhancementHitpoints = side == Side.Left ? 0.01f * m_parameters.HitPoints * 
				LevelBase.UnitUpgradeValue(UnitType.LumberCamp, UpgradesCatalog.UpgradeType.HealthEnhancement) : 0;
			m_totalHitPoints = m_parameters.HitPoints + enhancementHitpoints;
			RemainingHitPoints = initialHealth * TotalHitPoints;
			m_buildableUnits = buildableUnits;
			m_state = State.Idle;
			// Initial builds and watchtowers skip deployment and are usable immediately. Every
			// other building first counts down DeployTime under scaffolding.
			m_lifeState = isInitialBuild || unitType == UnitType.WatchtowerBuilding ? LifeCycleState.Active : LifeCycleState.BeingDeployed;
			m_scaffoldTimeLeft = Level.BuildingTuningValues.DeployTime;
			UsesCustomSelection = usesCustomSelectionIndicator;

			// create the shadow model if there is one
			if (shadowModel != null)
			{
				m_shadowModel = Instantiate(shadowModel, localPosition, shadowModel.transform.localRotation) as Transform;
				if (m_shadowModel != null)
				{
					m_shadowModel.parent = BattleField.BuildingsGroup.transform;
					m_shadowModel.renderer.material.renderQueue = 1903;
					m_shadowModel.renderer.material.shader = Level.BuildingTuningValues.BuildingShadowShader;
					m_shadowModel.renderer.material.SetFloat("_AmbientIntensity", LevelTypeHelper.PathAmbientIntensity(Level.TheLevel.LevelType));
					m_shadowModel.renderer.material.SetColor("_AmbientColour", LevelTypeHelper.PathAmbientColour(Level.TheLevel.LevelType));
					m_shadowModel.renderer.material.SetColor("_DiffuseColour", LevelTypeHelper.PathDiffuseColour(Level.TheLevel.LevelType));
				}
			}
			// create the building model
			SetBuildingModel(buildingPrefab);
			// create the initial scaffolding model, if any
			if (m_lifeState == LifeCycleState.BeingDeployed)
			{
				DisplayScaffolding(true);
			}
			// Only the GeneralBuilding produces powers, taken from the level setup. Every other
			// type gets an empty array, so CurrentlyProduceablePowers is never null.
			m_parameters.PowersProduced = Type == UnitType.GeneralBuilding ? Level.GamePlaySetup.PowersAvailableToPlayer : new PowerType[0];

			// add an audio tracker
			if (Type != UnitType.GeneralBuilding)
			{
				// The audio player lives on its own GameObject parented under the buildings group
				// and placed at the building's position. The GeneralBuilding gets none.
				GameObject audioGameObject = new GameObject("Building audio " + id);
				audioGameObject.transform.position = m_position;
				audioGameObject.transform.parent = BattleField.BuildingsGroup.transform;
				m_audioPlayer = audioGameObject.gameObject.AddComponent<BuildingAudioPlayer>();
				m_audioPlayer.Initialize(level, this);
			}
			if (Type != UnitType.GeneralBuilding && Type != UnitType.HQ)
			{
				// The orphan and flag-bonus icons exist only for ordinary buildings.
				// FrameStepUpdate and Destroy therefore null-check them. The power-boost icon
				// below is created for every building.
				m_orphanIconLabel = new UILabel(0, 0, 80, ManagedTextureID.BrokenLink, m_level.UIManager);
				m_flagBonusIconLabel = new UILabel(0, 0, 80, ManagedTextureID.FlagBoostIcon, m_level.UIManager);
			}
			m_powerBoostIconLabel = new UILabel(0, 0, 80, ManagedTextureID.PowerBoostIconBlue, m_level.UIManager);
		}

		public float RemainingHitPoints { get; private set; }
		public bool IsUnderAttack { get; private set; }
		/// <summary>
		/// Turning flashing off restores the path ambient colour, because FrameStepUpdate overwrote
		/// _AmbientColour on each frame while flashing.
		/// </summary>
		public bool Flashing
		{
			get { return m_flashing; }
			set
			{
				if (m_flashing != value)
				{
					m_flashing = value;
					if (!m_flashing)
					{
						// reset the flashing colour to normal at the end of the flash cycle
						if (m_buildingMaterial != null) { m_buildingMaterial.SetColor("_AmbientColour", LevelTypeHelper.PathAmbientColour(Level.TheLevel.LevelType)); }
					}
				}
			}
		}
		public int CommandPower { get { return CalculateCommandPower(); } }
		public float TotalHitPoints { get { return m_totalHitPoints; } }
		public float ClutterPickupSpawnTime { get { return m_parameters.ClutterPickupSpawnTime; } }
		/// <summary>
		/// Adds the upgrade bonus for the resource's producing building to the base pickup
		/// quantity. ResourceType.None gets no bonus.
		/// </summary>
		public float CalculatePickupResourceQuantity(ResourceType resource)
		{
			// Pickup amounts are subject to improvements in resource aquirement upgrades
			float upgradeQuantity = 0;
			if (resource != ResourceType.None) { upgradeQuantity = ResourceAquirementBonus(resource); }
			return m_parameters.ClutterPickupResourceQuantity + upgradeQuantity;
		}
		public UnitPowerButton PackupSlot { get; set; }
		/// <summary>
		/// The per-building flag must be set, and the level must allow packing this kind of
		/// building: the HQ and other buildings have separate permissions.
		/// </summary>
		public bool CanBePackedEver
		{
			get { return m_canBePackedEver && ((this.Type == UnitType.HQ && m_level.CanPackupHeadquarters) || (this.Type != UnitType.HQ && m_level.CanPackupNonHeadquarters)); }
			set { m_canBePackedEver = value; }
		}
		public bool Selected { private get; set; }
		public override bool IsAlive { get { return RemainingHitPoints > 0; } }
		public override Vector3 Position { get { return m_position; } }
		public override UnityEngine.Bounds Bounds
		{
			get
			{
				return m_buildingModel == null ? DefaultBounds : m_buildingModel.renderer.bounds;
			}
		}
		public ResourceType ResourceProduced { get { return m_parameters.ResourceProduced; } }
		/// <summary>
		/// Each row of m_buildableUnits pairs a prerequisite in column 0 with a producible type in
		/// column 1. The Right side may produce every listed type. The Left side needs the type to
		/// be enabled in the level setup and the prerequisite to be satisfied on its side, with
		/// separate checks for battle units and buildings.
		/// </summary>
		public UnitType[] CurrentlyProduceableUnits 
		{ 
			get 
			{
				List<UnitType> availableUnits = new List<UnitType>();
				for (int index = 0; index <= m_buildableUnits.GetUpperBound(0); index++)
				{
					UnitType unitType = m_buildableUnits[index, 1];
					UnitType prereq = m_buildableUnits[index, 0];
					if (IsBattleUnit(unitType))
					{
						if (Side == Side.Right || (Level.GamePlaySetup.UnitsAvailableToPlayer.Contains(unitType) && BattleField.SideHasUnitProductionDependency(this.Side, prereq)))
						{
							availableUnits.Add(unitType);
						}
					}
					else
					{
						if (Side == Side.Right || (Level.GamePlaySetup.BuildingsAvailableToPlayer.Contains(unitType) && BattleField.SideHasBuildingProductionDependency(this.Side, prereq)))
						{
							availableUnits.Add(unitType);
						}
					}
				}
				// finally, filter out the basic units if their elite versions are 
				// available
				List<UnitType> unitsToRemove = new List<UnitType>();
				foreach(UnitType unitType in availableUnits)
				{
					UnitType eliteType = Unit.GetEliteType(unitType);
					if (eliteType != UnitType.None && availableUnits.Contains(eliteType))
					{
						unitsToRemove.Add(unitType);
					}
				}
				foreach(UnitType unitType in unitsToRemove)
				{
					availableUnits.Remove(unitType);
				}
				return availableUnits.ToArray(); 
			} 
		}
		/// <summary>
		/// Lists every type in column 1 regardless of prerequisites, except legendary units the
		/// level does not allow.
		/// </summary>
		public UnitType[] AllUnitsProducedByBuildingType
		{
			get 
			{
				List<UnitType> availableUnits = new List<UnitType>();
				for (int index = 0; index <= m_buildableUnits.GetUpperBound(0); index++)
				{
					UnitType unitType = m_buildableUnits[index, 1];
					if (IsLegendaryUnit(unitType) && !m_level.CanBuildLegendaryUnit(unitType))
					{
						continue;
					}
					availableUnits.Add(unitType);
				}
				return availableUnits.ToArray(); 
			}
		}
		public PowerType[] AllPowersProducedByBuildingType
		{
			get
			{
				return Type == UnitType.GeneralBuilding ? new PowerType[] { PowerType.Reinforce, PowerType.SlayThemAll, PowerType.Sustain, PowerType.RainOfSteel, PowerType.Veterans } : new PowerType[] { };
			}
		}
		public virtual bool CanProducePowers { get { return false; } }
		public PowerType[] CurrentlyProduceablePowers { get { return m_parameters.PowersProduced; } }
		public bool IsOrphaned { get { return m_state == State.Orphaned; } }
		public override bool IsSelectable { get { return !IsBeingPackedUp && IsAlive; } }
		public bool IsBeingPackedUp
		{
			get
			{
				return m_lifeState == LifeCycleState.BeingPackedUp || m_lifeState == LifeCycleState.FinishPackingUp;
			}
		}
		public bool IsTarget { get { return m_battleField.IsTarget(this); } }
		/// <summary>
		/// Packing is refused while the building is deploying, dead, or currently targeted on the
		/// battlefield.
		/// </summary>
		public bool CanBePackedNow {
			get 
			{
				return this.CanBePackedEver && RemainingHitPoints > 0 && !this.IsTarget && m_lifeState != LifeCycleState.BeingDeployed;
			}
		}
		public bool UsesCustomSelection { get; private set; }
		/// <summary>
		/// Exact float comparison: any lost fraction of a hit point counts as damage, which is what
		/// lets Reinforce be applied.
		/// </summary>
		private bool IsDamaged { get { return RemainingHitPoints != TotalHitPoints; } }
		/// <summary>
		/// The building is producing only while the slot it holds still names this building as its
		/// contributor.
		/// </summary>
		private bool IsProducingUnit { get { return m_productionSlotButton != null && m_productionSlotButton.BuildContributor == this; } }
		private bool HasFlagNeighbour { get { return m_battleField.HasFlagNeighbour(Cell, false); } }
		private bool HasActiveFlagNeighbour { get { return m_battleField.HasFlagNeighbour(Cell, true); } }
		
		/// <summary>
		/// Light position is set only when the level has a light source. Ambient and diffuse values
		/// always come from the level type.
		/// </summary>
		public static void SetShaderVariables(Material material)
		{
			Level level = Level.TheLevel;
			if (level.LightSource != null)
			{
				material.SetFloat("_LightPositionX", level.LightSource.position.x);
				material.SetFloat("_LightPositionY", level.LightSource.position.y);
				material.SetFloat("_LightPositionZ", level.LightSource.position.z);
			}
			material.SetFloat("_AmbientIntensity", LevelTypeHelper.AmbientIntensity(level.LevelType));
			material.SetColor("_AmbientColour", LevelTypeHelper.AmbientColour(level.LevelType));
			material.SetColor("_DiffuseColour", LevelTypeHelper.DiffuseColour(level.LevelType));
		}
		
		/// <summary>
		/// Types without a case, and those listed with None, get None for both outputs. The "needs"
		/// chain runs Market→HQ, Blacksmith→Market, LumberCamp→Blacksmith, Barracks and
		/// Shrine→LumberCamp, Dojo→Shrine and Monastery→Dojo. Market and Shrine hate each other.
		/// </summary>
		public static void GetRelations(UnitType buildingType, out UnitType needs, out UnitType hates)
		{
			needs = UnitType.None;
			hates = UnitType.None;
			
			switch (buildingType)
			{
			case UnitType.Market:
				{
					needs = UnitType.HQ;
					hates = UnitType.Shrine;
					break;
				}

			case UnitType.Blacksmith:
				{
					needs = UnitType.Market;
					hates = UnitType.None;
					break;
				}

			case UnitType.LumberCamp:
				{
					needs = UnitType.Blacksmith;
					hates = UnitType.None;
					break;
				}

			case UnitType.Barracks:
				{
					needs = UnitType.LumberCamp;
					hates = UnitType.None;
					break;
				}

			case UnitType.Shrine:
				{
					needs = UnitType.LumberCamp;
					hates = UnitType.Market;
					break;
				}

			case UnitType.Monastery:
				{
					needs = UnitType.Dojo;
					hates = UnitType.None;
					break;
				}

			case UnitType.Dojo:
				{
					needs = UnitType.Shrine;
					hates = UnitType.None;
					break;
				}

            case UnitType.WatchtowerBuilding:

                {
                    needs = UnitType.None;
                    hates = UnitType.None;
                    break;
                }
                
			case UnitType.GeneralBuilding:
				{
					needs = UnitType.None;
					hates = UnitType.None;
					break;
				}
			}
		}

		public static UnitType GetNeedsRelation(UnitType unitType)
		{
			UnitType needs;
			UnitType hates;
			GetRelations(unitType, out needs, out hates);
			return needs;
		}
		
		public virtual UnitType GetNeedsRelation()
		{
			return GetNeedsRelation(Type);
		}

		/// <summary>
		/// Create a building shape for a type of building unit.  If forReticule is false, then
		/// the building shape is created from the hex grid.  Otherwise, a virtual hex grid
		/// is defined from the definition of the building shape, since the reticule has no
		/// relation to the hex grid.
		/// </summary>
		/// <returns>The building shape.</returns>
		/// <param name="buildingUnitType">Building unit type.</param>
		/// <param name="hexGrid">Hex grid.</param>
		/// <param name="forReticule">If set to <c>true</c> for reticule.</param>
		public static BuildingShape CreateBuildingShape(UnitType buildingUnitType, HexGrid hexGrid, bool forReticule)
		{
			// Each inner direction array is copied, so changes made through the new shape leave
			// the arrays returned by GetDirections unchanged.
			GridCell.Direction[][] buildingShape = BuildingShape.GetDirections(buildingUnitType);
			GridCell.Direction[][] modifiableDirections = new GridCell.Direction[buildingShape.Length][];
			for (int i = 0; i < buildingShape.Length; i++)
			{
				modifiableDirections[i] = new GridCell.Direction[buildingShape[i].Length];
				buildingShape[i].CopyTo(modifiableDirections[i], 0);
			}
			ClutterType clutterType = Level.TheLevel.BuildingUnitTuningParameters[buildingUnitType].BonusClutterType;
			// The resource production from the clutter is disabled if the building clutter type on the building doesn't 
			// match a production type, or if the corresponding building upgrade is not bought
			// This is because the clutter can be collected before the building is built and what we found was that
			// players were / could collect any clutter in the game area and if this clutter happened to be the same colour
			// as the next one they needed to dismantle, they would be entitled to the resource without visiting the building
			bool buildingProducesResource = Level.TheLevel.BuildingUnitTuningParameters[buildingUnitType].ResourceProduced != ResourceType.None;
			if (!buildingProducesResource)
			{
				bool upgradeEnablesResourceProduction = false;
				bool matchingUpgradeFound = false;
				// Walks the UnitType values from HQ up to but not including Archer, and so depends
				// on the enum order. The loop stops early only when a type with the same bonus
				// clutter also has an upgrade that enables collection. Otherwise the flags reflect
				// the last matching type checked.
				for (UnitType unitType = UnitType.HQ; unitType < UnitType.Archer; unitType++)
				{
					if (clutterType == Level.TheLevel.BuildingUnitTuningParameters[unitType].BonusClutterType)
					{
						matchingUpgradeFound = LevelBase.UnitUpgradesEnableResourceCollection(unitType, ref upgradeEnablesResourceProduction) != ResourceType.None;
						if (matchingUpgradeFound && upgradeEnablesResourceProduction)
						{
							break;
						}
					}
				}
				// Without an enabling upgrade, the shape is built with no bonus clutter.
				if (!matchingUpgradeFound || !upgradeEnablesResourceProduction)
				{
					clutterType = ClutterType.None;
				}
			}
			return new BuildingShape(buildingUnitType, modifiableDirections, clutterType, hexGrid, forReticule);
		}

		public override void SaveState(StreamWriter writer)
		{
			writer.WriteLine("buildingstate start");
			// The record is "state <remaining hit points> <flashing>", framed by start and end
			// marker lines that LoadState relies on.
			writer.WriteLine("{0} {1} {2}", "state", RemainingHitPoints, m_flashing);
			writer.WriteLine("buildingstate end");
			base.SaveState(writer);
		}

		public override void LoadState(TextReader reader)
		{
			// Consumes the "buildingstate start" marker.
			string line = reader.ReadLine();
			bool done = false;
			while (!done)
			{
				string[] words = reader.ReadWords(' ');
				switch (words[0])
				{
					case "state":
						RemainingHitPoints = Single.Parse(words[1]);
						// Goes through the Flashing setter, so a false value also resets the
						// material colour.
						Flashing = Boolean.Parse(words[2]);
						break;
					// Any non-"state" first word ends the loop. In saved data this is the
					// "buildingstate end" line, so the reader is left positioned for the base
					// class's own state.
					default:
						done = true;
						break;
				}
			}
			base.LoadState(reader);
		}

		#region Implementation of ICommandable
		public override UnitCost GetSaleValue()
		{
			UnitCost iSaleValue;
			// Watchtowers are priced through BattleUnit's sale rule. Every other building returns
			// its full build cost.
			if (Type == UnitType.WatchtowerBuilding)
			{
				iSaleValue = BattleUnit.GetSaleValue(Type, BuildCost);			
			}
			else
			{
				iSaleValue = BuildCost;			
			}
			return iSaleValue;
		}
		
		public override void Sold()
		{
			m_battleField.DestroyUnit(this);
		}
		#endregion Implementation of ICommandable
		
		public override UpdateResult TimeStepUpdate(float deltaTime)
		{
			// Dead buildings are removed only after DyingDuration. Hit sets m_dyingTimeRemaining
			// to 4, and the proportion falls from 1 to 0 over that time. The model sinks by 2 *
			// proportion - 2, reaching -2 at the end; at proportion 0.5 the offset is -1. It also
			// wobbles sideways by 0.05 * sin(proportion * 300).
			if (RemainingHitPoints <= 0 && !Destroyed)
			{
				// buildings don't get removed right away, so that the death animations can run their course
				if (m_dyingTimeRemaining <= DyingDuration)
				{
					float dyingProportion = m_dyingTimeRemaining / DyingDuration;
					Vector3 position = m_position;
					position.x += 0.05f * Mathf.Sin(dyingProportion * 300);
					position.y += 2 * dyingProportion - 2;
					m_buildingModel.localPosition = position;
				}
				m_dyingTimeRemaining -= deltaTime;
				if (m_dyingTimeRemaining <= 0)
				{
					// mark this building as destroyed now
					return UpdateResult.DestroyMe;
				}
			}
			else if (IsUnderAttack && !IsTarget)
			{
				// reset the starting of an attack first
				IsUnderAttack = false;
			}
			// Lifecycle, audio and shape colour still update during the dying animation.
			LifeCycleAction(deltaTime);
			if (m_audioPlayer != null) { m_audioPlayer.TimeStepUpdate(deltaTime); }
			if (Shape != null) { Shape.UpdateColour(); }
			return base.TimeStepUpdate(deltaTime);
		}
		
		public override void FrameStepUpdate()
		{
			base.FrameStepUpdate();
			// The orphan icon is re-enabled here on each frame after ChangeState hides it.
			if (m_orphanIconLabel != null)
			{
				m_orphanIconLabel.Enabled = IsAlive && IsOrphaned;
				if (m_orphanIconLabel.Enabled)
				{
					m_orphanIconLabel.ScreenPosition = Cell.ScreenPosition - m_orphanIconLabel.HalfSizeForScreen;
				}
			}
			if (m_flagBonusIconLabel != null)
			{
				// The flag icon shows a flag neighbour that is not active, and only for a living,
				// parented, resource-producing building. Its position is updated even while
				// hidden.
				m_flagBonusIconLabel.Enabled = HasFlagNeighbour && !HasActiveFlagNeighbour && IsAlive && !IsOrphaned && ResourceProduced != ResourceType.None;
				m_flagBonusIconLabel.ScreenPosition = Cell.ScreenPosition - m_flagBonusIconLabel.HalfSizeForScreen;
			}
			// set the position of the power boost (plus) icon
			bool powerIconEnabled = m_powerBoostIconLabel.Enabled;
			if (powerIconEnabled)
			{
				m_powerBoostIconLabel.ScreenPosition = Cell.ScreenPosition - m_powerBoostIconLabel.HalfSizeForScreen;
			}
			// and adjust position of the flag and orphan icons accordingly
			if (powerIconEnabled)
			{
				bool flagIconEnabled = m_flagBonusIconLabel != null && m_flagBonusIconLabel.Enabled;
				bool orphanIconEnabled = m_orphanIconLabel != null && m_orphanIconLabel.Enabled;
				if (flagIconEnabled || orphanIconEnabled)
				{
					m_powerBoostIconLabel.ScreenPosition = new Vector2(m_powerBoostIconLabel.ScreenPosition.x + m_powerBoostIconLabel.HalfSizeForScreen.x + 1, m_powerBoostIconLabel.ScreenPosition.y);
				}
				if (flagIconEnabled)
				{
					m_flagBonusIconLabel.ScreenPosition = new Vector2(m_flagBonusIconLabel.ScreenPosition.x - m_flagBonusIconLabel.HalfSizeForScreen.x - 1, m_flagBonusIconLabel.ScreenPosition.y);
				}
				else if (orphanIconEnabled)
				{
					m_orphanIconLabel.ScreenPosition = new Vector2(m_orphanIconLabel.ScreenPosition.x - m_orphanIconLabel.HalfSizeForScreen.x - 1, m_orphanIconLabel.ScreenPosition.y);
				}
			}
			// display resource particle effects
			if (Side == Side.Left)
			{
				// Resource particles play only on the Left side, while the building is alive,
				// active, Idle and producing a resource. They show while selected or next to an
				// active flag, and run at double speed with the flag.
				bool isResourceProducing = IsAlive && m_lifeState == LifeCycleState.Active && m_state == State.Idle && ResourceProduced != ResourceType.None;
				if (isResourceProducing)
				{
					bool hasFlagBonus = HasActiveFlagNeighbour;
					ShowResourceParticles(Selected || hasFlagBonus, hasFlagBonus ? 2 : 1);
				}
				else
				{
					ShowResourceParticles(false, 1);
				}
			}
			// set shader variables
			if (m_buildingMaterial != null)
			{
				// 0 at full health and 1 at zero. Clamped so over-damage never drives it negative.
				float normalizedDamage = Mathf.Max(0, 1 - RemainingHitPoints / TotalHitPoints);
				m_buildingMaterial.SetFloat("_NormalizedDamage", normalizedDamage);
				
				if (Flashing)
				{
					// The flash value rises from 0 to 1 and back to 0 each real-time second,
					// blending from half the path ambient colour up to white.
					float flash = Mathf.Sin(Mathf.PI * (Time.realtimeSinceStartup % 1.0f));
					Color fromColor = LevelTypeHelper.PathAmbientColour(Level.TheLevel.LevelType) * 0.5f;
					Color toColor = Color.white;
					Color colour = Color.Lerp(fromColor, toColor, flash);
					m_buildingMaterial.SetColor("_AmbientColour", colour);
				}
			}	
			
			// set the fires
			int numberOfFires = IsUnderAttack && RemainingHitPoints > 0 ? DamageLevelIndex + 1 : 0;
			for (int i = 0; i < numberOfFires; i++)
			{
				if (m_fires[i] == null)
				{
					Vector3 offset;
					Transform prefab = BuildingTuningValues.GetBuildingFire(Type, i, out offset);
					if (prefab != null)
					{
						m_fires[i] = m_battleField.CreateFire(prefab, Cell.WorldPosition + offset);
					}
				}
			}
			// Fires beyond the current count are ended and their slots cleared, so they can be
			// created again later.
			for (int i = numberOfFires; i < m_fires.Length; i++)
			{
				if (m_fires[i] != null)
				{
					m_fires[i].End();
					m_fires[i] = null;
				}
			}
		}
		
		private int DamageLevelIndex
		{
			get
			{
				// Truncates the lost fraction of hit points into damage bands. With
				// DamageLevelCount 3 and 50 of 100 hit points left, 3 * 0.5 = 1.5 gives index 1.
				return (int)(BuildingTuningValues.DamageLevelCount * (1 - RemainingHitPoints / this.TotalHitPoints));
			}
		}
		
        public override void Destroy()
		{
			// The production slot is released first, so the units bar no longer credits this
			// building.
			CancelProduction();
			// Zero hit points makes IsAlive and IsSelectable false for anything still holding the
			// building.
			RemainingHitPoints = 0;
			Shape.DestroyGeometry();
            // TimeStepUpdate checks Shape for null, so it stops updating shape colour after this.
            Shape = null;
			if (m_buildingModel != null)
			{
				GameObject.Destroy(m_buildingModel.gameObject);
				m_buildingModel = null;
			}
			if (m_currentScaffoldModel != null)
			{
				GameObject.Destroy(m_currentScaffoldModel.gameObject);
				m_currentScaffoldModel = null;
			}
			if (m_shadowModel != null)
			{
				GameObject.Destroy(m_shadowModel.gameObject);
				m_shadowModel = null;
			}
			if (m_audioPlayer != null)
			{
				GameObject.Destroy(m_audioPlayer);
				m_audioPlayer = null;
			}
			if (m_orphanIconLabel != null)
			{
				m_orphanIconLabel.Destroy();
				m_orphanIconLabel = null;
			}
			if (m_flagBonusIconLabel != null)
			{
				m_flagBonusIconLabel.Destroy();
				m_flagBonusIconLabel = null;
			}
			if (m_powerBoostIconLabel != null)
			{
				m_powerBoostIconLabel.Destroy();
				m_powerBoostIconLabel = null;
			}
			// Removes any resource particle effect from the battlefield.
			ShowResourceParticles(false, 1);
			base.Destroy();
		}

		public void CancelProduction()
		{
			if (m_productionSlotButton != null)
			{
				m_productionSlotButton.BuildContributor = null;
				m_productionSlotButton = null;
			}
		}

		public void MakeOrphan()
		{
			ChangeState(State.Orphaned);
		}
		
		/// <summary>
		/// Buildings without a scaffold model finish packing on the next lifecycle step. The others
		/// run the PackupTime countdown under scaffolding, and building disruptions are
		/// recalculated for their side. In both cases the level is told that packing has started.
		/// </summary>
		public void StartPackUp()
		{
			// packup is immediate if there is no scaffolding
			if (m_origScaffoldModel == null)
			{
				m_lifeState = LifeCycleState.FinishPackingUp;
			}
			else
			{
				m_scaffoldTimeLeft = Level.BuildingTuningValues.PackupTime;
				DisplayScaffolding(true);
				m_lifeState = LifeCycleState.BeingPackedUp;
				m_battleField.CalculateBuildingDisruptions(this.Side);
			}
			m_level.BuildingPackupStarted(this);
		}

		public void ReParent()
		{
			ChangeState(State.Idle);
		}

		/// <summary>
		/// Follows the shape's direction path from the origin cell to find the special path cell.
		/// Outputs are both null when the shape defines none.
		/// </summary>
		public void GetSpecialPathCell(out GridCell cell, out GridCell.Direction[] worldCoordinateAnchors)
		{
			SpecialPathCell specialCell = Shape.SpecialPathCell;
			if(specialCell != null)
			{
				int currentX = Cell.X;
				int currentY = Cell.Y;
				
				foreach(GridCell.Direction dir in specialCell.SpecialCellFromBuilding)
				{
					HexGrid.MoveInDirection(dir, ref currentX, ref currentY);
				}
				
				cell = m_battleField.GetGridCell(currentX, currentY);
				worldCoordinateAnchors = specialCell.SpecialCellAnchorDirections;
			}
			else
			{
				cell = null;
				worldCoordinateAnchors = null;
			}
		}
		
		/// <summary>
		/// Called when the building is hit.  If this causes the building to be destroyed, true is
		/// returned.  false if still undestroyed.
		/// </summary>
		/// <param name="hitAmount">Hit amount.</param>
		public bool Hit(float hitAmount)
		{
			// Dead or destroyed buildings ignore hits. An invulnerable building is still marked
			// under attack, but loses no hit points.
			if (RemainingHitPoints > 0 && !Destroyed)
			{
				IsUnderAttack = true;
				if (!IsInvulnerable)
				{
					RemainingHitPoints -= hitAmount;
					// Only the hit that takes hit points to zero or below returns true. Later hits
					// fail the guard above and return false. The dying timer, explosion and shadow
					// removal therefore happen once.
					if (RemainingHitPoints <= 0)
					{
						m_dyingTimeRemaining = DyingDuration;
						StartDestructionExplosion();
						if (m_shadowModel != null)
						{
							GameObject.Destroy(m_shadowModel.gameObject);
							m_shadowModel = null;
						}
						return true;
					}
				}
			}
			return false;
		}

		public static UnitCost GetBuildCost(UnitType type)
		{
			UnitCost cost;
			// None and HQ are free. Building types take their cost from building tuning, and every
			// other type from the level's player unit cost.
			if (type != UnitType.None && type != UnitType.HQ)
			{
				cost = IsBuildingUnit(type) ? Level.TheLevel.BuildingUnitTuningParameters[type].CostToBuild : 
					Level.TheLevel.GetPlayerUnitCost(type);
			}
			else
			{
				cost = UnitCost.Zero;
			}
			return cost;
		}
		
		public override bool CanApplyPower(PowerType powerType)
		{
			if (!IsAlive || Type == UnitType.GeneralBuilding)
			{
				return false;
			}
			else
			{
				// Powers reach buildings only with the General's PowersApplicableToBuildings
				// upgrade. Reinforce additionally needs the building to be damaged.
				if(LevelBase.UnitUpgradeValue(UnitType.General, UpgradesCatalog.UpgradeType.PowersApplicableToBuildings) > 0.0f)
				{
					return (powerType == PowerType.Reinforce && IsDamaged) || 
						(powerType == PowerType.Sustain || powerType == PowerType.LegendarySustain ||
							powerType == PowerType.RainOfSteel || powerType == PowerType.RainOfFire);
				}
				else
				{
					return false;
				}
			}
		}
		
		public override void ApplyPower(PowerType powerType, bool showPowerIndicator, float time)
		{
			switch (powerType)
			{
			case PowerType.Reinforce:	// This applies to friendly buildings
				RemainingHitPoints = TotalHitPoints;
				break;
			case PowerType.LegendarySustain:
				// Restores a quarter of total hit points, capped at the total. With a total of
				// 200, 120 becomes 170 and 180 becomes 200.
				RemainingHitPoints = Mathf.Min(TotalHitPoints, RemainingHitPoints + TotalHitPoints / 4.0f);
				break;
			default: break;
			}
			base.ApplyPower(powerType, showPowerIndicator, time);
		}

		public override void RemoveFromGrid()
		{
			// Each component is found by walking its directions from the origin cell, and that
			// cell's building reference is cleared.
			foreach (GridCell.Direction[] subShape in Shape.ComponentsDirections)
			{
				int currentX = Cell.X;
				int currentY = Cell.Y;
				
				foreach (GridCell.Direction dir in subShape)
				{
					HexGrid.MoveInDirection(dir, ref currentX, ref currentY);
				}
				
				GridCell cell = m_battleField.GetGridCell(currentX, currentY);
				cell.BuildingUnit = null;
			}
		}
		
		public void PauseAudio(bool paused)
		{
			if (m_audioPlayer != null) { m_audioPlayer.Pause(paused); }
		}
		
		protected UnityEngine.Bounds DefaultBounds
		{
			get
			{
				// A 1.5 by 0.5 by 1.5 box whose bottom sits at the building's position. It is used
				// when no building model exists.
				return new UnityEngine.Bounds(Position + new Vector3(0, 0.25f, 0), new Vector3(1.5f, 0.5f, 1.5f));
			}
		}
		protected override void CreatePowerIndicator(bool offensive)
		{
			m_powerBoostIconLabel.Enabled = true;
			m_powerBoostIconLabel.BackgroundTextureID = offensive ? ManagedTextureID.PowerBoostIconRed : ManagedTextureID.PowerBoostIconBlue;
			m_powerBoostIconLabel.Colour = new Color(1, 1, 1, 1);
		}
		protected override void UpdatePowerIndicator(bool show, float alpha)
		{
			if (m_powerBoostIconLabel != null) 
			{
				m_powerBoostIconLabel.Enabled = show;
				m_powerBoostIconLabel.Colour = new Color(1, 1, 1, alpha);
			}
		}
		
		/// <summary>
		/// Hides the orphan icon, which FrameStepUpdate re-enables while still orphaned. Returning
		/// to Idle releases any production slot this building holds.
		/// </summary>
		protected virtual void ChangeState(State newState)
		{
			if (m_orphanIconLabel != null) { m_orphanIconLabel.Enabled = false; }
			if (newState == State.Idle)
			{
				if (IsProducingUnit)
				{
					CancelProduction();	
				}
			}
			m_state = newState;
		}
		
		protected override void DestroyPowerIndicator()
		{
			if (m_powerBoostIconLabel != null)
			{
				m_powerBoostIconLabel.Enabled = false;
			}
		}
		
		private bool UseScaffolding { get { return Type != UnitType.WatchtowerBuilding; } }
		
		private int CalculateCommandPower()
		{
			float commandPowerUpgrade = LevelBase.UnitUpgradeValue(Type, UpgradesCatalog.UpgradeType.LeadershipEnhancement);
			// The leadership upgrade value is rounded to the nearest whole number and added to the
			// base increase.
			return m_parameters.CommandPowerIncrease + Mathf.RoundToInt(commandPowerUpgrade);
		}

		private void LifeCycleAction(float deltaTime)
		{
			switch (m_lifeState)
			{
				case LifeCycleState.BeingDeployed:
					// When the deploy countdown ends, the building becomes Active and the
					// scaffolding is removed.
					m_scaffoldTimeLeft -= deltaTime;
					if (m_scaffoldTimeLeft <= 0f)
					{
						m_scaffoldTimeLeft = 0f;
						m_lifeState = LifeCycleState.Active;
						DisplayScaffolding(false);
					}
					break;
				case LifeCycleState.Active:
					if (IsBeingPackedUp || IsOrphaned)
					{
						CancelProduction();
					}
					// Production runs only for the Left side while the building is parented and
					// not packing.
					if (!IsOrphaned && !IsBeingPackedUp && this.Side == Side.Left)
					{
						if (m_canProduceUnits)
						{
							// if we're being asked to produce a different unit, cancel the current one
							if (IsProducingUnit)
							{
								CancelProduction();
							}
							m_productionSlotButton = m_level.GetFirstPendingUnitBuildInUnitsBar(CurrentlyProduceableUnits);
							if (m_productionSlotButton != null)
							{
								m_productionSlotButton.BuildContributor = this;
								bool quickSpawningActive = LevelBase.UnitUpgradeValue((Unit)this, UpgradesCatalog.UpgradeType.FirstProductionTimeInstant) > 0;
								float unitProductionEnhancement = quickSpawningActive ? 100 : LevelBase.UnitUpgradeValue((Unit)this, UpgradesCatalog.UpgradeType.ProductionTimeEnhancement);
								// The enhancement is a percentage cut of the base time. Base 20
								// with enhancement 25 gives 20 - 0.2 * 25 = 15, and the
								// instant-first-production upgrade uses 100, giving 0.
								float timeToProduce = m_parameters.UnitProductionTime - (m_parameters.UnitProductionTime / 100f) * unitProductionEnhancement;
								m_productionSlotButton.UpdateFractionComplete(deltaTime, timeToProduce, true);
								// The instant-production upgrade is removed after it is used once,
								// so only one production benefits from it.
								LevelBase.UnitUpgradeRemove(Type, UpgradesCatalog.UpgradeType.FirstProductionTimeInstant);
								if (m_productionSlotButton.FractionComplete >= 1)
								{
									m_level.PlayerCompletedUnitProduction(m_productionSlotButton);
									CancelProduction();
								}
							}
						}
						if (CanProducePowers)
						{
							// You can't start focusing powers while cancelling a unit
							if (m_productionSlotButton == null)
							{
								m_productionSlotButton = m_level.GetFirstPendingPowerBuildInUnitsBar();
							}
							if (m_productionSlotButton != null)
							{
								m_productionSlotButton.BuildContributor = this;
								PowerType powerType = m_productionSlotButton.PowerType;
								bool quickSpawningActive = LevelBase.UnitUpgradeValue(UnitType.General, UpgradesCatalog.UpgradeType.FirstProductionTimeInstant) > 0;
								// Only the GeneralBuilding gets the General's focus-time
								// enhancement, which works as the same percentage cut used for
								// units.
								float spawnTimeEnhancement = Type == UnitType.GeneralBuilding ? (quickSpawningActive ? 100 : LevelBase.UnitUpgradeValue(UnitType.General, UpgradesCatalog.UpgradeType.ProductionTimeEnhancement)) : 0;
								float timeToProduce = m_level.PowerTuningParameters[powerType].TimeToFocus - (m_level.PowerTuningParameters[powerType].TimeToFocus * spawnTimeEnhancement / 100);
								m_productionSlotButton.UpdateFractionComplete(deltaTime, timeToProduce, true);
								LevelBase.UnitUpgradeRemove(UnitType.General, UpgradesCatalog.UpgradeType.FirstProductionTimeInstant);
								if (m_productionSlotButton.FractionComplete >= 1)
								{
									// Clamped to exactly 1 and released, which leaves the finished
									// power in its slot.
									m_productionSlotButton.FractionComplete = 1;
									CancelProduction();
								}
							}
						}
					}
					StateAction(deltaTime);
					break;
				case LifeCycleState.BeingPackedUp:
					m_scaffoldTimeLeft -= deltaTime;
					if (m_scaffoldTimeLeft <= 0f)
					{
						m_lifeState = LifeCycleState.FinishPackingUp;
					}
					break;
				// Removes the scaffolding and notifies the level. This repeats on each step while
				// the state stays FinishPackingUp.
				case LifeCycleState.FinishPackingUp:
					DisplayScaffolding(false);
					m_level.BuildingPackupEnded(this);
					break;
			}
		}
		
		private void StateAction(float deltaTime)
		{
			// Income accrues continuously: the per-cycle amount scaled by the upgrade percentage
			// and by the fraction of a cycle that has elapsed. With 10 per cycle, a 20 percent
			// bonus, a 0.5 second step and a 5 second cycle, the gain is 10 * 1.2 * 0.1 = 1.2.
			bool isResourceProducing = m_state == State.Idle && ResourceProduced != ResourceType.None;
			if (isResourceProducing && m_level.CanProduceResources)
			{
				float upgradeProductionBonusPercentage = LevelBase.UnitUpgradeValue(Type, UpgradesCatalog.UpgradeType.ProductionEnhancement);
				float gainPerInterval = (HasActiveFlagNeighbour ? m_parameters.ResourceProductionPerCycleFlag : 
					m_parameters.ResourceProductionPerCycleNormal) * (1 + upgradeProductionBonusPercentage / 100);
				gainPerInterval *= deltaTime / m_parameters.ResourceProductionCycleLength;
				m_level.AddResourceAmount(this.Side, ResourceProduced, gainPerInterval);
			}
		}

		/// <summary>
		/// Maps each resource to the building whose acquirement upgrade boosts it. Unmapped
		/// resources get 0.
		/// </summary>
		private static float ResourceAquirementBonus(ResourceType type)
		{
			UnitType unitType = UnitType.None;
			switch (type)
			{
				case ResourceType.Gold: unitType = UnitType.Market; break;
				case ResourceType.Honour: unitType = UnitType.Shrine; break;
				case ResourceType.Iron: unitType = UnitType.Blacksmith; break;
				case ResourceType.Wood: unitType = UnitType.LumberCamp; break;
			}
			return unitType != UnitType.None ? LevelBase.UnitUpgradeValue(unitType, UpgradesCatalog.UpgradeType.ResourceAquirementEnhancement) : 0;
		}
		
		private void ShowResourceParticles(bool show, float speed)
		{
			if (show)
			{
				// The effect is created once and reused. A null prefab means no particles for this
				// type.
				if (m_resourceProductionParticles == null)
				{
					Vector3 offset;
					Transform prefab = BuildingTuningValues.GetBuildingResourceParticlesPrefab(Type, out offset);
					if (prefab != null)
					{
						m_resourceProductionParticles = m_battleField.CreateConstantParticleEffect(Side.Left, Cell.WorldPosition + offset, prefab);
					}
				}
			}
			else if (m_resourceProductionParticles != null)
			{
				m_battleField.RemoveParticleEffect(m_resourceProductionParticles);
				m_resourceProductionParticles.Destroy();
				m_resourceProductionParticles = null;
			}
			if (m_resourceProductionParticles != null)
			{
				m_resourceProductionParticles.Speed = speed;
			}
		}
		
		private void StartDestructionExplosion()
		{
			Vector3 offset;
			Transform prefab = BuildingTuningValues.GetBuildingExplosionPrefab(Type, out offset);
			if (prefab != null)
			{
				m_battleField.CreateOneShotParticleEffect(this.Side, Cell.WorldPosition + offset, prefab, ExplosionDuration, true);
			}
		}
		
		private void SetBuildingModel(Transform prefab)
		{
			m_buildingModel = Instantiate(prefab, m_position, prefab.transform.localRotation) as Transform;
			m_buildingModel.name = Type + " " + ID;
			// A Right-side GeneralBuilding is turned 180 degrees about z.
			if (Type == UnitType.GeneralBuilding && Side == Side.Right)
			{
				 m_buildingModel.Rotate(0, 0, 180);
			}
			m_buildingModel.parent = this.BattleField.BuildingsGroup.transform;
			Shader opaqueShader = Level.BuildingTuningValues.BuildingOpaqueShader;
			if (opaqueShader != null && m_buildingModel.renderer != null)
			{
				// Keeps the renderer's own material so that damage and flash values affect only
				// this building.
				m_buildingMaterial = m_buildingModel.renderer.material;
				m_buildingMaterial.shader = opaqueShader;
				SetShaderVariables(m_buildingMaterial);
			}
		}

		private void DisplayScaffolding(bool showScaffold)
		{
			// Watchtowers never show scaffolding.
			if (!UseScaffolding)
			{
				return;
			}
			if (showScaffold && m_currentScaffoldModel == null)
			{
				// Returns with nothing shown when the type has no scaffold model.
				if (m_origScaffoldModel == null)
				{
					return;
				}
				Transform scaffoldModel = Instantiate(m_origScaffoldModel, m_position, m_origScaffoldModel.transform.localRotation) as Transform;
				if (scaffoldModel != null)
				{
					scaffoldModel.parent = this.BattleField.BuildingsGroup.transform;
					m_currentScaffoldModel = scaffoldModel;
				}
			}
			else if (!showScaffold && m_currentScaffoldModel != null)
			{
				GameObject.Destroy(m_currentScaffoldModel.gameObject);
			}
		}

		public BuildingShape Shape;
		private float m_dyingTimeRemaining;
		private readonly float m_totalHitPoints;
		protected bool m_canBePackedEver = true;
		private UnityEngine.Vector3 m_position;
		private Transform m_buildingModel;
		private Material m_buildingMaterial;
		private Transform m_shadowModel;
		private UILabel m_orphanIconLabel;
		private UILabel m_flagBonusIconLabel;
		private UILabel m_powerBoostIconLabel;
		private TuningParameters m_parameters;
		private Transform m_currentScaffoldModel;
		private Transform m_origScaffoldModel;
		private UnitType[,] m_buildableUnits;
		private State m_state;
		private LifeCycleState m_lifeState;
		private UnitPowerButton m_productionSlotButton;
		/// <summary>
		/// The same countdown is used for both the deploy and the pack-up times.
		/// </summary>
		private float m_scaffoldTimeLeft;
		private float m_lastHealth;
		private bool m_flashing;
		private Level m_level;
		private bool m_canProduceUnits;
		private ConstantParticleEffect m_resourceProductionParticles;
		private BuildingAudioPlayer m_audioPlayer;
		/// <summary>
		/// One slot per damage level, indexed by fire number in FrameStepUpdate.
		/// </summary>
		private readonly Fire[] m_fires = new Fire[BuildingTuningValues.DamageLevelCount];
    }
