using System.Collections.Generic;
using UnityEngine;

/// The player's pointer (mouse or first finger) for gameplay: where it is, whether the main action is down
/// or just pressed, what board object / cell / NGUI object is under it; it drags and zooms the camera.
/// Game.LateUpdate (or GGCamp) calls LateUpdate_PlayingState / LateUpdate_WorldMap, then FinalUpdate at the end of the frame.
public static class InputManager
{
    const float k_zoomPerScrollUnit = 1f;
    const float k_defaultDpi = 160f;

    public static bool allowDrag = true;
    public static bool IsZoomDisabled = false;
    public static int m_fingerCount;

    static bool s_mainActionDown;
    static bool s_mainActionDownLastFrame;
    static bool s_mainActionJustPressed;    // read in LateUpdate; Update scripts see it in the frame that follows
    static Vector2 s_position;
    static Vector2 s_lastPosition;
    static bool s_draggingCamera;
    static float s_lastPinchDistance = -1f;

    public static int MouseFingerX { get { return (int)s_position.x; } }
    public static int MouseFingerY { get { return (int)s_position.y; } }
    public static Vector2 MouseFingerPosition { get { return s_position; } }
    public static float MouseFingerXPercent { get { return Screen.width > 0 ? s_position.x / Screen.width : 0f; } }
    public static float MouseFingerYPercent { get { return Screen.height > 0 ? s_position.y / Screen.height : 0f; } }
    public static bool MainActionDown { get { return s_mainActionJustPressed; } }

    public static bool IsDown( KeyInputID key )
    {
        return key == KeyInputID.MainAction && s_mainActionDown;
    }

    public static bool InputJustPressed( KeyInputID key )
    {
        return key == KeyInputID.MainAction && s_mainActionJustPressed;
    }

    /// The NGUI object under the pointer (a button or panel), or null when the pointer is over the world.
    public static GameObject NGUI_TouchedObject { get { return UICamera.hoveredObject; } }

    public static Vector3 MouseFingerWorldPosition
    {
        get
        {
            Camera cam = CameraManager.Camera;
            return cam != null ? cam.ScreenToWorldPoint( new Vector3( s_position.x, s_position.y, 0f ) ) : (Vector3)s_position;
        }
    }

    public static Cell CellUnderCursor
    {
        get
        {
            if( Board.Instance == null )
            {
                return null;
            }
            Vector3 world = MouseFingerWorldPosition;
            return Board.Instance.GetCell( world.x, world.y );
        }
    }

    /// The board object under the pointer: the occupant of the cell, else the off-grid object drawn there.
    public static DrawnObject ObjectUnderCursor
    {
        get
        {
            if( NGUI_TouchedObject != null )
            {
                return null;
            }
            Cell cell = CellUnderCursor;
            if( cell != null && cell.Occupied )
            {
                return cell.Occupant;
            }
            Vector3 world = MouseFingerWorldPosition;
            DrawnObject best = null;
            float bestDistance = float.MaxValue;
            foreach( DrawnObject obj in DrawnObject.GetAllDrawnObjects() )
            {
                if( obj.IsIcon || obj.IsDying() || obj.RequiresCellPlacement )
                {
                    continue;
                }
                Renderer r = obj.Renderer;
                if( r == null || !r.bounds.Contains( new Vector3( world.x, world.y, r.bounds.center.z ) ) )
                {
                    continue;
                }
                float distance = ( obj.DrawnCenter - (Vector2)world ).sqrMagnitude;
                if( distance < bestDistance )
                {
                    bestDistance = distance;
                    best = obj;
                }
            }
            return best;
        }
    }

    public static float ScreenToInches( float pixels )
    {
        float dpi = Screen.dpi > 0f ? Screen.dpi : k_defaultDpi;
        return pixels / dpi;
    }

    static void ReadPointer()
    {
        m_fingerCount = Input.touchCount;
        if( m_fingerCount > 0 )
        {
            s_position = Input.GetTouch( 0 ).position;
            // A lifted finger is reported once more, in its Ended phase, where it was lifted.
            s_mainActionDown = Input.GetTouch( 0 ).phase != TouchPhase.Ended && Input.GetTouch( 0 ).phase != TouchPhase.Canceled;
        }
        else
        {
            s_position = Input.mousePosition;
            s_mainActionDown = Input.GetMouseButton( 0 );
        }
        s_mainActionJustPressed = s_mainActionDown && !s_mainActionDownLastFrame;
    }

    static void UpdateCameraDragAndZoom( bool objectsCanBeDragged )
    {
        CameraManager camera = CameraManager.Instance;
        if( camera == null )
        {
            return;
        }

        if( !IsZoomDisabled )
        {
            float scroll = Input.GetAxis( "Mouse ScrollWheel" );
            if( scroll != 0f )
            {
                camera.Zoom = camera.Zoom - scroll * k_zoomPerScrollUnit * camera.Zoom;
            }
            if( m_fingerCount >= 2 )
            {
                float pinch = Vector2.Distance( Input.GetTouch( 0 ).position, Input.GetTouch( 1 ).position );
                if( s_lastPinchDistance > 0f && pinch > 0f )
                {
                    camera.Zoom = camera.Zoom * ( s_lastPinchDistance / pinch );
                }
                s_lastPinchDistance = pinch;
            }
            else
            {
                s_lastPinchDistance = -1f;
            }
        }

        // An object held down (selected under the pointer, about to be dragged) or dragged moves, not the camera.
        ObjectMovementStateID held = MasterObjectMover.Instance.State;
        bool objectIsBeingMoved = objectsCanBeDragged && ( MasterObjectMover.IsDraggingObject() || held == ObjectMovementStateID.ObjectSelected_MouseDown
            || held == ObjectMovementStateID.ObjectSelected_ReclickMouseDownOnSameObject );
        if( allowDrag && s_mainActionDown && s_mainActionDownLastFrame && !objectIsBeingMoved
            && NGUI_TouchedObject == null && m_fingerCount < 2 )
        {
            Camera cam = CameraManager.Camera;
            if( cam != null && s_position != s_lastPosition )
            {
                Vector3 now = cam.ScreenToWorldPoint( new Vector3( s_position.x, s_position.y, 0f ) );
                Vector3 before = cam.ScreenToWorldPoint( new Vector3( s_lastPosition.x, s_lastPosition.y, 0f ) );
                camera.Drag( new Vector2( now.x - before.x, now.y - before.y ) );
                s_draggingCamera = true;
            }
        }
        else if( s_draggingCamera && !s_mainActionDown )
        {
            camera.EndDrag();
            s_draggingCamera = false;
        }
    }

    public static void LateUpdate_PlayingState()
    {
        ReadPointer();
        UpdateCameraDragAndZoom( true );
        MasterObjectMover.Instance.LateUpdate_Custom();
    }

    public static void LateUpdate_WorldMap()
    {
        ReadPointer();
        UpdateCameraDragAndZoom( false );
    }

    /// End of frame: this frame's pointer becomes "last frame" for the next one.
    public static void FinalUpdate()
    {
        s_mainActionDownLastFrame = s_mainActionDown;
        s_lastPosition = s_position;
    }
}
