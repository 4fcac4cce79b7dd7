using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

/// Base of everything that stands on the board (objects, Being, Monster, Enemy): its definition,
/// match state, cell, lock, label, loot bundle, progress bar, saving and destruction.
public class DrawnObject : MonoBehaviour
{
    #region Lifecycle

    protected bool m_initialized;

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        MainInitialization();
    }

    public virtual void MainInitialization()
    {
        m_initialized = true;
    }

    protected virtual void Update()
    {
    }

    #endregion

    #region Overridable behaviour

    public virtual void Select()
    {
    }

    public virtual void Deselect()
    {
    }

    protected virtual void DieFromNoHP()
    {
        DestroyDrawnObject( DeathReasonID.PurposeFulfilled );
    }

    public virtual string GetDescriptionForInfoBar()
    {
        return Definition != null ? Definition.Name : name;
    }

    public virtual void DestroyDrawnObject( DeathReasonID deathReason )
    {
        Destroy( gameObject );
    }

    public virtual bool ShouldSave()
    {
        return true;
    }

    protected virtual bool CanBringHome()
    {
        return false;
    }

    public virtual bool TryClaimForMatch( DrawnObject requesterToIgnore )
    {
        return true;
    }

    public virtual void Tapped()
    {
    }

    public virtual void DoubleTapped()
    {
    }

    protected virtual void WakeUp( bool stayAwakeOnIdle )
    {
    }

    protected virtual void Sleep()
    {
    }

    protected virtual void DroppedOnPotentialActionObject( DrawnObject potentialTarget, bool showFeedbackTextIfAvailable )
    {
    }

    protected virtual bool UpdateDragTargetFeedback( DrawnObject dropTarget )
    {
        return false;
    }

    public virtual bool IsMergeableFromDragonBookUI()
    {
        return true;
    }

    #endregion

    public MatchObjectDefinition Definition;
    public MatchStateID State;
}
