/*
 * A lazily created singleton runs a per-frame state machine that turns main-action presses over
 * DrawnObjects into selection, taps, double taps, drags, swaps, relocation and directed monster
 * attacks. LateUpdate_Custom is the single tick entry: it drops frames where a shop or modal is
 * showing, the simulation is paused, or the camera is being dragged or pinched, then dispatches on
 * State to one LateUpdate_ handler. The handlers share the active and previous objects, the tap
 * timer and count, the recorded click point and its offset to the object's root, and the
 * recently-dragged flag, and each moves State onward. Selection enters through TrySelectObject,
 * and most interactions end in DeselectActiveObject, which resets State to None.
 * SceneChangeCleanup clears this shared state, since the static instance is not tied to any scene.
 */
using DG.Tweening;
using UnityEngine;

public class MasterObjectMover
{
    /// <summary>
    /// Only read in the deferred new-object path, which is reached only when
    /// MouseDownOnNewObjectAlwaysSelectsNewObject is false; when true, releasing over a second
    /// cell-placed object may swap the two instead of selecting it.
    /// </summary>
    public static bool AllowTapTapToSwapObjects = false;                                   // This is only really to preserve practices from the original game
    /// <summary>
    /// When true, a press on another selectable object switches selection at once; when false,
    /// selection is deferred to release and the monster-onto-non-monster branch becomes reachable.
    /// </summary>
    public static bool MouseDownOnNewObjectAlwaysSelectsNewObject = true;
    /// <summary>
    /// Compared against InputManager.ScreenToInches of the pointer's distance from the recorded
    /// click point; with 0.1, a pointer that has moved 0.05 inches still counts as a tap on
    /// release.
    /// </summary>
    private const float k_screenInchesToInitiateObjectDrag = 0.1f;                          // Up to you how far the player drags beyond their click before we decide we are dragging it
    /// <summary>
    /// Dead border on every screen side: with 0.035, only presses whose normalized X and Y both lie
    /// within [0.035, 0.965] can start a selection, unless scroll lock is active.
    /// </summary>
    private const float k_suppressSelectWithinPercentOfScreenEdge = 0.035f;                 // Because Android OS navigation is at bottom

    private static MasterObjectMover _instance;
    /// <summary>
    /// Created on first access and kept for the rest of the process.
    /// </summary>
    public static MasterObjectMover Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MasterObjectMover();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Picks the handler in LateUpdate_Custom and is read by IsDraggingObject.
    /// </summary>
    public ObjectMovementStateID State = ObjectMovementStateID.None;

    /// <summary>
    /// Screen-space pointer position at the press; MovedFarEnoughToInitiateDrag measures drag
    /// distance from here.
    /// </summary>
    private Vector2 m_originalClickPoint = Vector2.zero;                                     // Snapshot: the first time we register a click down
    private Vector2 m_originalClickPointOffsetFromRoot = Vector2.zero;                       // Screen offset from the click point to the object's root position
    public DrawnObject m_activeObject = null;
    /// <summary>
    /// Set by DeselectActiveObject; when the next selected object is the same one, its quick
    /// release is checked for a double tap.
    /// </summary>
    public DrawnObject m_previousObject = null;
    /// <summary>
    /// Advanced with Time.deltaTime by the handlers; while not Done, a release counts as a quick
    /// tap and taps can add up to a double tap.
    /// </summary>
    Timer m_tapTimer = new Timer(0.6f);
    /// <summary>
    /// Reaching 2 while the timer is open fires DoubleTapped in CheckForDoubleTapOn.
    /// </summary>
    private int m_numTaps = 0;
    /// <summary>
    /// Set while the camera is dragged or pinched, so the release ending that gesture returns to
    /// ObjectSelected_NoMouseDown instead of acting as a tap or relocation.
    /// </summary>
    private bool m_playerRecentlyDraggedOrScaled = false;
    /// <summary>
    /// While set, every tick exits early until the main action is released, so a press begun over a
    /// shop or modal cannot select, drop or relocate objects after it closes.
    /// </summary>
    private bool m_ignoringInputUntilMouseUp = false;

    /// <summary>
    /// When true, dragging keeps the click's offset from the object's root instead of snapping the
    /// root onto the pointer.
    /// </summary>
    private bool k_useOffsetMousePosition = true;           // for on screen dragging/swipes

