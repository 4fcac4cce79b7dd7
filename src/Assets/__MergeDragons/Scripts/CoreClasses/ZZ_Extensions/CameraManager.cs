using System;
using System.Collections.Generic;
using UnityEngine;

/// The game camera: zoom (orthographic size) within [zoomMin, zoomMax], position kept inside the board
/// bounds, dragging with residual glide, following a target and swooping to a point.
public class CameraManager : MonoBehaviour
{
    public static CameraManager Instance;

    /// How long a drag keeps gliding after release, per scene.
    public static Dictionary<SceneID, float> s_residualDragTimesPerScene = new Dictionary<SceneID, float>
    {
        { SceneID.Scene_Level, 0.35f },
        { SceneID.Scene_WorldMap, 0.5f },
        { SceneID.Scene_WorldMap_v2, 0.5f },
    };

    public static Camera Camera { get { return Instance != null && Instance.m_camera != null ? Instance.m_camera : UnityEngine.Camera.main; } }
    public static Camera UIVFX_Camera { get { return Instance != null && Instance.m_uiVfxCamera != null ? Instance.m_uiVfxCamera : Camera; } }

    public Camera m_camera;
    public Camera m_uiVfxCamera;

    public Bounds bounds;
    public float zoomMin = 1f;
    public float zoomMax = 12f;
    public bool isLocked;
    public bool LockedToHorizontal;
    public float residualDragTime = 0.35f;
    public float m_baseZoom = 5f;

    private float m_zoom = 5f;
    private float m_oldZoom = -1f;
    private DrawnObject m_followTarget;
    private bool m_followOnlyOnce;
    private Vector2 m_centerOffset;      // world offset of the visible centre (for menus covering part of the screen)
    private bool m_swooping;
    private Vector2 m_swoopTarget;
    private float m_swoopSpeed;
    private Action m_swoopComplete;
    private bool m_dragging;
    private float m_preDragBuffer;
    private Vector2 m_dragVelocity;
    private float m_residualDragLeft;

    public float Zoom
    {
        get { return m_zoom; }
        set
        {
            m_zoom = Mathf.Clamp( value, zoomMin, zoomMax );
            if( Camera != null ) Camera.orthographicSize = m_zoom;
        }
    }

    /// Scale that keeps an object the same size on screen whatever the zoom.
    public float ZoomCounteractionScale { get { return m_zoom / m_baseZoom; } }

    void Awake()
    {
        Instance = this;
        if( m_camera == null ) m_camera = GetComponent<Camera>();
        if( Camera != null ) m_zoom = Camera.orthographicSize > 0f ? Camera.orthographicSize : m_zoom;
    }

    void OnDestroy()
    {
        if( Instance == this ) Instance = null;
    }

    Vector3 Position
    {
        get { return Camera != null ? Camera.transform.position : transform.position; }
        set
        {
            if( Camera != null ) Camera.transform.position = value;
            else transform.position = value;
        }
    }

    public void CenterAt( float x, float y )
    {
        m_swooping = false;
        Position = new Vector3( x - m_centerOffset.x, y - m_centerOffset.y, Position.z );
        StayInBounds();
    }

    public void SwoopTo( float x, float y, Action onComplete = null, float speed = 0.075f )
    {
        m_swoopTarget = new Vector2( x, y );
        m_swoopSpeed = Mathf.Clamp01( speed );
        m_swoopComplete = onComplete;
        m_swooping = true;
        m_followTarget = null;
    }

    public void SetFollowTarget( DrawnObject target, bool onlyOnce = false )
    {
        m_followTarget = target;
        m_followOnlyOnce = onlyOnce;
    }

    /// Offsets (in screen pixels) of the part of the screen that menus cover; the camera centres things in the rest.
    public void SetCameraCenterOffset( float left, float right, float top, float bottom )
    {
        float unitsPerPixel = Screen.height > 0 ? ( 2f * m_zoom ) / Screen.height : 0f;
        m_centerOffset = new Vector2( ( left - right ) * 0.5f * unitsPerPixel, ( bottom - top ) * 0.5f * unitsPerPixel );
    }

    public bool CameraBeingDragged()
    {
        return m_dragging && m_preDragBuffer <= 0f;
    }

    public bool CameraInPreDragBuffer()
    {
        return m_dragging && m_preDragBuffer > 0f;
    }

