/*
 * Represents one soldier figure inside a BattleUnit. It holds the figure's slot placement, its
 * health lifecycle (Alive, then Dying, then Dead), its animation state machine, shadow and buff
 * indicator, and its ranged and contact combat decisions. Initialize must run first, because it
 * builds the state machine and wires the animation event handler. TimeStepUpdate then advances
 * rotation, position blending, death timers and behaviour, and returns DestroyMe once a dead
 * figure's fade has elapsed; FrameStepUpdate copies the computed pose to the Transform and drives
 * the shadow, indicator and dissolve shader. Ranged outcomes are rolled before firing; shooters
 * that aim queue on their target, whose ProcessWaitingRangeAttackers lets one shot carry the
 * rolled outcome and turns the rest into misses, and projectile destroy callbacks then play
 * effects, start deflections or order Die.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Atom
{
    /// <summary>
    /// Added to the z of a projectile's destroyed position before the ranged callbacks raise their
    /// hit, deflect or armour events.
    /// </summary>
    private const float HitIndicatorOffset = -0.12f;
    /// <summary>
    /// Rotation speed handed with deltaTime to MathHelpers.RotateTowards; StartDeflectedProjectile
    /// also reuses it as the span of the random deflection angle, so changing it widens or narrows
    /// deflections too.
    /// </summary>
    public const float DefaultLayer0RotationSpeed = 60;
    public const float DefaultLayer1RotationSpeed = 120;
    /// <summary>
    /// Added to the target y on a ranged hit (twice on a deflect) and subtracted from the z of the
    /// effect position in DieHit.
    /// </summary>
    public const float ProjectileHitRootOffsetY = 0.2f;
    /// <summary>
    /// Used as the ground height of miss and deflection targets, as the dissolve cutoff below which
    /// a Steam-mode figure is deactivated, and as extra margin on the death duration.
    /// </summary>
    public const float ArrowGroundOffset = 0.01f;
    /// <summary>
    /// Default fade length once Dead; Disband replaces it with 2.1.
    /// </summary>
    private const float DeathDuration = 3.5f;

    /// <summary>
    /// Normal is an alias of Alive, so the two compare equal.
    /// </summary>
    public enum Health { Alive, Dying, Dead, Normal = Alive };
    /// <summary>
    /// Idle is the same value as Health.Alive.
    /// </summary>
    public static class State { public const Health Idle = Health.Alive; }
    /// <summary>
    /// Records which indicator prefab is live, so UpdateBuffIndicator only rebuilds it when the
    /// wanted kind changes.
    /// </summary>
    enum BuffType { None, Offensive, Defensive, Bothensive, Debuff };
    
    public readonly int ID;
    public readonly BattleUnit MyUnit;
    /// <summary>
    /// Moved by Die and Dead; TimeStepUpdate and FrameStepUpdate branch on it.
    /// </summary>
    public Health HealthState;   
    /// <summary>
    /// Index passed to BattleUnit.GetAtomSlot; GetFightCandidate groups slots in threes by this
    /// value modulo 3.
    /// </summary>
    public int SlotIndex;
    /// <summary>
    /// Distance along the slot's Direction added to the slot Position to give the jump target.
    /// </summary>
    public float SlotOffset;
    /// <summary>
    /// Set together with OrdersWeaponClass by SetAttackDefendOrdersTarget.
    /// </summary>
    public BattleAction OrdersBattleAction;
    /// <summary>
    /// Also set from a projectile type by SetDieOrdersTarget, and cleared to None by Disband.
    /// </summary>
    public WeaponClass OrdersWeaponClass;
    /// <summary>
    /// Null while not in a contact fight; UpdateBattleState creates a fight or joins the
    /// candidate's existing one.
    /// </summary>
    public AtomFight Fight;
    /// <summary>
    /// Cleared whenever a Fire order is executed.
    /// </summary>
    public bool FirstRangeAttackFire;
    public Vector3 LocalPosition;
    /// <summary>
    /// Set true by Initialize; WantsToFight and fight creation both require it.
    /// </summary>
    public bool CanFight;
    /// <summary>
    /// The shooter whose chosen shot is being resolved against this figure. While it is alive, its
    /// unit is in RangedAttack and that unit's first enemy is this unit, UpdateBehaviour does
    /// nothing else.
    /// </summary>
    public Atom RangeAttacker;
    /// <summary>
    /// Blocks all behaviour while non-null; dropped once the projectile reports Destroyed.
    /// </summary>
    public Projectile IncomingProjectile;
   
    protected const float JumpAnimationSpeed = 2;
    protected const float VariableJumpRotationSpeed = 300;
    /// <summary>
    /// Passed to the state machine's Start at the end of Initialize.
    /// </summary>
    protected int m_initialStateIndex;
    protected bool m_rotateShadow = false;
    /// <summary>
    /// If non-zero when Initialize runs, the model is wrapped in an extra parent and sat at this
    /// offset inside it.
    /// </summary>
    protected Vector3 m_modelOffset = Vector3.zero;
    protected Vector3 m_shadowPositionOffset = Vector3.zero;
    protected Vector3 m_ordersTargetOffset;
    /// <summary>
    /// Target object, offset, damage, callback and outcome are all written by SetFireOrdersTarget
    /// and consumed when the ordered projectile is shot.
    /// </summary>
    protected object m_ordersTargetObject;
    private float m_ordersTargetDamage;
    /// <summary>
    /// ProcessWaitingRangeAttackers compares this against RangedKillCallback and
    /// RangeDeflectCallback to find which queued shooter carries the real outcome.
    /// </summary>
    protected Projectile.DestroyCallback m_ordersProjectileDestroyCallback;
    protected ProjectileOutcome m_ordersProjectileOutcome;
    protected AtomStateMachine m_stateMachine;
    protected float m_rotationSpeedMultiplier = 1f;
    /// <summary>
    /// Added only when the Transform position is written in FrameStepUpdate, never to Position.
    /// </summary>
    protected Vector3 m_positionOffset = Vector3.zero;
    /// <summary>
    /// Either the model itself or the inserted "Model offset" parent; set to null by Destroy, after
    /// which FrameStepUpdate returns at once.
    /// </summary>
    private Transform m_transform;
    /// <summary>
    /// Hips, or the root node as fallback, projected to the ground to place the shadow and buff
    /// indicator.
    /// </summary>
    private Transform m_hipsTransform;
    private Transform m_shadowTransform;
    /// <summary>
    /// Shooters that have aimed at this figure and wait for it to pick which of them lands the
    /// rolled outcome.
    /// </summary>
    private readonly List<Atom> m_waitingRangeAttackers = new List<Atom>();
    /// <summary>
    /// True while this figure has aimed and waits for its target to resolve the queue.
    /// </summary>
    private bool m_waitingForRangeTarget;
    /// <summary>
    /// Set when the chosen queued shot is a deflect; UpdateBehaviour then orders Deflect shortly
    /// before impact.
    /// </summary>
    private bool m_deflectIncomingProjectile;
    /// <summary>
    /// World position computed by UpdatePosition from the unit position and the rotated
    /// LocalPosition.
    /// </summary>
    private Vector3 m_position;
    private float m_rotationSpeed = DefaultLayer0RotationSpeed;
    private float m_wantedLocalRotation;
    private Quaternion m_initialOrientation;
    private Transform m_model;
    /// <summary>
    /// Frame at which Initialize ran; the renderer is re-enabled only on a later update frame.
    /// </summary>
    private int m_firstFrameIndex;
    /// <summary>
    /// Only the shadow renderer follows this flag in EnableRenderer.
    /// </summary>
    private bool m_rendererEnabled;
    /// <summary>
    /// Offset and direction recorded by VariableJump, handed to the state machine by
    /// SetVariableJumpOrderParameters.
    /// </summary>
    private Vector3 m_ordersVariableJumpOffset;
    private bool m_ordersVariableJumpReverse;
    private bool m_inBattlePosition;
    private Transform m_buffIndicator;
    private BuffType m_buffIndicatorType;
    private float m_timeSinceDying;
    private float m_timeSinceDeath;
    private bool m_invulnerable;
    private float m_deathDuration = DeathDuration;
    private float m_fadeSpeedFactor = 1;
    /// <summary>
    /// Opacity captured at Dead or Dying, used as the upper cap of the dissolve fade.
    /// </summary>
    private float m_opacityAtTimeOfDeath;
    private float m_opacityAtTimeOfDying;
    private bool m_deathShaderSwitched;
    /// <summary>
    /// Enemy whose HitPointsRemaining drops by one at this figure's next fire animation event,
    /// after which the reference is cleared.
    /// </summary>
    private Atom m_enemyRangeAtomToReduceHitpointsOn;
    /// <summary>
    /// Set by Disband; suppresses all particle effects in OnAnimationEvent.
    /// </summary>
    private bool m_disbanding;
    /// <summary>
    /// Set by UnitPositionTeleported; UpdateBehaviour waits until the figure has jumped back onto
    /// its slot.
    /// </summary>
    private bool m_jumpToNewUnitPosition;
    private Vector3 m_positionBlendFrom;
    /// <summary>
    /// 1 means no blend; StartPositionBlend sets it to 0 and TimeStepUpdate raises it back to 1.
    /// </summary>
    private float m_positionBlendFactor = 1;

    public abstract bool IsIdle { get; }
    public abstract void SetWalkAnimationSpeedFactor(float speedFactor);

    protected Atom(BattleUnit battleUnit, int id)
    {
        ID = id;
        MyUnit = battleUnit;
    }

    public WeaponClass ContactWeaponClass { get { return MyUnit.Definition.ContactWeaponClass; } }
    public Vector3 ModelOffset { get { return m_modelOffset; } }
    public virtual bool IsCombatIdle { get { return IsIdle; } }
    public virtual bool IsWalkingSlow { get { return IsWalking; } }
    public virtual bool IsWalking { get { return false; } }
    public Vector3 Position { get { return m_position; } }
    public float LocalRotation { get; set; }
    /// <summary>
    /// Converts a world rotation into one relative to the unit by subtracting the unit's rotation.
    /// </summary>
    public float WantedRotation { set { LocalWantedRotation = value - MyUnit.Rotation; } }
    public float RotationSpeed { set { m_rotationSpeed = value; } }
    public Transform Model { get { return m_model; } }
    public Side Side { get { return MyUnit.Side; } }
    public Atom LastAtomKilled { get; set; }
    public bool HasWaitingRangeAttackers { get { return m_waitingRangeAttackers.Count > 0; } }
    public ProjectileType ProjectileType { get; set; }
    public string AnimationName { get { return m_stateMachine.AnimationPlayer.PlayingClipName; } }
    public int HitPointsRemaining { get; set; }
    /// <summary>
    /// True if the figure flag, the unit flag or the level's forced full armour is set; the setter
    /// only touches the figure flag, so setting false cannot clear the other two sources.
    /// </summary>
    public bool IsInvulnerable { get { return m_invulnerable || MyUnit.IsInvulnerable || Level.TheLevel.Force100PercentArmour; } set { m_invulnerable = value; } }

    public float AnimationTime
    {
        get
        {
            return m_stateMachine.AnimationPlayer.PlayingClipTime;
        }
        set
        {
            m_stateMachine.AnimationPlayer.PlayingClipTime = value;
        }
    }

    public float AnimationLength { get { return m_stateMachine.AnimationPlayer.PlayingClipLength; } }
    public int AnimationIndex { get { return m_stateMachine.AnimationPlayer.PlayingClipIndex; } }
    public string[] AllAnimationNames { get { return m_stateMachine.AnimationPlayer.AllClipNames; } }
    public int NumAnimations { get { return m_stateMachine.AnimationPlayer.NumberOfClips; } }

    /// <summary>
    /// Writes _DissolveAmount on every child renderer material that exposes it; materials without
    /// the property are left alone.
    /// </summary>
    protected float ShaderOpacity
    {
        set
        {
            Renderer[] renderers = m_transform.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                if (renderer.material.HasProperty("_DissolveAmount"))
                {
                    renderer.material.SetFloat("_DissolveAmount", value);
                }
            }
        }
    }

    protected virtual float LocalWantedRotation
    {
        set { m_wantedLocalRotation = value; }
    }

    /// <summary>
    /// Captured at Die and Dead as the ceiling for the later fade.
    /// </summary>
    protected virtual float Opacity { get{ return 1;} }
    protected virtual bool IsAiming { get { return false; } }
    public virtual bool IsRangeWeaponEquipped { get { return false; } }
    protected virtual bool CanRangeAttackFromCurrentPosition { get { return true; } }
    /// <summary>
    /// Invulnerable figures can always take an armour hit; cannon shots never; gun shots only
    /// against HeavyArmour; every other weapon class yes.
    /// </summary>
    protected virtual bool CanGetArmourHit(WeaponClass rangedWeaponClass) 
    {
        if (IsInvulnerable)
        {
            return true;
        }

        if (rangedWeaponClass == WeaponClass.Cannon)
        {
            return false;
        }

        if (rangedWeaponClass == WeaponClass.Gun && !MyUnit.HasSkill(SkillType.HeavyArmour))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A figure holding its range weapon cannot deflect; cannon shots never deflect; gun shots only
    /// with Gunshield; every other class can.
    /// </summary>
    private bool CanDeflect(WeaponClass rangedWeaponClass)
    {
        if (IsRangeWeaponEquipped)
        {
            return false;
        }

        if (rangedWeaponClass == WeaponClass.Cannon)
        {
            return false;
        }

        if (rangedWeaponClass == WeaponClass.Gun)
        {
            return MyUnit.HasSkill(SkillType.Gunshield);
        }

        return true;
    }

    private WeaponClass RangedWeaponClass { get { return MyUnit.Definition.RangeWeaponClass; } }

    /// <summary>
    /// Slots come in groups of three facing the same enemy group. Example: slot 4 gives remainder 1
    /// and tries enemy slots 4, 3, then 5; slot 3 tries 4 then 5; slot 5 tries 4 then 3. Null if no
    /// candidate is found.
    /// </summary>
    public static Atom GetFightCandidate(BattleUnit enemyUnit, int slotIndex)
    {
        switch (slotIndex % 3)
        {
            case 0:
                return enemyUnit.GetFightCandidate(slotIndex + 1) ?? enemyUnit.GetFightCandidate(slotIndex + 2);
            case 1:
                return enemyUnit.GetFightCandidate(slotIndex) ?? enemyUnit.GetFightCandidate(slotIndex - 1) ?? enemyUnit.GetFightCandidate(slotIndex + 1);
            case 2:
                return enemyUnit.GetFightCandidate(slotIndex - 1) ?? enemyUnit.GetFightCandidate(slotIndex - 2);
        }
        
        return null;
    }

    public void PlayAnimation(int index)
    {
        m_stateMachine.SoundTuningPlayAnimation(index);
    }
    
    /// <summary>
    /// Die then Dead remove the buff indicator and shadow; the GameObject is then detached and
    /// destroyed, and m_transform is nulled so FrameStepUpdate stops touching it.
    /// </summary>
    public void Destroy()
    {
        Die();
        Dead();
        if (m_transform != null)
        {
            m_transform.parent = null;
            MonoBehaviour.Destroy(m_transform.gameObject);
            m_transform = null;
        }
    }

    /// <summary>
    /// Static units ignore the unit rotation and face 0 or 180 by side. During a blend,
    /// LocalPosition is interpolated from m_positionBlendFrom to the slot Position (SlotOffset not
    /// included); at factor 0.25 it lies a quarter of the way.
    /// </summary>
    public void UpdatePosition()
    {
        float rotation = MyUnit.Rotation;
        
        if (MyUnit.Definition.Static)
        {
            rotation = Side == Side.Left ? 0 : 180;
        }

        if (m_positionBlendFactor < 1)
        {
            LocalPosition = (1 - m_positionBlendFactor) * m_positionBlendFrom + m_positionBlendFactor * BattleUnit.GetAtomSlot(SlotIndex).Position;
        }

        // World position is the unit position plus LocalPosition rotated by the unit's rotation.
        m_position = MyUnit.Position + MathHelpers.Rotate(LocalPosition, rotation);
    }

    /// <summary>
    /// Does nothing while already Dying; otherwise restarts the dying timer and captures the
    /// opacity cap. Called on a Dead figure it moves the state back to Dying.
    /// </summary>
    public void Die()
    {
        if (HealthState != Health.Dying)
        {
            HealthState = Health.Dying;
            DestroyBuffIndicator();
            m_timeSinceDying = 0;
            m_opacityAtTimeOfDying = Opacity;
        }
    }
   
    /// <summary>
    /// Does nothing while already Dead; otherwise removes indicator and shadow and starts the death
    /// timer that TimeStepUpdate compares with m_deathDuration.
    /// </summary>
    public void Dead()
    {
        if (HealthState != Health.Dead)
        {
            HealthState = Health.Dead;
            DestroyBuffIndicator();
            DestroyShadow();
            m_timeSinceDeath = 0;
            m_opacityAtTimeOfDeath = Opacity;
        }
    }
    
    /// <summary>
    /// The &amp;&amp; short-circuits, so FinishedJumpingToSlotPosition (which may itself start a
    /// jump) is only checked when the slot is unchanged and the offset moves by under 0.05; in that
    /// case only the offset is stored.
    /// </summary>
    public void JumpToSlot(int newSlotIndex, float newSlotOffset)
    {
        if (newSlotIndex == SlotIndex && 
            Mathf.Abs(newSlotOffset - SlotOffset) < 0.05 && 
            FinishedJumpingToSlotPosition())
        {
            SlotOffset = newSlotOffset;
            return;
        }

        BattleUnit.AtomSlot slot = BattleUnit.GetAtomSlot(newSlotIndex);
        // The rotation target comes from the new slot; SlotOffset is stored before VariableJump so
        // the jump goes to the offset position.
        LocalWantedRotation = slot.Angle;
        SlotIndex = newSlotIndex;
        SlotOffset = newSlotOffset;
        VariableJump(slot.Position + SlotOffset * slot.Direction);
    }

    public void ResetWantedRotation()
    {
        BattleUnit.AtomSlot slot = BattleUnit.GetAtomSlot(SlotIndex);
        LocalWantedRotation = slot.Angle;
    }

    /// <summary>
    /// Uses the legacy GameObject.active flag; no-op when there is no shadow.
    /// </summary>
    public void EnableShadow(bool enable)
    {
        if (m_shadowTransform != null)
        {
            m_shadowTransform.gameObject.active = enable;
        }
    }

    /// <summary>
    /// While the own unit has free non-monk contact enemies, only non-ranged, non-monk enemies are
    /// accepted; otherwise, while it has free monk contact enemies, only non-ranged ones; otherwise
    /// any enemy.
    /// </summary>
    public bool WantsToFight(Atom enemy)
    {
        if (!CanFight)
        {
            return false;
        }

        if (MyUnit.HasFreeNonMonkContactBattleEnemyAtoms)
        {
            return !enemy.MyUnit.Definition.CanRangeAttack && !Unit.IsMonkBattleUnit(enemy.MyUnit.Type);
        }

        if (MyUnit.HasFreeMonkContactBattleEnemyAtoms)
        {
            return !enemy.MyUnit.Definition.CanRangeAttack;
        }

        return true;
    }

    /// <summary>
    /// Fire clears FirstRangeAttackFire and ThrowTorch switches the ammo to Torch before the state
    /// machine receives the order.
    /// </summary>
    public virtual void ExecuteOrders(Orders orders)
    {
        if (orders == Orders.Fire)
        {
            FirstRangeAttackFire = false;
        }

        if (orders == Orders.ThrowTorch)
        {
            ProjectileType = ProjectileType.Torch;
        }

        m_stateMachine.ExecuteOrders(orders);
    }
    
    /// <summary>
    /// Priority is debuff, then both buffs, then offensive, then defensive, then none. At most one
    /// indicator exists; an existing one is kept if its kind matches and replaced otherwise. It
    /// faces 0 degrees for Right and 180 for Left.
    /// </summary>
    public void UpdateBuffIndicator(bool offensiveBuffActive, bool defensiveBuffActive, bool debuffActive)
    {
        Quaternion rotation = Quaternion.Euler(0, Side == Side.Right ? 0 : 180, 0);

        if (debuffActive)
        {
            if (m_buffIndicator != null && m_buffIndicatorType != BuffType.Debuff)
            {
                DestroyBuffIndicator();
            }

            if (m_buffIndicator == null)
            {
                m_buffIndicator = (Transform)MonoBehaviour.Instantiate(Level.TheLevel.UITuningValues.DebuffIndicator, Vector3.zero, rotation);
                // Queue 1910 draws the indicator just before the shadow, which CreateShadow puts
                // at 1911.
                m_buffIndicator.renderer.material.renderQueue = 1910;
                m_buffIndicatorType = BuffType.Debuff;
            }

            return;
        }

        if (offensiveBuffActive && defensiveBuffActive)
        {
            if (m_buffIndicator != null && m_buffIndicatorType != BuffType.Bothensive)
            {
                DestroyBuffIndicator();
            }

            if (m_buffIndicator == null)
            {
                m_buffIndicator = (Transform)MonoBehaviour.Instantiate(Level.TheLevel.UITuningValues.BothBuffIndicator, Vector3.zero, rotation);
                m_buffIndicator.renderer.material.renderQueue = 1910;
                m_buffIndicatorType = BuffType.Bothensive;
            }

            return;
        }

        if (offensiveBuffActive)
        {
            if (m_buffIndicator != null && m_buffIndicatorType != BuffType.Offensive)
            {
                DestroyBuffIndicator();
            }

            if (m_buffIndicator == null)
            {
                m_buffIndicator = (Transform)MonoBehaviour.Instantiate(Level.TheLevel.UITuningValues.OffensiveBuffIndicator, Vector3.zero, rotation);
                m_buffIndicator.renderer.material.renderQueue = 1910;
                m_buffIndicatorType = BuffType.Offensive;
            }

            return;
        }

        if (defensiveBuffActive)
        {
            if (m_buffIndicator != null && m_buffIndicatorType != BuffType.Defensive)
            {
                DestroyBuffIndicator();
            }

            if (m_buffIndicator == null)
            {
                m_buffIndicator = (Transform)MonoBehaviour.Instantiate(Level.TheLevel.UITuningValues.DefensiveBuffIndicator, Vector3.zero, rotation);
                m_buffIndicator.renderer.material.renderQueue = 1910;
                m_buffIndicatorType = BuffType.Defensive;
            }

            return;
        }

        // No effect active, so any remaining indicator is removed.
        if (m_buffIndicator != null)
        {
            DestroyBuffIndicator();
        }
    }

    /// <summary>
    /// Deactivating first hides the indicator at once, since Unity defers Destroy to the end of the
    /// frame.
    /// </summary>
    private void DestroyBuffIndicator()
    {
        if (m_buffIndicator != null)
        {
            m_buffIndicator.gameObject.active = false;
            MonoBehaviour.Destroy(m_buffIndicator.gameObject);
            m_buffIndicator = null;
        }
    }

    private void DestroyShadow()
    {
        if (m_shadowTransform != null)
        {
            MonoBehaviour.Destroy(m_shadowTransform.gameObject);
            m_shadowTransform = null;
        }
    }
    
    /// <summary>
    /// Applies the pose and visuals for one rendered frame; does nothing after Destroy. Only Alive
    /// figures get their Transform position and yaw written here, so dying and dead figures keep
    /// whatever the animation leaves.
    /// </summary>
    public void FrameStepUpdate()
    {
        if (m_transform == null)
        {
            return;
        }

        // Renderers switched off in Initialize come back on the first update frame after the one
        // Initialize ran in.
        if (!m_rendererEnabled && m_firstFrameIndex < Level.UpdateFrameIndex)
        {
            EnableRenderer(true);
        }

        if (HealthState == Health.Alive)
        {
            m_transform.position = m_position + m_positionOffset;
            // Yaw is the initial model orientation combined with the negated local plus unit
            // rotation.
            m_transform.localRotation = m_initialOrientation * Quaternion.Euler(0, -LocalRotation - MyUnit.Rotation, 0);
        }

        // The shadow point is sampled from the hips before the state machine's frame update and
        // flattened to y = 0.
        Vector3 shadowPosition = m_hipsTransform != null ? m_hipsTransform.position : Position;
        shadowPosition.y = 0;

        m_stateMachine.FrameStepUpdate();

        if (m_shadowTransform != null)
        {
            if (m_rotateShadow)
            {
                // A rotating shadow turns with the body plus 90 degrees (sign by side) and rotates
                // its offset with it.
                Quaternion shadowRotation = m_transform.localRotation * Quaternion.Euler(0, Side == Side.Left ? -90 : 90, 0);
                Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, shadowRotation, Vector3.one);
                m_shadowTransform.position = shadowPosition + matrix.MultiplyPoint(m_shadowPositionOffset);
                m_shadowTransform.localRotation = shadowRotation;
            }
            else
            {
                m_shadowTransform.position = shadowPosition + m_shadowPositionOffset;
            }
        }

        if (m_buffIndicator != null)
        {
            m_buffIndicator.position = shadowPosition;
        }

        // In Steam mode the figure dissolves while Dying, using the state machine's time to state
        // change capped by the opacity at dying, and sits at 0 once Dead; below 0.01 the whole
        // object is deactivated. Disbanding units skip this branch.
        if (LevelBase.RunMode == RunMode.Steam && !MyUnit.IsDisbanding)
        {
            if (HealthState == Health.Dying || HealthState == Health.Dead)
            {
                if (!m_deathShaderSwitched)
                {
                    DoShaderSwitch(true);
                    m_deathShaderSwitched = true;
                }

                float op = HealthState == Health.Dying ? m_stateMachine.TimeToStateChange : 0;
                op = Mathf.Max(0, Mathf.Min(m_opacityAtTimeOfDying, op));
                ShaderOpacity = op;
                if (op < ArrowGroundOffset && m_transform.gameObject.active)
                {
                    m_transform.gameObject.SetActiveRecursively(false);                    
                }
            }
        }
        else if (HealthState == Health.Dead)
        {
            if (!m_deathShaderSwitched)
            {
                DoShaderSwitch(true);
                m_deathShaderSwitched = true;
            }
            ShaderOpacity = Mathf.Max(0, Mathf.Min(m_opacityAtTimeOfDeath, m_fadeSpeedFactor * (m_deathDuration - m_timeSinceDeath)));
        }
    }
        
    /// <summary>
    /// Must run before either update: sets hit points, slot, fight ability and state machine,
    /// places the figure on its slot, optionally wraps the model for an offset, finds the hips,
    /// creates the shadow, wires animation events, starts the initial state and hides the renderer
    /// until a later frame.
    /// </summary>
    public virtual void Initialize(List<AtomAnimation> animationClipInfos, int slotIndex, Transform model)
    {
        HitPointsRemaining = MyUnit.Definition.TuningValues.AtomHitPointCount;

        SlotIndex = slotIndex;
        SlotOffset = 0;
        CanFight = true;
        m_stateMachine = new AtomStateMachine(this, animationClipInfos, MyUnit.Definition.States, MyUnit.Definition.ExecutesSpecialOrders);
        m_transform = model;
        m_model = model;
        m_rotationSpeed = DefaultLayer0RotationSpeed;
        
        if (m_model != null)
        {
            model.name = MyUnit.Type + "_" + ID;
        }

        BattleUnit.AtomSlot slot = BattleUnit.GetAtomSlot(SlotIndex);
        LocalPosition = slot.Position;
        // LocalPosition must be set from the slot before UpdatePosition so m_position is valid for
        // the shadow placement below.
        UpdatePosition();
        LocalRotation = slot.Angle;
        LocalWantedRotation = slot.Angle;

        if (model != null)
        {
            m_initialOrientation = model.transform.localRotation;
        }

        // The wrapper takes the model's old local position, so the world placement is kept;
        // m_transform then points at the wrapper, and FrameStepUpdate moves it while the model
        // sits at the offset inside. The offset's x is multiplied by the Side's integer value,
        // then rotated by Side × 90 degrees.
        if (m_modelOffset != Vector3.zero)
        {
            m_modelOffset.x *= (int)Side;
            GameObject rotationObject = new GameObject("Model offset");
            Vector3 actualPosition = model.localPosition;
            m_transform = rotationObject.transform;
            m_transform.parent = model.parent;
            model.parent = m_transform;
            m_transform.localPosition = actualPosition;
            model.localPosition = MathHelpers.Rotate(m_modelOffset, ((int)Side) * 90);
            model.localRotation = Quaternion.identity;
        }

        if (model != null)
        {
            m_hipsTransform = model.GetHipsNode();
            if (m_hipsTransform == null)
            {
                m_hipsTransform = model.GetRootNode();
            }
        }

        // The shadow is parented beside the figure, not under it, so it does not inherit the
        // figure's rotation.
        if (LevelBase.BlobShadows && MyUnit.Definition.ShadowPrefab != null)
        {
            m_shadowTransform = CreateShadow(MyUnit.Definition.ShadowPrefab, m_transform.parent);
            m_shadowTransform.position = m_position + m_shadowPositionOffset;
        }

        // The handler is attached before Start so it is in place before the first state runs.
        m_stateMachine.AnimationEventHandler = OnAnimationEvent;
        m_stateMachine.Start(m_initialStateIndex);

        EnableRenderer(false);

        m_firstFrameIndex = Level.UpdateFrameIndex;
    }
    
    /// <summary>
    /// Instantiates using the prefab's local position and rotation, then parents the copy.
    /// </summary>
    public static Transform CreateShadow(Transform shadowPrefab, Transform parent)
    {
        Transform shadow = (Transform)MonoBehaviour.Instantiate(shadowPrefab, shadowPrefab.localPosition, shadowPrefab.localRotation);
        shadow.name = "Shadow";
        shadow.renderer.material.renderQueue = 1911;  // Slightly later than buff indicator.
        shadow.parent = parent;
        return shadow;
    }

    /// <summary>
    /// Snaps the figure onto its slot, cancelling any blend and slot offset.
    /// </summary>
    public void ResetLocalPosition()
    {
        BattleUnit.AtomSlot slot = BattleUnit.GetAtomSlot(SlotIndex);
        LocalPosition = slot.Position;
        m_positionBlendFactor = 1;
        SlotOffset = 0;
        LocalWantedRotation = slot.Angle;
        UpdatePosition();
    }

    /// <summary>
    /// Orders Die with no weapon class, shortens the fade to 2.1 s at double speed, suppresses
    /// particle effects and moves straight to Dead.
    /// </summary>
    public void Disband()
    {
        OrdersWeaponClass = WeaponClass.None;
        ExecuteOrders(Orders.Die);
        m_deathDuration = 2.1f;
        m_fadeSpeedFactor = 2;
        m_disbanding = true;
        Die();
        Dead();
    }

    public void SetAttackDefendOrdersTarget(BattleAction action, WeaponClass enemyWeaponClass)
    {
        OrdersBattleAction = action;
        OrdersWeaponClass = enemyWeaponClass;
    }

    /// <summary>
    /// Hands the offset and reverse flag recorded by the last VariableJump to the state machine.
    /// </summary>
    public void SetVariableJumpOrderParameters()
    {
        m_stateMachine.CustomTranslation = m_ordersVariableJumpOffset;
        m_stateMachine.PlayAnimationReversed = m_ordersVariableJumpReverse;
    }

    /// <summary>
    /// Rotation is eased toward the wanted value in every state. The blend rises 0.33 per second,
    /// so from 0 it needs about 3.03 s. Alive figures recompute position only when not idle; Dying
    /// figures count time and still run behaviour and the state machine.
    /// </summary>
    public virtual UpdateResult TimeStepUpdate(float deltaTime)
    {
        LocalRotation = MathHelpers.RotateTowards(LocalRotation, m_wantedLocalRotation, m_rotationSpeed * m_rotationSpeedMultiplier, deltaTime);

        if (m_positionBlendFactor < 1)
        {
            m_positionBlendFactor += 0.33f * deltaTime;
            if (m_positionBlendFactor > 1)
            {
                m_positionBlendFactor = 1;
            }
        }

        if (HealthState == Health.Alive)
        {
            if (!IsIdle)
            {
                UpdatePosition();
            }
        }
        else if (HealthState == Health.Dying)
        {
            m_timeSinceDying += deltaTime;
        }
        else if (HealthState == Health.Dead)
        {
            if (Level.Debugging.DebugRemoveDeadImmediately)
            {
                return UpdateResult.DestroyMe;
            }

            m_stateMachine.TimeStepUpdate(deltaTime);

            m_timeSinceDeath += deltaTime;
            m_timeSinceDying += deltaTime;
            return m_timeSinceDeath > m_deathDuration + ArrowGroundOffset ? UpdateResult.DestroyMe : UpdateResult.KeepMe;
        }

        UpdateBehaviour();
        m_stateMachine.TimeStepUpdate(deltaTime);
        return UpdateResult.KeepMe;
    }

    /// <summary>
    /// Picks the level type's dissolve or normal character shader, with render queue 3000 or 2000
    /// respectively; renderers that already use it, or a null shader, are left unchanged.
    /// </summary>
    protected void DoShaderSwitch(bool toDissolveShader)
    {
        Shader shader = toDissolveShader
            ? LevelTypeHelper.CharacterDissolveShader(Level.TheLevel.LevelType)
            : LevelTypeHelper.CharacterShader(Level.TheLevel.LevelType);
        int renderQueue = toDissolveShader ? 3000 : 2000;

        Renderer[] renderers = m_transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            if (shader != null && shader != renderer.material.shader)
            {
                renderer.material.shader = shader;
                renderer.material.renderQueue = renderQueue;
            }
        }
    }

    /// <summary>
    /// Active means layer 12 with the troop shadow shader; inactive restores layer 0 and the
    /// dissolve shader if the death switch happened, else the normal one. Render queues are not
    /// touched.
    /// </summary>
    public void ActivateShadowRendering(bool activate)
    {
        if (m_transform == null)
        {
            return;
        }

        Shader shader = Level.TroopTuningValues.CharacterShadowShader;
        if (!activate)
        {
            shader = m_deathShaderSwitched
                ? LevelTypeHelper.CharacterDissolveShader(Level.TheLevel.LevelType)
                : LevelTypeHelper.CharacterShader(Level.TheLevel.LevelType);
        }

        m_transform.SetLayerRecursively(activate ? 12 : 0);
        Renderer[] renderers = m_transform.GetComponentsInChildren<Renderer>();
        foreach(Renderer renderer in renderers)
        {
            if (shader != null && shader != renderer.material.shader)
            {
                renderer.material.shader = shader;
            }
        }
    }

    /// <summary>
    /// The offset is measured from the current LocalPosition; a move toward negative x plays the
    /// jump reversed.
    /// </summary>
    public void VariableJump(Vector3 newLocalPosition)
    {
        Vector3 offset = newLocalPosition - LocalPosition;
        m_ordersVariableJumpOffset = offset;
        m_ordersVariableJumpReverse = offset.x < 0;
        ExecuteOrders(Orders.VariableJump);
    }

    public override string ToString()
    {
        return MyUnit.Type + " " + ID;
    }

    #region OnEventCallback

    /// <summary>
    /// Routes animation and projectile events to effects. Disbanding suppresses visuals, but
    /// KillHit still notifies the unit.
    /// </summary>
    protected virtual void OnAnimationEvent(AnimationEventType eventType, Vector3 worldPosition, bool showParticleEffect)
    {
        if (m_disbanding)
        {
            showParticleEffect = false;
        }

        switch (eventType)
        {
            case AnimationEventType.ThrowTorch:
                ThrowTorch(worldPosition);
                break;

            case AnimationEventType.ArmorHit:
                ArmourHit(worldPosition, showParticleEffect);
                break;

            case AnimationEventType.ArrowHit:
            case AnimationEventType.GunHit:
                DieHit(worldPosition, showParticleEffect);
                break;

            case AnimationEventType.KillHit:
                KillHit(worldPosition, showParticleEffect);
                break;

            case AnimationEventType.Clash:
            case AnimationEventType.Deflect:
                Clash(worldPosition, showParticleEffect);
                break;

            case AnimationEventType.FireArrow:
            case AnimationEventType.FireGun:
            case AnimationEventType.ThrowShuriken:
            case AnimationEventType.CannonFire:
                // A fire event takes one hit point from the pending target and clears the
                // reference, so one shot reduces it by exactly one.
                if (m_enemyRangeAtomToReduceHitpointsOn != null &&
                    m_enemyRangeAtomToReduceHitpointsOn.HitPointsRemaining > 0)
                {
                    m_enemyRangeAtomToReduceHitpointsOn.HitPointsRemaining--;
                    m_enemyRangeAtomToReduceHitpointsOn = null;
                }
                break;
        }
    }
    #endregion

    /// <summary>
    /// Plays the clip on animation layer 1, mixed from Hips/Spine down, so only the upper body
    /// deflects over the base animation, at 1.5× speed, with a crossfade.
    /// </summary>
    protected void PlayDeflectAnimation(string clipName, int clipIndex)
    {
        m_stateMachine.AnimationPlayer.EnsureClipIsLoaded(clipIndex);
        AnimationState animationState = m_transform.animation[clipName];
        animationState.AddMixingTransform(m_transform.GetRootNode().Find("Hips/Spine"));
        animationState.layer = 1;
        animationState.speed = 1.5f;
        m_transform.animation.CrossFade(clipName);
    }

    /// <summary>
    /// Uses the target object, offset and damage stored by SetFireOrdersTarget.
    /// </summary>
    protected Projectile ShootOrderedProjectile(ProjectileType projectileType, Vector3 startPosition, ProjectileOutcome projectileOutcome)
    {
        Projectile projectile = MyUnit.BattleField.ShootProjectile(MyUnit, projectileType, startPosition, m_ordersTargetObject, m_ordersTargetOffset, 1, m_ordersTargetDamage, projectileOutcome, 1);
        return projectile;
    }

    /// <summary>
    /// Empty hook run just before a target atom is chosen and attacked.
    /// </summary>
    protected virtual void EquipRangeAttackAmmo(UnitType enemyType)
    {
    }
    
    /// <summary>
    /// Empty hook run before a building is fired at or has a torch thrown at it.
    /// </summary>
    protected virtual void EquipBuildingAttackAmmo()
    {
    }

    /// <summary>
    /// Maps the killing projectile to a weapon class for the die order; types not listed, such as
    /// Torch, give None.
    /// </summary>
    internal void SetDieOrdersTarget(ProjectileType projectileType)
    {
        WeaponClass weaponClass = WeaponClass.None;
        switch (projectileType)
        {
            case ProjectileType.Arrow:
            case ProjectileType.FireArrow:
            case ProjectileType.CrimsonFeathersArrow:
                weaponClass = WeaponClass.Bow;
                break;
            case ProjectileType.Bullet:
                weaponClass = WeaponClass.Gun;
                break;
            case ProjectileType.Cannonball:
                weaponClass = WeaponClass.Cannon;
                break;
            case ProjectileType.Shuriken:
                weaponClass = WeaponClass.Shuriken;
                break;
        }

        OrdersWeaponClass = weaponClass;
    }
    
    private void SetFireOrdersTarget(Vector3 targetOffset, object target, float damage, Projectile.DestroyCallback projectileDestroyCallback, ProjectileOutcome projectileOutcome)
    {
        m_ordersTargetObject = target;
        m_ordersTargetOffset = targetOffset;
        m_ordersTargetDamage = damage;
        m_ordersProjectileDestroyCallback = projectileDestroyCallback;
        m_ordersProjectileOutcome = projectileOutcome;
    }

    /// <summary>
    /// Each throw adds up to ±0.3 in x and z to the stored offset; UpdateContactBuildingAttackState
    /// resets it to zero before every ThrowTorch order, so jitter does not build up.
    /// </summary>
    protected void ThrowTorch(Vector3 startPosition)
    {
        m_ordersTargetOffset += new Vector3(Level.GameStateRandom(-0.3f, 0.3f), 0, Level.GameStateRandom(-0.3f, 0.3f));
        ShootOrderedProjectile(ProjectileType.Torch, startPosition, m_ordersProjectileOutcome);
    }

    private void ArmourHit(Vector3 worldPosition, bool showParticleEffect)
    {
        if (!showParticleEffect)
        {
            return;
        }

        Transform hitArmourPrefab = Level.TroopTuningValues.HitArmourPrefab;
        if (hitArmourPrefab != null)
        {
            MyUnit.BattleField.CreateOneShotParticleEffect(Side, worldPosition, hitArmourPrefab, 2, true);
        }
    }

    /// <summary>
    /// The effect is drawn 0.1 nearer in z; the unit is told of the kill even when no effect is
    /// shown.
    /// </summary>
    private void KillHit(Vector3 worldPosition, bool showParticleEffect)
    {
        if (showParticleEffect)
        {
            Transform hitKillPrefab = Level.TroopTuningValues.HitKillPrefab;
            if (hitKillPrefab != null)
            {
                worldPosition.z -= 0.1f;
                MyUnit.BattleField.CreateOneShotParticleEffect(Side, worldPosition, hitKillPrefab, 2, true);
            }
        }

        MyUnit.OnAtomKill(this);
    }

    /// <summary>
    /// The effect position is moved 0.2 in z; nothing else happens on this event.
    /// </summary>
    private void DieHit(Vector3 worldPosition, bool showParticleEffect)
    {
        if (!showParticleEffect)
        {
            return;
        }

        Transform hitKillPrefab = Level.TroopTuningValues.HitKillPrefab;
        if (hitKillPrefab != null)
        {
            worldPosition.z -= ProjectileHitRootOffsetY;
            MyUnit.BattleField.CreateOneShotParticleEffect(Side, worldPosition, hitKillPrefab, 2, true);
        }
    }

    private void Clash(Vector3 worldPosition, bool showParticleEffect)
    {
        if (!showParticleEffect)
        {
            return;
        }

        Transform swordClashPrefab = Level.TroopTuningValues.SwordClashPrefab;
        if (swordClashPrefab != null)
        {
            MyUnit.BattleField.CreateOneShotParticleEffect(Side, worldPosition, swordClashPrefab, 2, true);
        }
    }

    /// <summary>
    /// Gates run in order: an incoming projectile, an active range attacker, a pending jump back to
    /// the slot, and only then the unit-state handlers.
    /// </summary>
    private void UpdateBehaviour()
    {
        if (IncomingProjectile != null)
        {
            if (IncomingProjectile.Destroyed)
            {
                IncomingProjectile = null;
            }
            else if (m_deflectIncomingProjectile &&
                     IncomingProjectile.TimeToImpact < (1f / (JumpAnimationSpeed * 1.5f)))
            {
                ExecuteOrders(Orders.Deflect);
                m_deflectIncomingProjectile = false;
            }
        }

        if (IncomingProjectile != null)
        {
            return;
        }

        if (RangeAttacker != null)
        {
            if (RangeAttacker.HealthState == Health.Alive && 
                RangeAttacker.MyUnit.CurrentState == BattleUnit.State.RangedAttack &&
                RangeAttacker.MyUnit.Enemies.Count > 0 &&
                RangeAttacker.MyUnit.Enemies[0] == MyUnit)
            {
                return;
            }
            else
            {
                RangeAttacker = null;
            }
        }

        // After a teleport each step re-checks the slot; FinishedJumpingToSlotPosition also starts
        // the jump when idle or walking.
        if (m_jumpToNewUnitPosition)
        {
            if (!FinishedJumpingToSlotPosition())
            {
                return;
            }

            m_jumpToNewUnitPosition = false;
        }

        switch (MyUnit.CurrentState)
        {
            case BattleUnit.State.Wait:
                UpdateWaitState();
                break;

            case BattleUnit.State.Move:
                UpdateMoveState();
                break;

            case BattleUnit.State.Battle:
                UpdateBattleState();
                break;

            case BattleUnit.State.ContactBuildingAttack:
                UpdateContactBuildingAttackState();
                break;

            case BattleUnit.State.RangedAttack:
                UpdateRangeAttackState();
                break;

            case BattleUnit.State.SoundTuning:
                UpdateSoundTuningState();
                break;
        }
    }

    /// <summary>
    /// Range units switch to their range weapon after more than 3 s in the current unit state;
    /// units with range disabled switch back to contact weapons if they have them.
    /// </summary>
    private void UpdateWaitState()
    {
        ProcessWaitingRangeAttackers();
        if (!IsIdle)
        {
            return;
        }

        if (MyUnit.RangeAttackEnabled && MyUnit.TimeSinceLastStateChange > 3 && !IsRangeWeaponEquipped)
        {
            ExecuteOrders(Orders.EquipRangeWeapon);
        }
        else if (!MyUnit.RangeAttackEnabled && IsRangeWeaponEquipped && MyUnit.Definition.CanContactAttack)
        {
            ExecuteOrders(Orders.EquipContactWeapon);
        }
    }

    /// <summary>
    /// As in the wait state but with no delay, and only while walking.
    /// </summary>
    private void UpdateMoveState()
    {
        ProcessWaitingRangeAttackers();
        if (!IsWalking)
        {
            return;
        }

        if (MyUnit.RangeAttackEnabled && !IsRangeWeaponEquipped)
        {
            ExecuteOrders(Orders.EquipRangeWeapon);
        }
        else if (!MyUnit.RangeAttackEnabled && IsRangeWeaponEquipped && MyUnit.Definition.CanContactAttack)
        {
            ExecuteOrders(Orders.EquipContactWeapon);
        }
    }

    /// <summary>
    /// Assumes Enemies[0] is a BuildingUnit. An idle figure throws a torch at a living building for
    /// the definition's per-hit damage; with no enemies it is ordered to Wait.
    /// </summary>
    private void UpdateContactBuildingAttackState()
    {
        ProcessWaitingRangeAttackers();
        if (RangeAttacker != null || IncomingProjectile != null)
        {
            return;
        }

        if (MyUnit.Enemies.Count > 0)
        {
            if (IsIdle)
            {
                BuildingUnit building = MyUnit.Enemies[0] as BuildingUnit;
                if (building.IsAlive)
                {
                    EquipBuildingAttackAmmo();
                    SetFireOrdersTarget(Vector3.zero, building, MyUnit.Definition.TuningValues.BuildingDamagePerHit, null, ProjectileOutcome.HitBuilding);
                    ExecuteOrders(Orders.ThrowTorch);
                }
            }
        }
        else
        {
            ExecuteOrders(Orders.Wait);
        }
    }

    /// <summary>
    /// Aim first, then fire. Buildings are hit at a random height; a figure already waiting only
    /// gives up when its chosen target stops being alive; otherwise a random living atom of an
    /// enemy within MaximumRangeAttackDistance cells on X is attacked.
    /// </summary>
    protected virtual void UpdateRangeAttackState()
    {
        ProcessWaitingRangeAttackers();
        if (RangeAttacker != null || IncomingProjectile != null)
        {
            return;
        }

        if (MyUnit.Enemies.Count > 0)
        {
            if (!IsAiming)
            {
                ExecuteOrders(Orders.Aim);
            }
            else if (CanRangeAttackFromCurrentPosition)
            {
                Unit enemy = MyUnit.Enemies[0];
                if (enemy is BuildingUnit)
                {
                    BuildingUnit building = enemy as BuildingUnit;
                    EquipBuildingAttackAmmo();
                    // Target height is 0.25 plus up to half the building height; a height of 4
                    // gives 0.25 to 2.25.
                    Vector3 targetOffset = new Vector3(0, 0.25f + Level.GameStateRandom() * 0.5f * building.Bounds.size.y, 0);
                    SetFireOrdersTarget(targetOffset, building, MyUnit.Definition.TuningValues.BuildingDamagePerHit, null, ProjectileOutcome.HitBuilding);
                    ExecuteOrders(Orders.Fire);
                }
                else if (m_waitingForRangeTarget)
                {
                    Atom targetAtom = m_ordersTargetObject as Atom;
                    if (targetAtom != null && targetAtom.HealthState != Health.Alive)
                    {
                        m_waitingForRangeTarget = false;
                    }
                }
                else
                {
                    BattleUnit enemyBattleUnit = enemy as BattleUnit;
                    float distance = Mathf.Abs(enemyBattleUnit.Cell.X - MyUnit.Cell.X);
                    if (distance <= MyUnit.MaximumRangeAttackDistance)
                    {
                        int aliveCount = 0;
                        // Room for four; the loop relies on the enemy unit having no more than
                        // four living atoms.
                        Atom[] aliveAtoms = new Atom[4];
                        for (int i = 0; i < enemyBattleUnit.AtomCount; i++)
                        {
                            Atom enemyAtom = enemyBattleUnit.Atoms[i];
                            if (enemyAtom.HealthState == Health.Alive)
                            {
                                aliveAtoms[aliveCount++] = enemyAtom;
                            }
                        }

                        if (aliveCount > 0)
                        {
                            EquipRangeAttackAmmo(enemyBattleUnit.Type);
                            int targetIndex = Level.GameStateRandom(0, aliveCount);
                            Atom targetAtom = aliveAtoms[targetIndex];
                            RangeAttackAtom(targetAtom);
                        }
                    }
                }
            }
        }
        else
        {
            // No enemies: stand down and drop any wait for a target.
            ExecuteOrders(Orders.Wait);
            m_waitingForRangeTarget = false;
        }
    }

    /// <summary>
    /// Within a squared distance of 0.005 (about 0.07) of the slot position plus offset counts as
    /// arrived. Otherwise a jump there is started when idle or walking, and false is returned.
    /// </summary>
    private bool FinishedJumpingToSlotPosition()
    {
        BattleUnit.AtomSlot slot = BattleUnit.GetAtomSlot(SlotIndex);
        Vector3 targetPosition = slot.Position + SlotOffset * slot.Direction;
        float distanceSqr = (LocalPosition - targetPosition).sqrMagnitude;
        if (distanceSqr > 0.005f)
        {
            if (IsIdle || IsWalking)
            {
                VariableJump(targetPosition);
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// Plays against the opposite-side sound tuning unit: adjacent cells (difference 1) or no range
    /// attack mean melee, otherwise Enemies[0] is overwritten with the partner and the range logic
    /// runs.
    /// </summary>
    private void UpdateSoundTuningState()
    {
        BattleUnit rangePartner = (Side == Side.Left ? Level.TheLevel.SoundTuningRightBattleUnit : Level.TheLevel.SoundTuningLeftBattleUnit);
        if (rangePartner == null)
        {
            return;
        }

        int cellDifference = Level.SoundTuning.SoundTuningRightCell - Level.SoundTuning.SoundTuningLeftCell;
        if (cellDifference == 1 || !MyUnit.RangeAttackEnabled)
        {
            UpdateBattleState();
        }
        else
        {
            MyUnit.Enemies[0] = rangePartner;
            UpdateRangeAttackState();
        }
    }

    /// <summary>
    /// An idle, fightless figure holding a range weapon switches to contact weapons if it has them.
    /// Between rounds it returns to combat idle and settles queued shooters.
    /// </summary>
    private void UpdateBattleState()
    {
        if (Fight == null && IsIdle && IsRangeWeaponEquipped && MyUnit.Definition.CanContactAttack)
        {
            ExecuteOrders(Orders.EquipContactWeapon);         
        }

        if (Fight == null || 
            !Fight.RoundInProgress)
        {
            if (IsIdle)
            {
                if (!IsCombatIdle)
                {
                    ExecuteOrders(Orders.CombatWait);
                }
                ProcessWaitingRangeAttackers();
            }
        }

        if (RangeAttacker != null || IncomingProjectile != null)
        {
            return;
        }

        // Only frontline slots start fights, and only while combat idle with enemies present, when
        // the opposite unit is in Battle (or both are sound tuning) and both figures want each
        // other. An enemy already fighting gains this figure as a third atom.
        if (Fight == null && 
            CanFight && 
            MyUnit.Enemies.Count > 0 &&
            IsCombatIdle && 
            BattleUnit.IsFrontlineSlotIndex(SlotIndex))
        {
            BattleUnit enemyBattleUnit = MyUnit.GetEnemyBattleUnit(SlotIndex);
            if (enemyBattleUnit != null)
            {
                if (enemyBattleUnit.CurrentState == BattleUnit.State.Battle ||
                    (MyUnit.CurrentState == BattleUnit.State.SoundTuning && 
                    enemyBattleUnit.CurrentState == MyUnit.CurrentState))
                {
                    Atom enemyFightCandidate = GetFightCandidate(enemyBattleUnit, SlotIndex);

                    bool wantsToFight = enemyFightCandidate != null && WantsToFight(enemyFightCandidate);
                    bool enemyWantsToFight = enemyFightCandidate != null && enemyFightCandidate.WantsToFight(this);

                    if (wantsToFight && enemyWantsToFight)
                    {
                        if (enemyFightCandidate.Fight == null)
                        {
                            MyUnit.BattleField.CreateFight(this, enemyFightCandidate);
                        }
                        else
                        {
                            enemyFightCandidate.Fight.AddThirdAtom(this);
                        }
                    }
                }
            }
        }
    }
        
    /// <summary>
    /// Rolls the outcome, attaches the matching destroy callback (a miss has none and no target
    /// object), and either queues on the enemy when the order is Aim or fires straight away.
    /// </summary>
    private void RangeAttackAtom(Atom enemyAtom)
    {
        Vector3 targetPosition;
        ProjectileOutcome projectileOutcome;
        Orders firingOrder = CalculateRangeAttackOutcome(enemyAtom, out targetPosition, out projectileOutcome);

        Projectile.DestroyCallback callback = null;

        switch (projectileOutcome)
        {
            case ProjectileOutcome.Deflect:
                callback = RangeDeflectCallback;
                break;

            case ProjectileOutcome.HitArmour:
                callback = RangedArmourHitCallback;
                break;

            case ProjectileOutcome.Kill:
                callback = RangedKillCallback;
                break;
        }

        SetFireOrdersTarget(targetPosition, projectileOutcome == ProjectileOutcome.Miss ? null : enemyAtom, 0, callback, projectileOutcome);
        
        if (firingOrder == Orders.Aim)
        {
            m_waitingForRangeTarget = true;
            enemyAtom.AddWaitingRangeAttacker(this);
        }
        else
        {
            m_waitingForRangeTarget = false;
        }

        ExecuteOrders(firingOrder);
    }

    /// <summary>
    /// Decides misfire, miss, deflect, armour hit or kill and the firing order. With sound tuning,
    /// the left side takes its outcome from SoundTuningLeftUnitAction and the right side always
    /// aims. For a hit, targetPosition is passed as the target offset; for a miss it is an absolute
    /// ground point with no target.
    /// </summary>
    protected Orders CalculateRangeAttackOutcome(Atom enemyAtom, out Vector3 targetPosition, out ProjectileOutcome projectileOutcome)
    {
        BattleUnitDefinition.TuningParameters attackParameters = MyUnit.Definition.TuningValues;
        BattleUnitDefinition.TuningParameters defendParameters = enemyAtom.MyUnit.Definition.TuningValues;

        bool soundTuningHit = false;
        bool soundTuningDeflect = false;
        bool soundTuningArmour = false;
        bool soundTuningKill = false;
        bool soundTuning = Level.SoundTuning != null && MyUnit.Side == Side.Right;

        if (MyUnit.Side == Side.Left && Level.SoundTuning != null)
        {
            switch (Level.SoundTuning.SoundTuningLeftUnitAction)
            {
                case BattleAction.Armour:
                    soundTuningArmour = true;
                    break;
                case BattleAction.Kill:
                    soundTuningKill = true;
                    break;
                case BattleAction.Parry:
                    soundTuningDeflect = true;
                    break;
            }

            soundTuningHit = soundTuningDeflect || soundTuningKill || soundTuningArmour;
        }

        projectileOutcome = ProjectileOutcome.Miss;
        targetPosition = Vector3.zero;
        m_enemyRangeAtomToReduceHitpointsOn = null;

        Orders firingOrder;

        // The setting is a percent but never below 10%: 5 gives 0.1, 20 gives 0.2.
        float misfireChancePercent = Mathf.Max(0.1f, Level.TheLevel.GunMisfireChancePercent / 100f);

        bool checkForMisfire = MyUnit.Definition.CanMisfire && !MyUnit.HasSkill(SkillType.Wheellocks);
        if (checkForMisfire && Level.GameStateRandom() < misfireChancePercent && Level.SoundTuning == null)
        {
            firingOrder = Orders.Misfire;
        }
        else 
        {
            bool suppressAim = true;
            bool hit = Level.SoundTuning != null ? soundTuningHit : (Level.GameStateRandom() < GetRangeAttackChance(this, enemyAtom, attackParameters));

            if (hit)
            {
                targetPosition.y += ProjectileHitRootOffsetY;

                // A deflect aims 0.4 sideways by the enemy's side and 0.4 up in total.
                bool deflect = Level.SoundTuning != null ? soundTuningDeflect : (enemyAtom.CanDeflect(RangedWeaponClass) && Level.GameStateRandom() < GetRangeDeflectChance(this, enemyAtom, defendParameters));
                if (deflect)
                {
                    targetPosition.x += ((float)enemyAtom.Side) * 0.4f;
                    targetPosition.y += ProjectileHitRootOffsetY;
                    projectileOutcome = ProjectileOutcome.Deflect;
                    suppressAim = false;
                }
                else
                {
                    bool armourHit = Level.SoundTuning != null ? soundTuningArmour : (enemyAtom.CanGetArmourHit(RangedWeaponClass) && Level.GameStateRandom() < GetRangeHitArmourChance(this, enemyAtom, defendParameters, RangedWeaponClass));
                    bool targetMissed = false;
                    
                    // An unarmoured hit on a figure with more than one hit point is not a kill:
                    // guns and cannons turn it into a miss, other weapons into an armour hit.
                    // Either way the fire event takes one hit point. Example: an arrow vs 2 HP
                    // shows an armour hit and leaves 1 HP; the next unarmoured hit kills.
                    if (!armourHit)
                    {
                        m_enemyRangeAtomToReduceHitpointsOn = enemyAtom;
                        if (enemyAtom.HitPointsRemaining > 1)
                        {
                            if (RangedWeaponClass == WeaponClass.Cannon || RangedWeaponClass == WeaponClass.Gun)
                            {
                                targetMissed = true;
                            }
                            else
                            {
                                armourHit = true;
                            }
                        }
                    }

                    if (targetMissed)
                    {
                        targetPosition = GetMissPosition(this, enemyAtom);
                    }
                    else if (armourHit)
                    {
                        projectileOutcome = ProjectileOutcome.HitArmour;
                    }
                    else
                    {
                        projectileOutcome = ProjectileOutcome.Kill;
                        suppressAim = false;
                    }
                }
            }
            else
            {
                targetPosition = GetMissPosition(this, enemyAtom);
            }

            // Only deflects and kills aim and queue on the target; misses and armour hits fire
            // immediately.
            firingOrder = suppressAim ? Orders.Fire : Orders.Aim;
        }

        if (soundTuning)
        {
            firingOrder = Orders.Aim;
        }

        return firingOrder;
    }

    /// <summary>
    /// Cannons always miss invulnerable figures, and matchlocks do unless the defender has
    /// HeavyArmour. Buffs scale the miss chance: hit 0.6 gives miss 0.4; a reduction of 0.5 gives
    /// 0.2, so hit 0.8. A melee-flagged buff also divides by FocusBuffIncreaseFactor.
    /// </summary>
    private static float GetRangeAttackChance(Atom attacker, Atom defender, BattleUnitDefinition.TuningParameters attackParameters)
    {
        if (Unit.IsCannonBattleUnit(attacker.MyUnit.Type) && defender.IsInvulnerable)
        {
            return 0;
        }

        if (Unit.IsMatchlockBattleUnit(attacker.MyUnit.Type) && 
            defender.IsInvulnerable && !defender.MyUnit.HasSkill(SkillType.HeavyArmour))
        {
            return 0;
        }
       
        float hitChance = attackParameters.RangeAttackHitChance;
        if (hitChance == 0)
        {
            return 0;
        }

        float missChance = 1 - hitChance;

        bool melee;
        if (attacker.MyUnit.IsBuffed(SkillType.Taiko, out melee))
        {
            missChance *= Level.SkillTuningParameters.AttackMissChanceReduction / (melee ? Level.SkillTuningParameters.FocusBuffIncreaseFactor : 1);
        }

        if (attacker.MyUnit.IsBuffed(SkillType.RangeAttackBuff, out melee))
        {
            missChance *= Level.SkillTuningParameters.RangeAttackMissChanceReduction / (melee ? Level.SkillTuningParameters.FocusBuffIncreaseFactor : 1);
        }

        return 1 - missChance;
    }

    /// <summary>
    /// Invulnerable defenders always take the armour hit. Powers and skills multiply the chance:
    /// 0.5 with a PiercingArrows factor of 0.5 becomes 0.25.
    /// </summary>
    private static float GetRangeHitArmourChance(Atom attacker, Atom defender, BattleUnitDefinition.TuningParameters defendParameters, WeaponClass rangedWeaponClass)
    {
        if (defender.IsInvulnerable)
        {
            return 1;
        }

        float hitArmourChance = defendParameters.DefendArmourHitChance;

        if (attacker.MyUnit.ActivePower == PowerType.SlayThemAll ||
            attacker.MyUnit.ActivePower == PowerType.ButcherThemAll)
        {
            hitArmourChance *= Level.TheLevel.PowerTuningParameters[attacker.MyUnit.ActivePower].Value;
        }

        if (attacker.MyUnit.HasSkill(SkillType.PiercingArrows))
        {
            hitArmourChance *= Level.SkillTuningParameters.PiercingArrowsArmourMissChanceReductionFactor;
        }

        if (rangedWeaponClass == WeaponClass.Gun && defender.MyUnit.HasSkill(SkillType.HeavyArmour))
        {
            hitArmourChance *= Level.SkillTuningParameters.HeavyArmourHitReductionFactor;
        }

        return hitArmourChance;
    }

    /// <summary>
    /// Starts from the defender's deflect chance, scaled by the attacker's power, then the
    /// defender's buff shrinks its miss chance as in GetRangeAttackChance.
    /// </summary>
    private static float GetRangeDeflectChance(Atom attacker, Atom defender, BattleUnitDefinition.TuningParameters defendParameters)
    {
        float deflectChance = defendParameters.RangeDefendDeflectChance;
        if (deflectChance == 0)
        {
            return 0;
        }

        if (attacker.MyUnit.ActivePower == PowerType.SlayThemAll ||
            attacker.MyUnit.ActivePower == PowerType.ButcherThemAll)
        {
            deflectChance *= Level.TheLevel.PowerTuningParameters[attacker.MyUnit.ActivePower].Value;
        }

        float missChance = 1 - deflectChance;

        bool melee;
        if (defender.MyUnit.IsBuffed(SkillType.RangeDefendBuff, out melee))
        {
            missChance *= Level.SkillTuningParameters.RangeDefendMissChanceReduction / (melee ? Level.SkillTuningParameters.FocusBuffIncreaseFactor : 1);
        }

        return 1 - missChance;
    }

    /// <summary>
    /// Lands 0.5 to 1.5 past the target on x, opposite the target's side sign, at ground height,
    /// with z spread of ±0.1 per cell between shooter and target; 3 cells apart gives up to ±0.3.
    /// </summary>
    private static Vector3 GetMissPosition(Atom shooter, Atom target)
    {
        Vector3 offset = new Vector3((Level.GameStateRandom() + 0.5f) * -((int)target.Side), ArrowGroundOffset, (2 * Level.GameStateRandom() - 1) * 0.1f * Mathf.Abs(shooter.MyUnit.Cell.X - target.MyUnit.Cell.X));
        Vector3 targetPosition = target.Position + offset;
        return targetPosition;
    }

    /// <summary>
    /// Shows the armour-hit effect at the impact point and sends the projectile glancing off.
    /// </summary>
    public static void RangedArmourHitCallback(Projectile projectile, object target)
    {
        Atom hitAtom = target as Atom;

        Vector3 damagePosition = projectile.DestroyedPosition;
        damagePosition.z += HitIndicatorOffset;
        hitAtom.OnAnimationEvent(AnimationEventType.ArmorHit, damagePosition, true);
        StartDeflectedProjectile(projectile, hitAtom);
    }

    /// <summary>
    /// Shows the deflect clash effect and sends the projectile glancing off.
    /// </summary>
    private static void RangeDeflectCallback(Projectile projectile, object target)
    {
        Atom hitAtom = target as Atom;

        Vector3 damagePosition = projectile.DestroyedPosition;
        damagePosition.z += HitIndicatorOffset;
        hitAtom.OnAnimationEvent(AnimationEventType.Deflect, damagePosition, true);
        StartDeflectedProjectile(projectile, hitAtom);
    }

    /// <summary>
    /// Invulnerable targets treat the kill as an armour hit, except cannonballs, which simply end.
    /// Otherwise the hit effect plays, bullets using GunHit and others ArrowHit, and Die is ordered
    /// unless the figure is already Dying.
    /// </summary>
    public static void RangedKillCallback(Projectile projectile, object target)
    {
        Atom hitAtom = target as Atom;
        if (hitAtom.IsInvulnerable)
        {
            if (projectile.Type != ProjectileType.Cannonball)
            {
                RangedArmourHitCallback(projectile, target);
            }
            return;
        }
        
        Vector3 damagePosition = projectile.DestroyedPosition;
        damagePosition.z += HitIndicatorOffset;
        hitAtom.OnAnimationEvent(projectile.Type == ProjectileType.Bullet ? AnimationEventType.GunHit : AnimationEventType.ArrowHit, damagePosition, true);

        if (hitAtom.HealthState != Health.Dying)
        {
            hitAtom.SetDieOrdersTarget(projectile.Type);
            hitAtom.ExecuteOrders(Orders.Die);
        }
    }

    /// <summary>
    /// Picks an angle of 25 to 85 degrees with random sign, then a ground target 1.5 to 2 away on x
    /// (sign by side) and 1 to 2 on z. Fire and crimson arrows continue as plain arrows, with no
    /// owner, target or damage, as a miss.
    /// </summary>
    private static void StartDeflectedProjectile(Projectile previousProjectile, Atom targetAtom)
    {
        float deviationAngle = (25 + DefaultLayer0RotationSpeed * Level.GameStateRandom()) * Mathf.Deg2Rad;

        if (Level.GameStateRandom() < 0.5f)
        {
            deviationAngle = -deviationAngle;
        }

        Vector3 deviation = new Vector3((targetAtom.Side == Side.Left ? -1 : 1) * (1.5f + 0.5f * Level.GameStateRandom()) * Mathf.Cos(deviationAngle), 0, (1f + Level.GameStateRandom()) * Mathf.Sin(deviationAngle));
        Vector3 deflectionTarget = previousProjectile.DestroyedPosition + deviation;
        deflectionTarget.y = ArrowGroundOffset;

        ProjectileType projectileType = previousProjectile.Type == ProjectileType.FireArrow ||
                                        previousProjectile.Type == ProjectileType.CrimsonFeathersArrow ? ProjectileType.Arrow : previousProjectile.Type;
        targetAtom.MyUnit.BattleField.ShootProjectile(null, projectileType, previousProjectile.DestroyedPosition, null, deflectionTarget, 1, 0, ProjectileOutcome.Miss, 1);
    }

    private void AddWaitingRangeAttacker(Atom attacker)
    {
        m_waitingRangeAttackers.Add(attacker);
    }

    /// <summary>
    /// Sorts queued shooters by their unit's cell X, lowest first.
    /// </summary>
    private static int AttackerComparer(Atom left, Atom right)
    {
        if (left.MyUnit.Cell.X > right.MyUnit.Cell.X)
        {
            return 1;
        }

        if (left.MyUnit.Cell.X < right.MyUnit.Cell.X)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// First drops shooters that are dead, no longer waiting, or now aiming at another unit. If
    /// none remain, or a shot is already being resolved, it returns.
    /// </summary>
    private void ProcessWaitingRangeAttackers()
    {
        if (HealthState != Health.Alive)
        {
            return;
        }

        // Clear out invalid attackers.
        int index = 0;
        while (index < m_waitingRangeAttackers.Count)
        {
            Atom attacker = m_waitingRangeAttackers[index];
            
            // Remove attacker if it's dead or intends to attack something else.
            if (attacker.HealthState != Health.Alive || 
                !attacker.m_waitingForRangeTarget ||
                attacker.MyUnit.Enemies.Count == 0 ||
                attacker.MyUnit.Enemies[0] != MyUnit)
            {
                m_waitingRangeAttackers.RemoveAt(index);
            }
            else
            {
                index++;
            }
        }

        if (m_waitingRangeAttackers.Count == 0)
        {
            return;
        }

        if (RangeAttacker != null || IncomingProjectile != null)
        {
            // Already resolving callback for shot fired. Ignore the new waiting attackers.
            return;
        }
        
        // After sorting, a Left figure takes the lowest-X shooter carrying a kill, else the first
        // one; a Right figure takes the highest-X one, else the last.
        m_waitingRangeAttackers.Sort(AttackerComparer);

        // First, check for a Kill Projectile
        if (Side == Side.Left)
        {
            RangeAttacker = m_waitingRangeAttackers.Find(delegate(Atom t) { return t.m_ordersProjectileDestroyCallback == RangedKillCallback; });
            if (RangeAttacker == null)
            {
                RangeAttacker = m_waitingRangeAttackers[0];
            }
        }
        else
        {
            RangeAttacker = m_waitingRangeAttackers.FindLast(delegate(Atom t) { return t.m_ordersProjectileDestroyCallback == RangedKillCallback; });
            if (RangeAttacker == null)
            {
                RangeAttacker = m_waitingRangeAttackers[m_waitingRangeAttackers.Count - 1];
            }
        }

        Atom kill = RangeAttacker;
        
        // All queued shooters fire now; every one but the chosen is retargeted to a plain miss
        // beside this figure.
        foreach (Atom attacker in m_waitingRangeAttackers)
        {
            if (attacker != kill)
            {
                attacker.SetFireOrdersTarget(GetMissPosition(attacker, this), null, 0, null, ProjectileOutcome.Miss);
            }
            attacker.m_waitingForRangeTarget = false;
            attacker.ExecuteOrders(Orders.Fire);
        }

        m_waitingRangeAttackers.Clear();
        // A chosen deflect shot arms the timed Deflect order in UpdateBehaviour.
        m_deflectIncomingProjectile = kill.m_ordersProjectileDestroyCallback == RangeDeflectCallback;
        IncomingProjectile = null;
    }

    /// <summary>
    /// Only the shadow renderer is toggled; the flag lets FrameStepUpdate re-enable it once.
    /// </summary>
    private void EnableRenderer(bool enabled)
    {
        if (m_shadowTransform != null)
        {
            m_shadowTransform.renderer.enabled = enabled;
        }

        m_rendererEnabled = enabled;
    }
    
    #region Cloning functions
    /// <summary>
    /// Copies rotation, slot and local position, then recomputes world position; SlotOffset and
    /// blend state are not copied.
    /// </summary>
    public void Clone(Atom atom)
    {
        LocalRotation = atom.LocalRotation;
        LocalPosition = atom.LocalPosition;
        SlotIndex = atom.SlotIndex;
        m_wantedLocalRotation = atom.m_wantedLocalRotation;
        m_inBattlePosition = atom.m_inBattlePosition;
        UpdatePosition();
    }
    #endregion
    
    /// <summary>
    /// Drops the wait; the target's next ProcessWaitingRangeAttackers removes this figure from its
    /// queue.
    /// </summary>
    public virtual void RangeAttackTargetChanged()
    {
        m_waitingForRangeTarget = false;
    }

    /// <summary>
    /// Makes UpdateBehaviour hold other work until the figure reaches its slot again.
    /// </summary>
    public void UnitPositionTeleported()
    {
        m_jumpToNewUnitPosition = true;
    }

    /// <summary>
    /// Living figures start a blend from their current local position toward the slot position,
    /// taking about 3 s.
    /// </summary>
    public void StartPositionBlend()
    {
        if (HealthState == Health.Alive)
        {
            m_positionBlendFrom = LocalPosition;
            m_positionBlendFactor = 0;
        }
    }

    public void StopPositionBlend()
    {
        m_positionBlendFactor = 1;
    }

    /// <summary>
    /// Rotating the blend start as well keeps an active blend consistent when the unit turns.
    /// </summary>
    public void RotateLocalPosition(float deltaAngle)
    {
        MathHelpers.Rotate(ref LocalPosition, deltaAngle);
        if (m_positionBlendFactor < 1)
        {
            MathHelpers.Rotate(ref m_positionBlendFrom, deltaAngle);
        }
    }
}
