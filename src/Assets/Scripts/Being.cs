/*
 * Drives the shared movement and task behavior of creatures on the board as small per-frame state
 * machines. Four substate fields track progress through using an object, dropping a carried item,
 * interacting with a cell and fighting, and the drop-item field also tracks the wander phases.
 * Each update moves the root toward a target and, once within one frame's step plus a tolerance,
 * advances the substate, usually to a JustArrived value. Carrying flows from CarryAndDrop through
 * BeingUpdate_DropItem to DropCarriedItemNow, while SetToIdle resets the substates and targets
 * between tasks. OnDestroy tries to force-drop any carried item unless the scene is changing or
 * the game is shutting down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Being : DrawnObject
{
    /// <summary>
    /// Distances are in world units. The route tolerance is added to one frame's step when checking
    /// arrival at an action target, and the attack tolerance is how close the being must get to its
    /// chosen attack point.
    /// </summary>
    protected const float k_routeTargetDistanceTolerance = 0.4f;
    protected const float k_attackPositionTolerance = 0.5f;
    /// <summary>
    /// The vertical attack offset is bounded by a third of the horizontal range. Wandering near
    /// home happens on 75% of eligible picks, within ±3 units on each axis of the home object.
    /// </summary>
    protected const float k_attackPositionYRangeOfX = 0.33f;
    protected const float k_chanceOfWanderNearHome = 0.75f;
    protected const float k_wanderNearHomeRadius = 3f;

    /// <summary>
    /// SetToIdle puts all four of these substates back to NONE.
    /// </summary>
    protected BeingSubState_UseObjectStateID BeingSubState_UseObjectState;
    protected BeingSubState_DropItemID BeingSubState_DropItemState;
    protected BeingSubState_InteractWithCellID BeingSubState_InteractingWithCellState;
    protected BeingSubstate_InBattleID BeingSubstate_InBattleState;

    public AutonomyLevelID AutonomyLevel;

    /// <summary>
    /// Constructed with the range 1.5 to 3. It is reset whenever the being goes idle or starts
    /// pausing to think, and it is polled through Done.
    /// </summary>
    protected Timer m_idleTimer = new Timer( new RangeF( 1.5f, 3f ) );
    protected DrawnObject m_carryObject;
    /// <summary>
    /// Destination cell for a drop. It is also the cell passed to BeDroppedFromCarry, so it must be
    /// set before DropCarriedItemNow runs.
    /// </summary>
    protected MetaCell m_metaCellToTravelTo;
    /// <summary>
    /// Only wandering uses this.
    /// </summary>
    protected Vector2 m_travelDestination = Vector2.zero;
    protected Cell m_targetCell;
    protected DrawnObject m_actionTarget;
    protected Timer m_usageTimer = new Timer();
    protected DrawnObject m_beingHomeObject;
    /// <summary>
    /// Stays two units to the left of the target until ChooseDesiredAttackPosition picks a random
    /// offset.
    /// </summary>
    protected Vector2 m_attackPositionOffsetFromTarget = new Vector2( -2f, 0f );
    public Component_MonsterHome HomeCurrentlyInside;
    private Component_RotatesWithMovement FlipController;

    /// <summary>
    /// Yields null when Definition is not a BeingDefinition, so the speed lookups below assume a
    /// being-type definition.
    /// </summary>
    private BeingDefinition BeingDef { get { return Definition as BeingDefinition; } }
    public DrawnObject ActionTarget { get { return m_actionTarget; } }

    /// <summary>
    /// Returns true when the current action target should be abandoned. That happens when there is
    /// no target, when its GameObject is already destroyed (Unity's null check), or when an
    /// exhaustible harvest target is matching or reserved for a match.
    /// </summary>
    protected bool BadActionTarget()
    {
        if( m_actionTarget == null )
        {
            return true;
        }

        if( m_actionTarget.gameObject == null ) // this happens if match smashed the object while being
        {
            return true;
        }

        // sometimes the action target gets matched mid flight, in which case we should abort
        // in the event of being possessed by an exhaustible Harvest type target, check that it's not matching or claimed for match
        if( m_actionTarget.Definition.HarvestIsExhaustible )
        {
            if( m_actionTarget.State == MatchStateID.Matching || m_actionTarget.State == MatchStateID.ReservedForMatch )
            {
                return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// The flip helpers do nothing when the component is absent, so beings without one can call
    /// them freely.
    /// </summary>
    public void DisableFlipController()
    {
        if( FlipController == null )
        {
            return;
        }

        FlipController.Enabled = false;
    }

    public void EnableFlipController()
    {
        if( FlipController == null )
        {
            return;
        }

        FlipController.Enabled = true;
    }
    
    /// <summary>
    /// A null or unverified target is ignored, and any previous flip target stays in place.
    /// </summary>
    public void SetFlipTarget( DrawnObject target )
    {
        if( target == null )
        {
            return;
        }
        if( !target.Verify() )
        {
            return;
        }
		
        if( FlipController != null ) FlipController.FlipTarget = target;
    }

    public void ClearFlipTarget()
    {
        if( FlipController != null ) FlipController.FlipTarget = null;
    }

    protected override void Awake()
    {
        FlipController = GetComponent<Component_RotatesWithMovement>();

        // be sure to call Awake last, because we may rely on the derived class being fully
        // instantiated before Awake is called on this class.
        base.Awake();
    }

    /// <summary>
    /// Start and the overrides that follow up to DoubleTapped only forward to the base class.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }

    public override void MainInitialization()
    {
        // The guard means a second call after initialization does not rerun the base setup.
        if( !m_initialized )
        {
            base.MainInitialization();
        }
    }

    protected override void Update() 
    {
        // be sure to call Update last, because we may rely on the derived class being fully
        // instantiated before Update is called on this class.
        base.Update();
    }
    
    public override void Select()
    {
        base.Select();
    }
    
    public override void Deselect()
    {
        base.Deselect();
    }

    protected override void DieFromNoHP()
    {
        base.DieFromNoHP();
    }

    public override string GetDescriptionForInfoBar()
    {
        return base.GetDescriptionForInfoBar();
    }

    public override void DestroyDrawnObject( DeathReasonID deathReason )
    {
        base.DestroyDrawnObject( deathReason );
    }

    public override bool ShouldSave()
    {
        return base.ShouldSave();
    }

    protected override bool CanBringHome()
    {
        return base.CanBringHome();
    }

    public override bool TryClaimForMatch( DrawnObject requesterToIgnore )
    {
        return base.TryClaimForMatch( requesterToIgnore );
    }

    public override void Tapped()
    {
        base.Tapped();
    }

    public override void DoubleTapped()
    {
        base.DoubleTapped();
    }

    /// <summary>
    /// Empty bodies replace the base wake and sleep behavior for beings.
    /// </summary>
    protected override void WakeUp( bool stayAwakeOnIdle )
    {
    }

    protected override void Sleep()
    {
    }

    /// <summary>
    /// Clears all substates and the cell, action and meta-cell targets, restarts the idle pause and
    /// removes any progress bar. The carried object and wander destination are left untouched, so
    /// callers that drop or destroy a carried item clear it themselves first.
    /// </summary>
    public virtual void SetToIdle()
    {
        BeingSubState_DropItemState = BeingSubState_DropItemID.NONE;
        BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.NONE;
        BeingSubState_InteractingWithCellState = BeingSubState_InteractWithCellID.NONE;
        BeingSubstate_InBattleState = BeingSubstate_InBattleID.NONE;

        m_targetCell = null;
        m_actionTarget = null;
        m_metaCellToTravelTo = null;

        m_idleTimer.Reset();

        DetachProgressBar();
    }
    
    /// <summary>
    /// A position with no cell counts as not dead.
    /// </summary>
    public bool IsOverDeadTile()
    {
        Cell cell = Board.Instance.GetCell( X, Y );

        if( cell == null || cell.Dead == false )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the default 0.4 tolerance.
    /// </summary>
    protected void Update_EnRoute( float moveSpeed )
    {
        Update_EnRoute( moveSpeed, k_routeTargetDistanceTolerance );
    }

    /// <summary>
    /// Arrival is checked before moving. With speed 2, a 0.05 s frame and range 0.4, any distance
    /// under 0.5 counts as arrived and the being does not move that frame. Requires m_actionTarget
    /// to be set.
    /// </summary>
    protected void Update_EnRoute( float moveSpeed, float range )
    {
        float distanceToTarget = (m_actionTarget.Position2D - Position2D).magnitude;

        if( (moveSpeed * Time.deltaTime) + range > distanceToTarget )
        {
            BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.JustArrivedAtObject;
        }
        else
        {
            MoveRootTowardAtSpeed( m_actionTarget.Position2D, moveSpeed );
        }
    }

    /// <summary>
    /// Empty override, so nothing happens here when this being is dropped on another object.
    /// </summary>
    protected override void DroppedOnPotentialActionObject( DrawnObject potentialTarget, bool showFeedbackTextIfAvailable )
    {
    }

    /// <summary>
    /// The arrival test uses the definition's CarrySpeed step plus interactionRange, while movement
    /// uses the speed argument. On arrival the being still takes one step toward the cell center
    /// before the substate flips to JustArrived.
    /// </summary>
    protected void Update_InteractWithCell_EnRoute( float interactionRange, float speed )
    {
        float distanceToTarget = (m_targetCell.Center - Position2D).magnitude;

        if( (BeingDef.CarrySpeed * Time.deltaTime) + interactionRange > distanceToTarget )
        {
            MoveRootTowardAtSpeed( m_targetCell.Center, speed );

            BeingSubState_InteractingWithCellState = BeingSubState_InteractWithCellID.JustArrived;
        }
        else
        {
            MoveRootTowardAtSpeed( m_targetCell.Center, speed );
        }
    }

    /// <summary>
    /// Resetting the timer makes every re-think wait out a fresh pause before the next destination
    /// search.
    /// </summary>
    protected void Update_DropItem_EnterPausingToThinkState()
    {
        BeingSubState_DropItemState = BeingSubState_DropItemID.PausingToThink;
        m_idleTimer.Reset();
    }

    /// <summary>
    /// Waits out the idle timer, then searches for a free spot sized to the item's footprint, which
    /// is 1x1 unless the item needs cell placement. In a home area always, and elsewhere on half
    /// the calls, it first looks near cells holding the same type, then the same chain, picking one
    /// of them at random. If that is skipped or finds nothing, it searches near the being itself.
    /// When no spot is found or the board is too full, the timer is reset so the search retries
    /// after another pause.
    /// </summary>
    private void Update_TravelToCell_PickingDestination( DrawnObject objToDrop )
    {
        if( m_idleTimer.Done == false )
        {
            m_idleTimer.Update( Time.deltaTime );
        }
        else
        {
            // There is nothing left to drop, so the being goes idle instead of searching.
            if( objToDrop == null )
            {
                SetToIdle();
                return;
            }

            int width = 1;
            int height = 1;

            if( objToDrop != null && objToDrop.Definition.RequiresCellPlacement )
            {
                width = objToDrop.Definition.WidthInTiles;
                height = objToDrop.Definition.HeightInTiles;
            }

            bool dropSucceeded = false;

            if( Game.InAHomeArea || Globals.Chance( 0.5f ) )
            {
                List<MetaCell> similarMetaCells = Board.Instance.GetMetaCellsWithOccupantOfType( objToDrop.Definition, false );

                if( similarMetaCells.Count == 0 )
                {
                    // ok, just find something in the same chain
                    similarMetaCells = Board.Instance.GetMetaCellsWithOccupantOfSameChainAs( objToDrop.Definition.EnglishChainName, objToDrop.Definition.ChainPosition, false );
                }

                if( similarMetaCells.Count != 0 )
                {
                    MetaCell cellWithObjTypeInIt = Globals.RandomElement( similarMetaCells );
                    m_metaCellToTravelTo = Board.Instance.GetEmptyMetaCellNear( cellWithObjTypeInIt, false, -1, width, height, CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID.PreferAdjacent, false, true );

                    dropSucceeded = m_metaCellToTravelTo != null;
                }
            }

            if( dropSucceeded == false )
            {
                m_metaCellToTravelTo = Board.Instance.GetEmptyMetaCellNear( Position2D, Definition.WidthInTiles, Definition.HeightInTiles, true, -1, width, height, CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID.AllowAll, false, true );
            }
            
            if( m_metaCellToTravelTo == null || Board.Instance.BoardTooFullFor( objToDrop.Definition ) )
            {
                m_idleTimer.Reset();
                return;
            }

            BeingSubState_DropItemState = BeingSubState_DropItemID.EnRoute;
        }
    }

    private void Update_DropItem_TravelToCell_EnRoute()
    {
        // this is in case something gets placed into the destination
        // we're looking for while we're traveling to it
        if( m_metaCellToTravelTo == null )
        {
            Update_DropItem_EnterPausingToThinkState();
            return;
        }

        float distanceToTarget = (m_metaCellToTravelTo.Center - Position2D).magnitude;

        // There is no tolerance on this route: the being snaps to the cell's X and Y once one
        // carry step exceeds the remaining distance.
        if( (BeingDef.CarrySpeed * Time.deltaTime) > distanceToTarget )
        {
            SetRootPosition( m_metaCellToTravelTo.X, m_metaCellToTravelTo.Y );
            BeingSubState_DropItemState = BeingSubState_DropItemID.JustArrived;
        }
        else
        {
            MoveRootTowardAtSpeed( m_metaCellToTravelTo.Center, BeingDef.CarrySpeed );
        }
    }
    
    private void Update_DropItem_TravelToCell_JustArrivedAtCell( DrawnObject objectToDrop )
    {
        // no obj to drop, this might happen if
        // a being is carrying something at the end of a match
        if( objectToDrop == null )
        {
            SetToIdle();
            return;
        }

        // somehow, even with the checks before it's starting at an enroute state,
        // this can still fail. object will still fall from being carried,
        // so we're not in a permanent state of having an object stuck in hands.
        if( m_metaCellToTravelTo == null || m_metaCellToTravelTo.Occupied || Board.Instance.BoardTooFullFor( objectToDrop.Definition ) )
        {
            Update_DropItem_EnterPausingToThinkState();
            return;
        }

        // The drop happens only after the cell has been rechecked as free and the board as having
        // room.
        DropCarriedItemNow( false );
    }
    
    /// <summary>
    /// Picks a random horizontal distance from the definition's attack range and a vertical value
    /// drawn with a third of it as the bound (a range of 3 gives 0.99). Each value then gets a
    /// random sign. If that point beside the target is out of bounds, only the horizontal side is
    /// mirrored, and the mirrored point is not rechecked. When the range data is missing, the
    /// previous offset stays.
    /// </summary>
    protected void ChooseDesiredAttackPosition()
    {
        if( Definition.AttackDistanceRange == null )
        {
            GuiManager.ErrorMessage( "Being does not have an attack range specified in data: " + Definition.PrefabName );
            return;
        }

        float range = Definition.AttackDistanceRange.Random();
        float verticalRange = Globals.Random( range * k_attackPositionYRangeOfX );

        range = Globals.RandomSignFlip( range );
        verticalRange = Globals.RandomSignFlip( verticalRange );

        if( Board.Instance.InBounds_WorldSpace( m_actionTarget.Position2D.x + range, m_actionTarget.Position2D.y + verticalRange, false ) == false )
        {
            // flip us to the other side
            range = -range;
        }

        m_attackPositionOffsetFromTarget = new Vector2( range, verticalRange );
    }

    /// <summary>
    /// The goal is the target's current position plus the chosen offset, so it moves with the
    /// target. Within 0.5 units the substate becomes JustArrivedAtTarget.
    /// </summary>
    protected void BeingUpdate_Attack_GetIntoPosition( DrawnObject target, float speed )
    {
        Vector2 attackPosition = m_actionTarget.Position2D + m_attackPositionOffsetFromTarget;

        if( Vector2.Distance( attackPosition, Position2D ) < k_attackPositionTolerance )
        {
            BeingSubstate_InBattleState = BeingSubstate_InBattleID.JustArrivedAtTarget;
        }
        else
        {
            MoveRootTowardAtSpeed( attackPosition, speed );
        }
    }

    protected void BeingUpdate_Attack_JustArrivedAtTarget()
    {
        BeingSubstate_InBattleState = BeingSubstate_InBattleID.Attacking;
    }

    /// <summary>
    /// Keeps following the offset point with a rubber-band move, using the same 0.5 tolerance and
    /// capped at maxSpeed.
    /// </summary>
    protected void BeingUpdate_Attack_Attacking( float maxSpeed )
    {
        MaintainAttackPosition( maxSpeed );
    }

    private void MaintainAttackPosition( float maxSpeed )
    {
        MoveRootToward_WithRubberBand( m_actionTarget.Position2D + m_attackPositionOffsetFromTarget, k_attackPositionTolerance, maxSpeed );
    }

    /// <summary>
    /// A user-directed being is switched to autonomous so the drop cycle can choose a destination
    /// itself. The item is told it is being carried, and the being starts pausing before picking
    /// where to drop it.
    /// </summary>
    public virtual void CarryAndDrop( DrawnObject carryObject )
    {
        if( AutonomyLevel == AutonomyLevelID.UserDirected )
        {
            AutonomyLevel = AutonomyLevelID.Autonomous;
        }

        m_carryObject = carryObject;
        m_carryObject.YouAreBeingCarried( this );

        Update_DropItem_EnterPausingToThinkState();
    }
    
    /// <summary>
    /// Runs one frame of the carry cycle: PausingToThink picks a destination, EnRoute travels, and
    /// JustArrived either drops the item or goes back to thinking.
    /// </summary>
    protected void BeingUpdate_DropItem()
    {
        if( BeingSubState_DropItemState == BeingSubState_DropItemID.PausingToThink )
        {
            Update_TravelToCell_PickingDestination( m_carryObject );
        }
        else if( BeingSubState_DropItemState == BeingSubState_DropItemID.EnRoute )
        {
            Update_DropItem_TravelToCell_EnRoute();
        }
        else if( BeingSubState_DropItemState == BeingSubState_DropItemID.JustArrived )
        {
            Update_DropItem_TravelToCell_JustArrivedAtCell( m_carryObject );
        }
    }

    /// <summary>
    /// The item is dropped into m_metaCellToTravelTo before that field is cleared. A local copy
    /// lets JustDroppedCarryItem still receive the item after the fields and substates are reset,
    /// so an override can start a new task from idle.
    /// </summary>
    private void DropCarriedItemNow( bool wasForcedByPlayerInteraction )
    {
        m_carryObject.BeDroppedFromCarry( m_metaCellToTravelTo );

        DrawnObject droppedCarryItem = m_carryObject;
        
        m_carryObject = null;
        m_metaCellToTravelTo = null;

        SetToIdle();

        JustDroppedCarryItem( droppedCarryItem, wasForcedByPlayerInteraction );
    }

    /// <summary>
    /// Empty hook for derived classes.
    /// </summary>
    protected virtual void JustDroppedCarryItem( DrawnObject carryItem, bool wasForcedByPlayerInteraction )
    {

    }

    /// <summary>
    /// Clears the carry state and idles after the carried object is destroyed, with no drop.
    /// </summary>
    private void DestroyCarryObjectWhileCarried()
    {
        m_carryObject.DestroyDrawnObject();
        m_carryObject = null;

        m_metaCellToTravelTo = null;

        SetToIdle();
    }

    /// <summary>
    /// Returns true when the being ends up carrying nothing. If the board is too full, a loot orb
    /// is created from the item and the carried object is destroyed. If orb creation fails, the
    /// item is destroyed only when destroyObjectIfNoRoom is set; otherwise false is returned and
    /// the item stays carried. With room on the board, the item drops into the nearest empty cell
    /// around the being, searched with a 1x1 being footprint, or false is returned when there is
    /// none.
    /// </summary>
    protected bool TryForceDropCarriedItem( bool destroyObjectIfNoRoom )
    {
        if( m_carryObject == null )
        {
            return true;
        }

        if( Board.Instance.BoardTooFullFor( m_carryObject.Definition ) )
        {
            // board full, just let me hit the orb, and if that still
            // doesn't work, burn the object if we're booting in from an untrusted spot 
            m_carryObject.YouAreGoingToBeDroppedIntoLootOrbFromCarry();
            if( LootOrb.CreateFromInstance( m_carryObject ) != null || destroyObjectIfNoRoom )
            {
                DestroyCarryObjectWhileCarried();
                return true;
            }

            return false;
        }

        int width = 1;
        int height = 1;

        if( m_carryObject != null && m_carryObject.RequiresCellPlacement )
        {
            width = m_carryObject.Definition.WidthInTiles;
            height = m_carryObject.Definition.HeightInTiles;
        }

        m_metaCellToTravelTo = Board.Instance.GetEmptyMetaCellNear( Position2D, 1, 1, true, -1, width, height, CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID.AllowAll, false, true );

        if( m_metaCellToTravelTo == null )
        {
            return false;
        }

        DropCarriedItemNow( true );

        return true;
    }

    /// <summary>
    /// Wandering reuses the drop-item substate field for its own pause, travel and arrival phases.
    /// It starts in PausingToThink with the idle timer fresh from SetToIdle.
    /// </summary>
    protected virtual void SetToWander()
    {
        SetToIdle();

        BeingSubState_DropItemState = BeingSubState_DropItemID.PausingToThink;
    }

    /// <summary>
    /// After arrival, SetToIdle sets the substate to NONE, so this does nothing further until
    /// SetToWander is called again.
    /// </summary>
    protected void BeingUpdate_Wander()
    {
        if( BeingSubState_DropItemState == BeingSubState_DropItemID.PausingToThink )
        {
            if( m_idleTimer.Done )
            {
                PickWanderDestination();

                BeingSubState_DropItemState = BeingSubState_DropItemID.EnRoute;
            }
            else
            {
                m_idleTimer.Update( Time.deltaTime );
            }
        }
        else if( BeingSubState_DropItemState == BeingSubState_DropItemID.EnRoute )
        {
            Update_TravelToWorldPoint();
        }
        else if( BeingSubState_DropItemState == BeingSubState_DropItemID.JustArrived )
        {
            SetToIdle();
        }
    }

    /// <summary>
    /// In a home area with a verified home object, 75% of picks land within ±3 units on each axis
    /// of the home. The rest use a random internal grid joint on the board.
    /// </summary>
    private void PickWanderDestination()
    {
        if( Game.InAHomeArea && m_beingHomeObject != null && m_beingHomeObject.Verify() && Globals.Chance( k_chanceOfWanderNearHome ) )
        {
            // go near my home object
            float x = m_beingHomeObject.X + Globals.Random( -k_wanderNearHomeRadius, k_wanderNearHomeRadius );
            float y = m_beingHomeObject.Y + Globals.Random( -k_wanderNearHomeRadius, k_wanderNearHomeRadius );

            m_travelDestination = new Vector2( x, y );
        }
        else
        {
            m_travelDestination = Board.Instance.GetRandomPointOnInternalGridJoint();
        }
    }

    /// <summary>
    /// Wander speed is 65% of walk speed. With WalkSpeed 2 and a 0.02 s frame the step is 0.026,
    /// and the being snaps onto the destination once that step exceeds the remaining distance.
    /// </summary>
    private void Update_TravelToWorldPoint()
    {
        float distanceToTarget = (m_travelDestination - Position2D).magnitude;

        if( (BeingDef.WalkSpeed * BeingDefinition.k_WanderSpeedFactor * Time.deltaTime) > distanceToTarget )
        {
            SetRootPosition( m_travelDestination );
            BeingSubState_DropItemState = BeingSubState_DropItemID.JustArrived;
        }
        else
        {
            MoveRootTowardAtSpeed( m_travelDestination, BeingDef.WalkSpeed * BeingDefinition.k_WanderSpeedFactor );
        }
    }

    /// <summary>
    /// Skipped during scene changes and shutdown. Otherwise it tries to drop the carried item
    /// nearby, or, if the board is full, to send it to a loot orb or destroy it.
    /// </summary>
    private void OnDestroy()
    {
        if( Game.IsChangingScenes || Game.IsShuttingDown )
        {
            return;
        }
        
        TryForceDropCarriedItem( true );
    }
}