    /// Drag the camera by a world delta (from the input); a short buffer separates taps from drags.
    public void Drag( Vector2 worldDelta )
    {
        if( isLocked )
        {
            return;
        }
        if( !m_dragging )
        {
            m_dragging = true;
            m_preDragBuffer = 0.05f;
        }
        if( LockedToHorizontal ) worldDelta.y = 0f;
        m_dragVelocity = Time.deltaTime > 0f ? worldDelta / Time.deltaTime : Vector2.zero;
        Vector3 p = Position;
        Position = new Vector3( p.x - worldDelta.x, p.y - worldDelta.y, p.z );
        StayInBounds();
    }

    public void EndDrag()
    {
        m_dragging = false;
        m_residualDragLeft = residualDragTime;
    }

    public void CheckForZoom()
    {
        if( !Mathf.Approximately( m_oldZoom, m_zoom ) )
        {
            Zoom = m_zoom;
            m_oldZoom = m_zoom;
        }
    }

    public void StayInBounds()
    {
        if( bounds.size == Vector3.zero || Camera == null || DEBUG.CameraBoundsUnlocked )
        {
            return;
        }
        float halfHeight = m_zoom;
        float halfWidth = m_zoom * ( Screen.height > 0 ? (float)Screen.width / Screen.height : 1f );
        Vector3 p = Position;
        float minX = bounds.min.x + halfWidth, maxX = bounds.max.x - halfWidth;
        float minY = bounds.min.y + halfHeight, maxY = bounds.max.y - halfHeight;
        float x = minX > maxX ? bounds.center.x : Mathf.Clamp( p.x, minX, maxX );
        float y = minY > maxY ? bounds.center.y : Mathf.Clamp( p.y, minY, maxY );
        if( LockedToHorizontal ) y = p.y;
        Position = new Vector3( x, y, p.z );
    }

    /// Called by the scene's owner after the gameplay update, so the camera moves after the objects.
    public void LateUpdate_Custom()
    {
        if( m_dragging && m_preDragBuffer > 0f )
        {
            m_preDragBuffer -= Time.deltaTime;
        }
        if( !m_dragging && m_residualDragLeft > 0f )
        {
            float t = m_residualDragLeft / Mathf.Max( 0.0001f, residualDragTime );
            Vector3 p = Position;
            Position = new Vector3( p.x - m_dragVelocity.x * t * Time.deltaTime, p.y - m_dragVelocity.y * t * Time.deltaTime, p.z );
            m_residualDragLeft -= Time.deltaTime;
        }
        if( m_swooping )
        {
            Vector3 p = Position;
            Vector2 next = Vector2.Lerp( new Vector2( p.x, p.y ), m_swoopTarget - m_centerOffset, m_swoopSpeed );
            Position = new Vector3( next.x, next.y, p.z );
            StayInBounds();
            Vector2 clamped = new Vector2( Position.x, Position.y );
            bool stuck = ( clamped - next ).sqrMagnitude > 0f && ( clamped - new Vector2( p.x, p.y ) ).sqrMagnitude < 1e-8f;
            if( stuck || ( next - ( m_swoopTarget - m_centerOffset ) ).magnitude < 0.01f )
            {
                m_swooping = false;
                Action done = m_swoopComplete;
                m_swoopComplete = null;
                done?.Invoke();
            }
        }
        else if( m_followTarget != null )
        {
            if( !m_followTarget.Verify() )
            {
                m_followTarget = null;
            }
            else
            {
                Vector2 c = m_followTarget.DrawnCenter;
                Position = new Vector3( c.x - m_centerOffset.x, c.y - m_centerOffset.y, Position.z );
                if( m_followOnlyOnce ) m_followTarget = null;
            }
        }
        CheckForZoom();
        StayInBounds();
    }

    public SaveData_Camera GetSaveDataObject()
    {
        SaveData_Camera data = new SaveData_Camera();
        data.m_position = Position;
        data.m_orthographicSize = m_zoom;
        return data;
    }

    public void InitFromSaveData( SaveData_Camera data )
    {
        if( data == null )
        {
            return;
        }
        Position = data.m_position;
        Zoom = data.m_orthographicSize > 0f ? data.m_orthographicSize : m_zoom;
        StayInBounds();
    }
}