    /// <summary>
    /// Pointer X plus the click-to-root offset, truncated to whole pixels; clicking 20 px left of
    /// the root gives offset +20, so the root stays 20 px right of the finger.
    /// </summary>
    private int OffsetMouseX
    {
        get
        {
            return InputManager.MouseFingerX + (int)m_originalClickPointOffsetFromRoot.x;
        }
    }

    private int OffsetMouseY
    {
        get
        {
            return InputManager.MouseFingerY + (int)m_originalClickPointOffsetFromRoot.y;
        }
    }

    /// <summary>
    /// Drops references to both objects without calling Deselect on them and returns to None; the
    /// ignore-until-release flag and the tap timer keep their values.
    /// </summary>
    public void SceneChangeCleanup()
    {
        m_activeObject = null;
        m_previousObject = null;
        m_playerRecentlyDraggedOrScaled = false;
        m_numTaps = 0;
        State = ObjectMovementStateID.None;
    }

    /// <summary>
    /// The early exits run in priority order, so a modal blocks input before pause or camera
    /// checks, and a blocked frame never reaches a state handler.
    /// </summary>
    public void LateUpdate_Custom()
    {
        // If we happen to be showing modals while in the level, just block this logic until the player clicks up.
        if (Game.InLevelOrHome
            && (Singleton<InLevel_UIEventHandler>.Instance.IsAnyShopShowing || Game.IsModalShowingInLevel))
        {
            // Only a press during a modal arms the ignore flag; if nothing is pressed, input
            // resumes as soon as the modal closes.
            if (m_ignoringInputUntilMouseUp == false && InputManager.IsDown(KeyInputID.MainAction))
            {
                m_ignoringInputUntilMouseUp = true;
            }
            return;
        }

        // Exit ignore mode on click up.
        if (m_ignoringInputUntilMouseUp)
        {
            if (!InputManager.IsDown(KeyInputID.MainAction))
            {
                m_ignoringInputUntilMouseUp = false;
            }
            return;
        }

        // Nothing below applies if the Simulation is paused
        if (Game.IsSimulationPaused())
        {
            return;
        }

        // If the player is dragging the camera, ignore all tile input (This is a fix for trying to zoom on another object while for example dragging a tile)
        if (CameraManager.Instance.CameraBeingDragged() || InputManager.m_fingerCount > 1)
        {
            // State is left unchanged; only the flag is set, so the selection survives a pinch or
            // camera pan.
            m_playerRecentlyDraggedOrScaled = true;
            return;
        }
        else if(m_activeObject == null && CameraManager.Instance.CameraInPreDragBuffer())
        {
            // With nothing selected, a press still inside the camera's pre-drag buffer is not used
            // for selection.
            return;
        }

        // TICK ALL OF THIS
        if (State == ObjectMovementStateID.None)
        {
            LateUpdate_None();
        }
        else if (State == ObjectMovementStateID.ObjectSelected_MouseDown)
        {
            LateUpdate_ObjectSelected_MouseDown();
        }
        else if (State == ObjectMovementStateID.ObjectSelected_NoMouseDown)
        {
            LateUpdate_ObjectSelected_NoMouseDown();
        }
        else if (State == ObjectMovementStateID.ObjectSwapTriggered_MouseStillDown)
        {
            LateUpdate_ObjectSwapTriggered_MouseStillDown();
        }
        else if (State == ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnSameObject)
        {
            LateUpdate_ObjectSelected_ReclickMouseDownOnSameObject();
        }
        else if (State == ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnNothingSelectable)
        {
            LateUpdate_ObjectSelected_ReclickMouseDownOnNothingSelectable();
        }
        else if (State == ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnNewSelectableObject)
        {
            LateUpdate_ObjectSelected_ReclickMouseDownOnNewSelectableObject();
        }
        else if (State == ObjectMovementStateID.MonsterSelected_ReclickMouseDownOnNonMonster)
        {
            LateUpdate_MonsterSelected_ReclickMouseDownOnNonMonster();
        }
        else if (State == ObjectMovementStateID.ObjectDragging)
        {
            LateUpdate_ObjectDragging();
        }
        else
        {
            // Reached only for a State value none of the branches above handle.
            GuiManager.ErrorMessage("ERROR. Unhandled state in MasterObjectMover: " + State);
        }
    }

