using System.Collections.Generic;

using UnityEngine;

// Atom for Watchtower buildings; very simple; only fires ranged weapon occasionally when new enemy comes to sight.
internal class WatchtowerAtom : Atom
{
	private static int m_idleStateIndex;
	private static int m_aimStateIndex;
	private static int m_startAimStateIndex;
	private static int m_fireStateIndex;

	// Public interface and overrides

	public WatchtowerAtom(BattleUnit battleUnit, int id) : base(battleUnit, id)
	{
		m_initialStateIndex = m_idleStateIndex;
	}

	public override bool IsIdle
	{
		get { return true; }
	}

	protected override bool IsAiming
	{
		get { return m_stateMachine.CurrentStateIndex == m_aimStateIndex; }
	}

	public override bool IsRangeWeaponEquipped
	{
		get { return true; }
	}

	protected override float LocalWantedRotation
	{
		set { } // This unit has no rotation.
	}

	/// <summary>
	/// Sets the static state indices shared by every WatchtowerAtom. It must run before any
	/// instance is constructed, or the constructor reads the default 0 as the idle index.
	/// </summary>
	public static List<AtomStateMachine.State> CollectStates()
	{
		AtomStateCreationHelper stateHelper = new AtomStateCreationHelper();
		m_idleStateIndex = stateHelper.AddState("Watchtower idle", -1, 0.0f, true, Orders.Wait, Orders.CombatWait);  // infinite time idle state when no orders has been set
		m_startAimStateIndex = stateHelper.AddState("Watchtower start aim", 2.0f, Orders.None);
		m_aimStateIndex = stateHelper.AddState("Watchtower aim", -1, 0.0f, true, Orders.Aim);
		m_fireStateIndex = stateHelper.AddState("Watchtower fire", 2.0f, Orders.Fire);

		stateHelper.AddTransition(m_idleStateIndex, m_idleStateIndex, Orders.None);	// We stay in idle state if no new orders
		// A Fire order received while idle does not shoot. It goes through start aim and aim
		// first, and a later Fire order shoots.
		stateHelper.AddTransition(m_idleStateIndex, new AtomStateMachine.TransitionDecider(StartAim), Orders.Aim); 
		stateHelper.AddTransition(m_idleStateIndex, new AtomStateMachine.TransitionDecider(StartAim), Orders.Fire); 

		stateHelper.AddTransition(m_startAimStateIndex, m_aimStateIndex, Orders.None);

		stateHelper.AddTransition(m_aimStateIndex, m_aimStateIndex, Orders.None); // We stay in aiming state indefinitely
		stateHelper.AddTransition(m_aimStateIndex, m_idleStateIndex, Orders.Wait); // Get back to idle if wait order comes
		stateHelper.AddTransition(m_aimStateIndex, m_idleStateIndex, Orders.CombatWait); // Get back to idle if wait order comes
		stateHelper.AddTransition(m_aimStateIndex, new AtomStateMachine.TransitionDecider(FireExecutor), Orders.Fire);

		// After each shot the tower returns to idle, so every further shot needs a new Aim or Fire
		// order.
		stateHelper.AddTransition(m_fireStateIndex, m_idleStateIndex, Orders.None); 

		return stateHelper.States;
	}

	protected override bool CanGetArmourHit(WeaponClass rangedWeaponClass)
	{
		// Not taking armour hits when walking or idle changing rotation as this unit has no rotation
		return false;
	}

	public override UpdateResult TimeStepUpdate(float deltaTime)
	{
		// A destroyed tower stops running its state machine and reports AtomStucking.
		return MyUnit.Destroyed ? UpdateResult.AtomStucking : base.TimeStepUpdate(deltaTime);
	}

	public override void ExecuteOrders(Orders orders)
	{
		// These orders are dropped so they never reach the state machine.
		if (orders == Orders.VariableJump || orders == Orders.Cheer || orders == Orders.Die)
		{
			return;
		}
		base.ExecuteOrders(orders);
	}

	public override void SetWalkAnimationSpeedFactor(float speedFactor)
	{
	}

	// State transition deciders

	private static int StartAim(Atom atom)
	{
		((WatchtowerBattleUnit)atom.MyUnit).AimStarted();
		return m_startAimStateIndex;
	}

	private static int FireExecutor(Atom atom)
	{
		ProjectileType usedProjectileType = ((WatchtowerAtom)atom).FireProjectile();
		((WatchtowerBattleUnit)atom.MyUnit).ProjectileFired(usedProjectileType);
		return m_fireStateIndex;
	}

	// Internal methods

	private ProjectileType FireProjectile()
	{
		Vector3 position = Position;
		position.y += 1.5f;
		// The Count check keeps the index from failing on an empty enemy list. Fire arrows are
		// used only when the first enemy is a building.
		bool specialProjectileAvailable = MyUnit.Enemies.Count > 0 &&
										  MyUnit.Enemies[0] is BuildingUnit;
		ProjectileType projectileType = specialProjectileAvailable ? ProjectileType.FireArrow : ProjectileType.Arrow;

		Projectile projectile = ShootOrderedProjectile(projectileType, position, m_ordersProjectileOutcome);
		projectile.OnDestroy += m_ordersProjectileDestroyCallback;
		return projectileType;
	}
}
