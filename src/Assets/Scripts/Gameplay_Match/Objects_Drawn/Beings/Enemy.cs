/*
 * Runs one enemy as a state machine layered on Being. After SpawnInit the enemy waits a random
 * 4–10 s, then picks an action, and it picks again whenever its idle timer ends. Actions are
 * benign (wander or idle) or evil (break an object, deaden a living tile), chosen from the
 * EnemyDefinition's chance and weights. Each evil state steps through its own approach, arrive and
 * act substates before returning to idle. Initialized enemies sit in the static Enemies list,
 * which EnemyDirector reads to cap concurrent spawns and which DestroyDrawnObject and
 * Enemy_SceneChangeCleanup empty again.
 */
using System.Collections.Generic;
using UnityEngine;
public class Enemy : Being
{
    public GameObject m_EyesEvil;
    private const float k_wanderChanceIfOverDeadTiles = 0.8f;
    private const int k_LIVING_CELLS_NEEDED_TO_KILL_IN_EVENT_LEVEL = 30;
    /// <summary>
    /// Delay in seconds between SpawnInit and the first ChooseAnAction.
    /// </summary>
    private static RangeF k_spawnIdleTimeRange = new RangeF(4,10);
    private EnemyStateID EnemyState;
    private Timer m_spawnTimer;
    public EnemyDefinition EnemyDef{ get{return Definition as EnemyDefinition;} }
    private static RangeF k_scaleVariation = new RangeF(0.8f, 1.2f);
    protected override void Awake()
	{ base.Awake();
		// One uniform roll scales x and y together, e.g. 0.9 turns 1 × 1 into 0.9 × 0.9. Both the
		// resting and the original scale record the varied size.
		float scaleRandom = k_scaleVariation.Random();
		transform.localScale = new Vector3(transform.localScale.x * scaleRandom,
			transform.localScale.y * scaleRandom, 1);
		m_restingScale = transform.localScale;
		m_originalScale = transform.localScale;
	}
	/// <summary>
	/// Static registry of enemies added in MainInitialization; it outlives scenes until
	/// Enemy_SceneChangeCleanup clears it.
	/// </summary>
	public static List<Enemy> Enemies = new List<Enemy>();
	public override void MainInitialization()
    {
		// Guards against running twice, which would add the enemy to Enemies a second time; Start
		// also calls this.
		if (m_initialized)
			return;
		base.MainInitialization();
		m_idleTimer = new Timer( EnemyDef.IdleTimeRange );
		m_spawnTimer = new Timer(k_spawnIdleTimeRange);
		Enemies.Add( this );
	}
	protected override void Start()
	{ base.Start(); MainInitialization(); }
	public void SpawnInit()
	{ EnemyState = EnemyStateID.Spawning;
		// Restarts the 4–10 s spawn delay; EnemyUpdate_Spawning chooses the first action when it
		// runs out.
		m_spawnTimer = new Timer(k_spawnIdleTimeRange);
	}
	public override void Tapped()
	{
		base.Tapped();
		// A single tap sends one attacker; the double tap below sends all of them.
		if (BeingIsAttackable())
			Monster.TrySendAttackerToTarget(this);
	}
	public override void DoubleTapped()
	{
		base.DoubleTapped();
		if (BeingIsAttackable())
			Monster.TrySendAllAttackersToTarget( this );
	}
	/// <summary>
	/// Returns the living, killable enemy with the lowest HP. On a tie the first one found is kept,
	/// and null comes back when none qualifies.
	/// </summary>
	public static Enemy GetEnemyWithLeastLife()
	{
		float leastHPFoundySoFar = float.MaxValue;
		Enemy leastHpEnemy = null;
		foreach (Enemy enemy in Enemies)
		{
		if (enemy.Killed
			|| !enemy.IsInAKillableState() )
			continue;
			if (enemy.HP < leastHPFoundySoFar)
			{
				leastHPFoundySoFar = enemy.HP;
				leastHpEnemy = enemy;
			}
		}
		return leastHpEnemy;
	}
    protected override void Update()
    {
		base.Update();
		// Base Being updates run every frame; enemy decisions run only in an unpaused, in-level
		// match.
		if (Game.IsSimulationPaused() || MatchState != MatchStateID.InLevel)
			return;	
		EnemyUpdate();
    }
    private void EnemyUpdate()
{
       // DropItem and Wander are handled by the shared Being updates; the other states are
       // enemy-specific.
       if (EnemyState == EnemyStateID.Idle)
       {
			EnemyUpdate_Idle();
       }
		else if (this.EnemyState == EnemyStateID.Spawning)
			EnemyUpdate_Spawning();
        else if (EnemyState == EnemyStateID.DropItem)
		{
		BeingUpdate_DropItem();

		}
        else if (EnemyState == EnemyStateID.Wander)
        {
            BeingUpdate_Wander();
        }
		else if (this.EnemyState == EnemyStateID.BreakSomething)
			EnemyUpdate_BreakSomething();
        else if (EnemyState == EnemyStateID.StealSomething)
            EnemyUpdate_StealSomething();
        else if (this.EnemyState == EnemyStateID.KillTile)
            EnemyUpdate_KillTile();
        else
        {
            GuiManager.ErrorMessage("Unandled Enemey State: " + this.EnemyState) ;
        }
}
    public override void SetToIdle()
    {
        base.SetToIdle();
        EnemyState = EnemyStateID.Idle;
        // Hides the evil eyes that ChooseEvilAction shows when an evil action starts.
        if (m_EyesEvil != null)
        {
            m_EyesEvil.SetActive(false);
        }

    }
    public static void TryForceAllEnemiesToIdle()
    {
        foreach (Enemy enemy in Enemies)
        {
            // Carried items may be force-dropped but not destroyed.
            enemy.SetToIdleIfInterruptible(true, false);
        }
    }
    public bool SetToIdleIfInterruptible(bool allowForceDropOfItem, bool allowDestructionOfDropItem)
    {
        // Only DropItem, Idle and Wander count as interruptible; any other state reports an error
        // and returns false, leaving the enemy unchanged. A drop is interrupted only when allowed
        // and when TryForceDropCarriedItem succeeds.
        switch (EnemyState)
        {
            case EnemyStateID.DropItem:
				if (!allowForceDropOfItem)
					return false;
				if (!TryForceDropCarriedItem(allowDestructionOfDropItem))
                    return false;//cant stop yet. It's dropping
				break;
			case EnemyStateID.Idle:
				break;
            case EnemyStateID.Wander:
				break;
            default:
                GuiManager.ErrorMessage("Unhandled state in Enemy.cs::SetToIdleIfInterruptible()");
                return false;
           }
		SetToIdle();
		return true;
    }
    private void EnemyUpdate_Idle()
    {
        m_idleTimer.Update(Time.deltaTime);
        if (m_idleTimer.Done)
            ChooseAnAction();
    }
    private void EnemyUpdate_Spawning()
    {
		m_spawnTimer.Update(Time.deltaTime);
		if (m_spawnTimer.Going == false)
		{
			// One in five spawning enemies shouts as it appears.
			if (Globals.Chance(0.2f))
			{
				Shouts.Shout(ShoutCategoryID.EnemyAppear, ShoutPrefabID.FloatingTextPro_ShoutRed, this);
			}
			ChooseAnAction();
		}
    }
	protected override void SetToWander()
	{
		base.SetToWander();		
		EnemyState = EnemyStateID.Wander;
	}
	public override void Select()
	{ base.Select(); }
	private void ChooseAnAction()
    {
        // Home areas never get evil actions. Elsewhere Chance_EvilAction decides, e.g. 0.3 makes
        // 30% of decisions evil.
        if (Game.Instance.CurrentLevel.Data.IsAHomeArea)
        {
            ChooseBenignAction();
        }
        else if (Globals.Chance(EnemyDef.Chance_EvilAction))
            ChooseEvilAction();
        else
            ChooseBenignAction();
    }
    private void ChooseEvilAction()
    {
        ChanceBag<EnemyStateID> evilActionBag = new ChanceBag<EnemyStateID>();
        if (EnemyDef.Steals)
            evilActionBag.Add(EnemyStateID.StealSomething, EnemyDef.Weight_Steal);
        if (EnemyDef.Breaks)
            evilActionBag.Add(EnemyStateID.BreakSomething, EnemyDef.Weight_Break);
        // In event areas, tile killing is offered only with more than 30 living cells and at least
        // one active monster.
        if (EnemyDef.KillsTiles)
		{
			if (!Game.InAnEventArea ||
				(Board.Instance.LivingCells.Count > k_LIVING_CELLS_NEEDED_TO_KILL_IN_EVENT_LEVEL
				&& Monster.ActiveMonsters.Count > 0))
				evilActionBag.Add(EnemyStateID.KillTile, EnemyDef.Weight_KillTile);
		}
        bool evilActionIsPossible = false;
        // Draws an action from the bag and tries it. A failed try is removed and another is drawn,
        // until one starts or the bag is empty. Example: if Break is drawn but nothing breakable
        // qualifies, Break is dropped and KillTile can still be drawn.
        while (evilActionBag.HasElements && evilActionIsPossible == false)
        {
            ChanceBagPair<EnemyStateID> chosenEvilPair = evilActionBag.RandomPair();
            evilActionIsPossible = TryInitiateEvilAction(chosenEvilPair.Item);
            if (!evilActionIsPossible)
                evilActionBag.Remove(chosenEvilPair);
        }
        if (evilActionIsPossible)
        {
			if (m_EyesEvil != null)
				m_EyesEvil.SetActive(true);
        }
        else
		// just wander if no evil action is possible.
		ChooseBenignAction();
	}
    private void ChooseBenignAction()
    {
        // Over a dead tile the enemy wanders 80% of the time and idles otherwise; elsewhere it
        // always wanders.
        if (IsOverDeadTile())
        {
            if (Globals.Chance(k_wanderChanceIfOverDeadTiles))
                SetToWander();
            else
                SetToIdle();
        }
        else
            SetToWander();
    }
    private bool TryInitiateEvilAction(EnemyStateID actionToTake)
    {
        switch (actionToTake)
        {
            case EnemyStateID.StealSomething:
                return TrySetToStealSomething();
            case EnemyStateID.BreakSomething:
                return TrySetToBreakSomething();
            case EnemyStateID.KillTile:
                return TrySetToKillTile();
            default:
                GuiManager.ErrorMessage("Unhandled EnemyStateID in TryInitiateEvilAction() --> " + actionToTake);
                return false;
        }
    }
    protected override void DroppedOnPotentialActionObject(DrawnObject potentialTarget, bool showFeedbackTextIfAvailable)
    {
        switch (EnemyState)
        {
            default:
				break;
		}
	}
    private bool TrySetToStealSomething()
    {
        return false;
    }
    private void EnemyUpdate_StealSomething()
    {

    }
    private bool TrySetToBreakSomething()
    {
        // Scanning a randomized list makes the chosen target random among the qualifying objects.
        List<DrawnObject> breakables = Globals.RandomizedListCopy<DrawnObject>(DrawnObject.EnemyBreakables);
        if (breakables.Count == 0)
            return false;
        // Breaking is refused when the board is too full for new objects; the check repeats on
        // arrival.
        if (Board.Instance.BoardTooFullForBeingToMakeNewObjects)
            return false;
        foreach (DrawnObject breakable in breakables)
        {
            if (breakable.EnemeyCanTargetForUse()
                && breakable.Definition.ItemLevel <= EnemyDef.Break_UpToLevel)
            {
                InitiateBreak(breakable);
                return true;
            }
        }
        return false;
    }
    private void InitiateBreak(DrawnObject target)
    {
        // The break starts in GetIntoPosition, and the launcher starts firing at the target right
        // away.
        m_actionTarget = target;
        EnemyState = EnemyStateID.BreakSomething;
        BeingSubstate_InBattleState = BeingSubstate_InBattleID.GetIntoPosition;
        ChooseDesiredAttackPosition();
        m_projectileLauncher.StartShootingAt(m_actionTarget);
        if (Globals.Chance(k_attackPositionYRangeOfX))
        {
            AudioManager.Instance.PlayAt(AudioManager.Instance.SFX_Bundle_EnemyLaugh, BundlePlayTypeID.Random, Root);
        }

    }
    private void EnemyUpdate_BreakSomething()
    {
        // A target that has become invalid ends the break with full cleanup, which releases any
        // claim.
        if (BadActionTarget())//Target was killed. 
        {
            BreakObject_StopAndCleanUp();
            SetToIdle();
            return;
        }
        if (BeingSubstate_InBattleState == BeingSubstate_InBattleID.GetIntoPosition)
        {
            BeingUpdate_Attack_GetIntoPosition(m_actionTarget, EnemyDef.FastSpeed);
            return;
        }
        if (BeingSubstate_InBattleState == BeingSubstate_InBattleID.JustArrivedAtTarget)
        {
            EnemyUpdate_BreakObject_JustArrivedAtTarget();
            return;
        }
        if (BeingSubstate_InBattleState == BeingSubstate_InBattleID.Attacking)
        {
            // Attacking lasts for the rolled usage time or until the target is killed, then cleans
            // up and idles.
            m_usageTimer.Update(Time.deltaTime);
            if (m_usageTimer.Done || m_actionTarget.Killed)
            {
                BreakObject_StopAndCleanUp();
                SetToIdle();
            }
        }
    }
    private void EnemyUpdate_BreakObject_JustArrivedAtTarget()
    {
        // Only one enemy can hold a claim. A failed claim stops the shooting without the full
        // cleanup, because BreakObject_StopAndCleanUp would also call UnclaimByEnemy on a target
        // this enemy never claimed.
        if (!m_actionTarget.TryClaimForEnemyAction())
        {
            m_projectileLauncher.StopShootingAt(m_actionTarget);
            SetToIdle();//somebody else claimed it.
            return;
        }
        if (Board.Instance.BoardTooFullForBeingToMakeNewObjects)
        {
            BreakObject_StopAndCleanUp();
            SetToIdle();//no room on the board to create new things.
            return;
        }
        // The attack duration is rolled for each break from SecondsToAttackForRange.
        m_usageTimer.Set(EnemyDef.SecondsToAttackForRange.Random());
        SetFlipTarget(m_actionTarget);
        BeingUpdate_Attack_JustArrivedAtTarget();
    }
    private void BreakObject_StopAndCleanUp()
    {
        DetachProgressBar();
        ClearFlipTarget();
        m_projectileLauncher.StopShootingAt(m_actionTarget);
        // This is also called from DestroyDrawnObject, where the target may be null.
        if (m_actionTarget != null)
        {
            m_actionTarget.UnclaimByEnemy();
        }
    }
    private bool TrySetToKillTile()
    {
        if (Board.Instance.LivingCells.Count == 0)
            return false;
        // Any living cell on the board can be chosen, with no distance limit; this returns false
        // only when no cell is living.
        Cell cell = Globals.RandomElement<Cell>(Board.Instance.LivingCells);
        InitiateKillTile(cell);
        return true;
    }
    private void InitiateKillTile(Cell targetCell)
    {
        m_targetCell = targetCell;
        EnemyState = EnemyStateID.KillTile;
        BeingSubState_InteractingWithCellState = BeingSubState_InteractWithCellID.EnRoute;
        if (Globals.Chance(k_attackPositionYRangeOfX))
        {
            AudioManager.Instance.PlayAt(AudioManager.Instance.SFX_Bundle_EnemyLaugh, BundlePlayTypeID.Random, Root);
        }
    }
    private void EnemyUpdate_KillTile()
    {
        if (BeingSubState_InteractingWithCellState == BeingSubState_InteractWithCellID.EnRoute)
        {
            // The approach runs at FastSpeed and stops within AttackObjectRange of the cell.
            Update_InteractWithCell_EnRoute(EnemyDef.AttackObjectRange, EnemyDef.FastSpeed);
            return;
        }
        if (BeingSubState_InteractingWithCellState == BeingSubState_InteractWithCellID.JustArrived)
        {
            Update_InteractWithCell_JustArrived();
            return;
        }
        if (BeingSubState_InteractingWithCellState == BeingSubState_InteractWithCellID.Interacting)
        {
            Update_InteractWithCell_Interacting();
            return;
        }
    }
    /// <summary>
    /// Loop handle from AudioManager.LoopAt, kept so KillTile_StopAndCleanUp can stop the
    /// channelling sound.
    /// </summary>
    private int m_darkMagicAudioLoopID = -1;
    private void Update_InteractWithCell_JustArrived()
    {
        // Runs once per tile: it starts the particles keyed by GUID_String, a one-shot sound and
        // the loop, then moves the substate to Interacting.
        ParticleManager.AddLoopedParticlesTo(
            EnemyDef.ChannelSpellPrefabEffectName, m_projectileLauncher.gameObject,GUID_String );
        BeingSubState_InteractingWithCellState = BeingSubState_InteractWithCellID.Interacting;
        AudioManager.Instance.PlayAt(AudioManager.Instance.SFX_Bundle_EnemyChamberDarkMagic, BundlePlayTypeID.Random, this.gameObject, 1 );
		m_darkMagicAudioLoopID = AudioManager.Instance.LoopAt(AudioManager.Instance.SFX_EnemyChannelMagic_LOOP, this.gameObject, true);

	}
    private void Update_InteractWithCell_Interacting()
    {
        // Progress per frame is the frame time over KillTile_Seconds, so KillTile_Seconds of
        // frames add up to 1: 0.02 s against 5 s adds 0.004 per frame. KillTile_UpToLevel is
        // passed along as the level limit.
        float killProgress = Time.deltaTime / EnemyDef.KillTile_Seconds;
        m_targetCell.AddDeadeningProgress(killProgress, EnemyDef.KillTile_UpToLevel);
        if (m_targetCell.Dead)
        {
			// When the tile dies, the HUD shows a worried face if the UI handler exists, before
			// cleanup and idle.
			if (InLevel_UIEventHandler.Exists)
			{
				InLevel_UIEventHandler.Instance.ezraHud.SetExpression(
					GGEzraHud.Expression.Worried, 0.2f);
			}
			KillTile_StopAndCleanUp();
            SetToIdle();
        }
    }
    private void KillTile_StopAndCleanUp()
    {
        // Removes the particles using the same name, object and GUID that were used to add them.
        ParticleManager.RemoveLoopedParticlesFrom(
            EnemyDef.ChannelSpellPrefabEffectName, m_projectileLauncher.gameObject, GUID_String, false);
		AudioManager.Instance.StopLoop(m_darkMagicAudioLoopID);
	}
    public override void CarryAndDrop(DrawnObject carryObject)
    {
        // The state is set before the base call so that EnemyUpdate routes later frames to
        // BeingUpdate_DropItem.
        EnemyState = EnemyStateID.DropItem;
        base.CarryAndDrop(carryObject);
    }
    public static void Enemy_SceneChangeCleanup()
    {
        //Enemies list may be null if showing main menu.
        if (Enemies != null)
            Enemies.Clear();
    }
    protected override void DieFromNoHP()
    {
        // The goal tally is credited before the base death handling.
        GoalManager.ZomblinKilled();
        base.DieFromNoHP();
    }
    public override void DestroyDrawnObject(DeathReasonID deathReason)
    {
        // An enemy destroyed mid-action first releases its break target's claim, or stops its
        // channelling particles and sound.
        if (EnemyState == EnemyStateID.BreakSomething)
            BreakObject_StopAndCleanUp();
        else if (EnemyState == EnemyStateID.KillTile)
            KillTile_StopAndCleanUp();
        if (Enemies.Contains(this))
            Enemies.Remove(this);
        else
        {
            // Absence from Enemies is expected for icon instances and for objects destroyed
            // immediately; any other absence is reported.
            if (MatchState != MatchStateID.Icon && m_destroyedImmediately == false)
                GuiManager.ErrorMessage("Trying to remove Enemy from Enemies List, but it isn't there: " + this.name + " " + GUID);
        }
        base.DestroyDrawnObject(deathReason);
    }
    public static int GetNumLivingEnemies()
    {
        // Counts every enemy still in Enemies, without checking Killed; EnemyDirector compares
        // this with MaxConcurrentEnemies.
        return Enemies.Count;
    }
	public override bool ShouldSave()
	{
		return base.ShouldSave();
	}
	protected override bool CanBringHome()
	{ return base.CanBringHome(); }
	/// <summary>
	/// Linear count of registered enemies in the given state.
	/// </summary>
	public static int CountNumInState(EnemyStateID enemyState)
    {
		int count = 0;
        for (int i = 0; i < Enemies.Count; i++)
        {
			if (Enemies[i].EnemyState == enemyState)
				count++;
		}
		return count;
    }
}