    /// <summary>
    /// The timer keeps running while nothing is selected; the dead-land check runs for any press
    /// inside the selection area, whether or not an object was under it.
    /// </summary>
    private void LateUpdate_None()
    {
        m_tapTimer.Update(Time.deltaTime);

        if (MainActionDownInsideSelectionArea())
        {
            DrawnObject toTap = InputManager.ObjectUnderCursor;
            if (toTap)
            {
                TrySelectObject(toTap);
            }
            CheckForTouchingDeadLand();
        }
    }

    /// <summary>
    /// For a press on a dead cell, shows its death meter only in home, event or challenge areas or
    /// when the cell's death component reports immunity; any other cell does nothing.
    /// </summary>
    private void CheckForTouchingDeadLand()
    {
        Cell c = InputManager.CellUnderCursor;
        if(c == null) { return; }

        if(c.Dead)
        {
            if(Game.InAHomeArea || Game.InAnEventArea || Game.InAChallengeArea || c.DeathComponent.IsImmune() )
            {
                c.DeathComponent.TryShowMeterFromPlayerTouch();
            }
        }
    }

    /// <summary>
    /// This ensures that the player initially clicked in a location that we consider an acceptable input space
    /// We need click down because otherwise if the player is already touching the input somewhere before the new scene begins, then they can un-accidently hit it)
    /// </summary>
    public static bool MainActionDownInsideSelectionArea()
    {
        if (InputManager.IsDown(KeyInputID.MainAction) == false)
        {
            return false;
        }

        // Override suppress normalized coordinates
        if(Game.Instance.ScrollLockActive)
        {
            return true;
        }

        if(MainActionResidesInsideSelectionArea() == false)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks the normalized pointer against the margin on all four sides; a value exactly at the
    /// margin, such as 0.035, passes because the comparisons are strict.
    /// </summary>
    public static bool MainActionResidesInsideSelectionArea()
    {
        if (InputManager.MouseFingerXPercent < k_suppressSelectWithinPercentOfScreenEdge)
        {
            return false;
        }

        if (InputManager.MouseFingerXPercent > (1f - k_suppressSelectWithinPercentOfScreenEdge))
        {
            return false;
        }

        if (InputManager.MouseFingerYPercent < k_suppressSelectWithinPercentOfScreenEdge)
        {
            return false;
        }

        if (InputManager.MouseFingerYPercent > (1f - k_suppressSelectWithinPercentOfScreenEdge))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Handles the press that just selected an object: holding can become a drag, and release moves
    /// to ObjectSelected_NoMouseDown and counts a tap only if the pointer stayed near the click
    /// point and the timer is still open.
    /// </summary>
    private void LateUpdate_ObjectSelected_MouseDown()
    {
        if (VerifyActiveObject() == false) { return; }

        m_tapTimer.Update(Time.deltaTime);
        if (InputManager.IsDown(KeyInputID.MainAction))
        {
            if (m_activeObject.IsInADraggableState())
            {
                TryInitiatingObjectDrag();
            }
            return;
        }

        // We clicked up
        State = ObjectMovementStateID.ObjectSelected_NoMouseDown;

        // If you barely moved your click point and you clicked up quickly, then we tap instead of dragging
        if (MovedFarEnoughToInitiateDrag() == false && m_tapTimer.Done == false)
        {
            // TrySelectObject does not clear the count, so reselecting the just-deselected object
            // can bring it to 2 here and fire a double tap; otherwise the count restarts at 1 with
            // a single Tapped.
            m_numTaps += 1;

            bool wasDoubleTap = false;
            if (m_activeObject == m_previousObject)
            {
                wasDoubleTap = CheckForDoubleTapOn(m_activeObject);
            }

            if (wasDoubleTap == false)
            {
                m_numTaps = 1;
                m_activeObject.Tapped();
            }

            m_tapTimer.Reset();
        }
    }

    private void ResetTapCountAndTimer()
    {
        m_numTaps = 0;
        m_tapTimer.Reset();
    }

    /// <summary>
    /// Fires DoubleTapped only when the count is exactly 2 and the window is open, and an expired
    /// window clears the count. Example: a tap leaves the count at 1; a reclick released 0.3
    /// seconds later makes it 2 before this call, so DoubleTapped runs and the count returns to 0.
    /// </summary>
    private bool CheckForDoubleTapOn(DrawnObject tapped)
    {
        bool wasDoubleTap = false;
        if (m_tapTimer.Done)
        {
            m_numTaps = 0;
        }
        else
        {
            if (m_numTaps == 2)
            {
                tapped.DoubleTapped();
                wasDoubleTap = true;
                m_numTaps = 0;
            }
        }
        // The timer restarts on every call, so each tap opens a fresh window.
        m_tapTimer.Reset();

        return wasDoubleTap;
    }

    /// <summary>
    /// The swap already deselected the object; waiting here for release keeps the same held press
    /// from starting a new selection in None.
    /// </summary>
    private void LateUpdate_ObjectSwapTriggered_MouseStillDown()
    {
        if (InputManager.IsDown(KeyInputID.MainAction) == false)
        {
            State = ObjectMovementStateID.None;
        }
    }

    /// <summary>
    /// The timer is advanced before verification so the tap window keeps running while the object
    /// waits, selected, for the next press.
    /// </summary>
    private void LateUpdate_ObjectSelected_NoMouseDown()
    {
        m_tapTimer.Update(Time.deltaTime);

        if (!VerifyActiveObject()) { return; }

        if (InputManager.IsDown(KeyInputID.MainAction) == false)
        {
            return;
        }

        DrawnObject original = m_activeObject;

        // If user is up but had a mouse down, but they are over a new object, then change the selection
        var objectUnderCursor = MainActionDownInsideSelectionArea() ? InputManager.ObjectUnderCursor : null;
        if (original == objectUnderCursor)
        {
            // Measures drag distance and root offset from this press, not the one that selected
            // the object.
            RecordOriginalClickPointAndOffset();
            State = ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnSameObject;
        }
        else if (MouseDownOnNewObjectAlwaysSelectsNewObject == false && m_activeObject.IsAMonster && objectUnderCursor != null && objectUnderCursor.IsAMonster == false)
        {
            // A selected monster pressed onto a non-monster waits to see if the cursor reaches an
            // enemy for a directed attack.
            State = ObjectMovementStateID.MonsterSelected_ReclickMouseDownOnNonMonster;
            m_playerRecentlyDraggedOrScaled = false;
            ResetTapCountAndTimer();
        }
        else if (objectUnderCursor != null && objectUnderCursor.IsInASelectableState())
        {
            if (MouseDownOnNewObjectAlwaysSelectsNewObject)
            {
                TrySelectObject(objectUnderCursor);
            }
            else
            {
                State = ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnNewSelectableObject;
            }
            m_playerRecentlyDraggedOrScaled = false;
            ResetTapCountAndTimer();
        }
        else
        {
            // Empty space, an unselectable object or an edge press: the release will try to move
            // the active object there.
            State = ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnNothingSelectable;
            m_playerRecentlyDraggedOrScaled = false;
            ResetTapCountAndTimer();
        }
    }

    /// <summary>
    /// Waits for release, then decides using the object under the cursor at release, which may
    /// differ from the one pressed.
    /// </summary>
    private void LateUpdate_ObjectSelected_ReclickMouseDownOnNewSelectableObject()
    {
        if (!VerifyActiveObject()) { return; }

        if (InputManager.IsDown(KeyInputID.MainAction))
        {
            return;
        }

        // If we just tried dragging the camera, don't treat this as a click/tap.
        if (m_playerRecentlyDraggedOrScaled)
        {
            m_playerRecentlyDraggedOrScaled = false;
            State = ObjectMovementStateID.ObjectSelected_NoMouseDown;
            ResetTapCountAndTimer();
        }
        else if (AllowTapTapToSwapObjects)
        {
            LateUpdate_ObjectSelected_ReclickMouseDownAndUpOnNewSelectableObject();
        }
        else  // We're supposed to select this new object if we've made it to this state.
        {
            DrawnObject newObj = InputManager.ObjectUnderCursor;
            if (newObj != null)
            {
                TrySelectObject(newObj);
            }
            else
            {
                // On the next tick with nothing pressed, that state relocates the active object to
                // the release point.
                State = ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnNothingSelectable;
            }
        }
    }

    /// <summary>
    /// A swap is tried only when the new object is draggable and both objects need cell placement;
    /// releasing on nothing or on the active object returns to ObjectSelected_NoMouseDown without a
    /// tap.
    /// </summary>
    private void LateUpdate_ObjectSelected_ReclickMouseDownAndUpOnNewSelectableObject()
    {
        DrawnObject newObj = InputManager.ObjectUnderCursor;
        if (newObj == null || newObj == m_activeObject)
        {
            m_playerRecentlyDraggedOrScaled = false;
            State = ObjectMovementStateID.ObjectSelected_NoMouseDown;
            ResetTapCountAndTimer();
            return;
        }

        // Allow Swaps?
        bool hadSwap = false;
        if (newObj.Definition.Draggable && m_activeObject.Definition.RequiresCellPlacement && newObj.Definition.RequiresCellPlacement)
        {
            hadSwap = m_activeObject.TrySwapObjectWith_OrMatchOverlap(newObj);
        }

        if (hadSwap)
        {
            // Trigger the swap if it's a viable swap candidate, and then wait for the button up.
            DeselectActiveObject();
            State = ObjectMovementStateID.ObjectSwapTriggered_MouseStillDown;
        }
        else
        {
            TrySelectObject(newObj);
        }
    }

    /// <summary>
    /// Checked every tick while held, not only on release: as soon as the cursor is over an enemy
    /// the attack is issued and the monster deselected.
    /// </summary>
    private void LateUpdate_MonsterSelected_ReclickMouseDownOnNonMonster()
    {
        if (VerifyActiveObject() == false) { return; }

        var objectUnderCursor = InputManager.ObjectUnderCursor;
        if (objectUnderCursor != null && objectUnderCursor.IsAnEnemy)
        {
            m_activeObject.AsMonster.InitiatePlayerDirectedAttackOn(objectUnderCursor.AsEnemy);
            m_activeObject.Deselect();
            State = ObjectMovementStateID.None;
        }
        else if (InputManager.IsDown(KeyInputID.MainAction) == false)
        {
            // If we just tried dragging the camera, don't treat this as a click/tap.
            if (m_playerRecentlyDraggedOrScaled)
            {
                m_playerRecentlyDraggedOrScaled = false;
                State = ObjectMovementStateID.ObjectSelected_NoMouseDown;
                ResetTapCountAndTimer();
            }
            else
            {
                // Monsters directed attack didn't pan out, so we trigger this state so that whatever the mouse is over will be processed
                LateUpdate_ObjectSelected_ReclickMouseDownOnNothingSelectable_MouseReleased_TryRelocateObject();
            }
        }
    }

    /// <summary>
    /// Nothing happens until release; a recent camera drag cancels the relocation.
    /// </summary>
    private void LateUpdate_ObjectSelected_ReclickMouseDownOnNothingSelectable()
    {
        if (VerifyActiveObject() && InputManager.IsDown(KeyInputID.MainAction) == false)
        {
            // If we just tried dragging the camera, don't treat this as a click/tap.
            if (m_playerRecentlyDraggedOrScaled)
            {
                m_playerRecentlyDraggedOrScaled = false;
                State = ObjectMovementStateID.ObjectSelected_NoMouseDown;
                ResetTapCountAndTimer();
            }
            else
            {
                LateUpdate_ObjectSelected_ReclickMouseDownOnNothingSelectable_MouseReleased_TryRelocateObject();
            }
        }
    }

    /// <summary>
    /// Uses the raw pointer, not the drag offset; an out-of-bounds release keeps the selection and
    /// only returns to ObjectSelected_NoMouseDown.
    /// </summary>
    private void LateUpdate_ObjectSelected_ReclickMouseDownOnNothingSelectable_MouseReleased_TryRelocateObject()
    {
        Vector3 mouseInWorldSpace = CameraManager.Camera.ScreenToWorldPoint(new Vector3(InputManager.MouseFingerX, InputManager.MouseFingerY, 0));
        Vector2 cell = Board.MapWorldToGrid(new Vector2(mouseInWorldSpace.x, mouseInWorldSpace.y));
        int x = (int)cell.x;
        int y = (int)cell.y;

        // @NOTE: DON'T want to force into bounds here.
        if (Singleton<Board>.Instance.InBounds(x, y) == false)
        {
            State = ObjectMovementStateID.ObjectSelected_NoMouseDown;
            ResetTapCountAndTimer();
            return;
        }

        // Object MUST and can be placed into this position, then set to move there and get dropped.
        if (m_activeObject.RequiresCellPlacement)
        {
            // The metacell is centred on the pointer and sized for the object; the move happens
            // only if the object can be dragged, the metacell can hold it, and the object does not
            // already fully occupy it. Either way the selection ends, and only the failure branch
            // also resets the tap window.
            MetaCell metaCell = Singleton<Board>.Instance.GetMetaCell_CenteredOn(mouseInWorldSpace.x, mouseInWorldSpace.y, m_activeObject);
            if (m_activeObject.IsInADraggableState() && metaCell.CanBeOccupiedBy(m_activeObject)
                && (metaCell.IsFullyOccupiedBy(m_activeObject) == false))
            {
                m_activeObject.UpdateDragOrClickTargetCell(metaCell, true);
                if (m_activeObject.State == MatchStateID.SwoopingToCell)
                {
                    // Marks the swoop that UpdateDragOrClickTargetCell started as player-directed.
                    m_activeObject.m_userDirectedOnGridSwoop = true;
                }
                DeselectActiveObject();
                State = ObjectMovementStateID.None;
            }
            else
            {
                DeselectActiveObject();
                State = ObjectMovementStateID.None;
                ResetTapCountAndTimer();
            }
        }
        else
        {
            // Enemies can DRAG off grid! Why? Because this is a valid state, but it should always assume we dragged over a grid that's not in the highlighted option spots.
            // Thus, it will always swoop there, and ignore the false.
            if (m_activeObject.IsInADraggableState() && m_activeObject.Dragging_CanBeMovedMOM())
            {
                m_activeObject.SwoopOffGridTo(mouseInWorldSpace.x, mouseInWorldSpace.y, true, true);
            }
            DeselectActiveObject();
            State = ObjectMovementStateID.None;
        }
    }

    /// <summary>
    /// Any handler calling this abandons the interaction when the selection is gone, dying or
    /// flying to the UI, and the object still becomes m_previousObject through
    /// DeselectActiveObject.
    /// </summary>
    private bool VerifyActiveObject()
    {
        if (m_activeObject == null || m_activeObject.IsDying() || m_activeObject.IsFlyingToUI())
        {
            DeselectActiveObject();
            State = ObjectMovementStateID.None;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Holding past the threshold starts a drag; releasing counts a tap or double tap if the timer
    /// is open and then always deselects, so tapping a selected object again unselects it.
    /// </summary>
    private void LateUpdate_ObjectSelected_ReclickMouseDownOnSameObject()
    {
        m_tapTimer.Update(Time.deltaTime);

        if (InputManager.IsDown(KeyInputID.MainAction))
        {
            if (m_activeObject.IsInADraggableState())
            {
                TryInitiatingObjectDrag();
            }
        }
        else
        {
            if (m_tapTimer.Done == false)
            {
                m_numTaps += 1;
                if (CheckForDoubleTapOn(m_activeObject) == false)
                {
                    m_activeObject.Tapped();
                }
            }
            DeselectActiveObject();
        }
    }

    /// <summary>
    /// Each held tick places the object under the offset pointer; for cell-placed objects over the
    /// board it first updates the target metacell, so the drop has a current target.
    /// </summary>
    private void LateUpdate_ObjectDragging()
    {
        if (VerifyActiveObject() == false) { return; }

        if (InputManager.IsDown(KeyInputID.MainAction))
        {
            Vector3 mouseInWorldSpace = CameraManager.Camera.ScreenToWorldPoint(new Vector3(InputManager.MouseFingerX, InputManager.MouseFingerY, 0));
            if (k_useOffsetMousePosition)
            {
                mouseInWorldSpace = CameraManager.Camera.ScreenToWorldPoint(new Vector3(OffsetMouseX, OffsetMouseY, 0));
            }

            // Query the target metacell position
            if (m_activeObject.RequiresCellPlacement
                && Singleton<Board>.Instance.InBounds_WorldSpace(mouseInWorldSpace.x, mouseInWorldSpace.y))
            {
                MetaCell metaCell = Singleton<Board>.Instance.GetMetaCell_CenteredOn(mouseInWorldSpace.x, mouseInWorldSpace.y, m_activeObject);
                m_activeObject.UpdateDragOrClickTargetCell(metaCell);
                if (m_activeObject.State == MatchStateID.SwoopingToCell)
                {
                    m_activeObject.m_userDirectedOnGridSwoop = true;
                }
            }

            // Move the object
            if (m_activeObject.Dragging_CanBeMovedMOM())
            {
                // Taken before SetRootPosition so OnDrag receives this tick's world-space
                // movement.
                Vector2 delta = new Vector2(mouseInWorldSpace.x - m_activeObject.X, mouseInWorldSpace.y - m_activeObject.Y);
                m_activeObject.SetRootPosition(mouseInWorldSpace.x, mouseInWorldSpace.y);
                m_activeObject.OnDrag(delta);
            }
        }
        else
        {
            // When the player drops it, we're going to enforce that a dragged object stays somewhere valid
            m_activeObject.PlayerDroppedFromDrag();
            DeselectActiveObject();
        }
    }

    /// <summary>
    /// Below the threshold the state is unchanged, so releasing still counts as a tap.
    /// </summary>
    private void TryInitiatingObjectDrag()
    {
        if (MovedFarEnoughToInitiateDrag())
        {
            State = ObjectMovementStateID.ObjectDragging;
            m_activeObject.StartingDrag();
        }
    }

    /// <summary>
    /// Strict comparison: with the 0.1 limit, a move of exactly 0.1 inches is not a drag, while
    /// 0.15 inches is.
    /// </summary>
    private bool MovedFarEnoughToInitiateDrag()
    {
        Vector3 actual = new Vector3(InputManager.MouseFingerX, InputManager.MouseFingerY, 0);
        Vector3 original = new Vector3(m_originalClickPoint.x, m_originalClickPoint.y, 0);

        return InputManager.ScreenToInches(Vector3.Distance(actual, original)) > k_screenInchesToInitiateObjectDrag;
    }

    /// <summary>
    /// A non-selectable target is ignored and State unchanged; a different current object is
    /// deselected first and becomes m_previousObject. m_activeObject is assigned before recording
    /// the click, because the offset is computed from its root.
    /// </summary>
    private void TrySelectObject(DrawnObject target)
    {
        if (target.IsInASelectableState())
        {
            if (m_activeObject != null && m_activeObject != target)
            {
                DeselectActiveObject();
            }

            m_activeObject = target;
            RecordOriginalClickPointAndOffset();
            m_activeObject.Select();
            m_tapTimer.Reset();
            State = ObjectMovementStateID.ObjectSelected_MouseDown;
        }
    }

    /// <summary>
    /// Ignores calls for any object other than the active one; the flag keeps a call that came from
    /// the object's own Deselect from calling Deselect on it again.
    /// </summary>
    public void DeselectIfActiveObject(DrawnObject toDeselect, bool calledFromDrawnObjectDeselect)
    {
        if (toDeselect == null || toDeselect != m_activeObject) { return; }
        DeselectActiveObject(calledFromDrawnObjectDeselect);
    }

    private void DeselectActiveObject(bool calledFromDrawnObjectDeselect = false)
    {
        // State resets even when nothing was active.
        State = ObjectMovementStateID.None;
        if (m_activeObject != null)
        {
            m_previousObject = m_activeObject;
            m_activeObject = null;

            if (calledFromDrawnObjectDeselect == false)
            {
                m_previousObject.Deselect();
            }

        }
    }

    private void RecordOriginalClickPointAndOffset()
    {
        m_originalClickPoint = InputManager.MouseFingerPosition;

        if (m_activeObject == null)
        {
            GuiManager.ErrorMessage("MasterObjectMover::RecordOriginalClickPointAndOffset() was called with a null m_activeObject. This should not happen. If you have any details about what happened, please send them to Jordan.");
            return;
        }

        Camera c = CameraManager.Camera;
        float rootX = m_activeObject.Root.transform.position.x;
        Vector3 rp = m_activeObject.Root.transform.position;
        Vector3 sp = c.WorldToScreenPoint(new Vector3(rootX, rp.y, 0));
        // Offset is the root's screen position minus the click point, added back to the pointer by
        // OffsetMouseX and OffsetMouseY while dragging.
        m_originalClickPointOffsetFromRoot = new Vector2(sp.x, sp.y) - m_originalClickPoint;
    }

    /// <summary>
    /// Also true when the press is over empty space, since a null object under the cursor differs
    /// from the active object.
    /// </summary>
    public static bool HasSelectedObjectAndClickOnDifferentObject()
    {
        if (Instance.m_activeObject == null)
        {
            return false;
        }

        if (InputManager.IsDown(KeyInputID.MainAction) == false)
        {
            return false;
        }
        return (InputManager.ObjectUnderCursor != Instance.m_activeObject);
    }

    public static bool IsDraggingObject()
    {
        if (Instance.m_activeObject == null)
        {
            return false;
        }
        return (Instance.State == ObjectMovementStateID.ObjectDragging);
    }
}
