using UnityEngine;

/// <summary>
/// Fits an attached DrawnObject inside this object's BoxCollider (times m_scale), centres it,
/// optionally sits it on the collider's bottom edge, then makes it visible. The setup runs lazily
/// from Update, so it can wait until an object is attached and measurable.
/// </summary>
public class Component_NGUI_DrawnObjectIcon : MonoBehaviour
{
    /// <summary>
    /// The UIWidget that the icon will render on top of.
    /// This script will add a Component_RenderQueueModifier to the DrawnObject
    /// and use the provided UIWidget to make sure it draws in front of it.
    /// </summary>
    public UIWidget m_drawInFrontOf;

    /// <summary>
    /// The scale that should be multiplied against the base scale of the icon.
    /// </summary>
    public float m_scale = 1;

    private DrawnObject m_drawnObject;
    private UIAnchor m_anchor;
    private Bounds m_drawnObjectBounds;
    private bool m_initializedVisibility = false;
    private bool m_started = false;
    private bool m_alignToBottom = true;
    private RenderQueueModifierID m_renderQueueModifier;

    /// <summary>
    /// Gets the drawn object.
    /// </summary>
    /// <value>The drawn object.</value>
    public DrawnObject DrawnObj { get { return m_drawnObject; } }

    /// <summary>
    /// Do we currently have a drawn object attached?
    /// </summary>
    public bool HasDrawnObject
    {
        get
        {
            return m_drawnObject.IsNotNull();
        }
    }

    /// <summary>
    /// Gets the prefab name of the DrawnObject if it is not null.
    /// </summary>
    /// <value>The name of the prefab.</value>
    public string PrefabNameOfDrawnObject
    {
        get
        {
            if (m_drawnObject.IsNull())
            {
                return string.Empty;
            }

            return m_drawnObject.Definition.PrefabName;
        }
    }

    /// <summary>
    /// Call this to tell the Component_NGUI_DrawnObjectIcon to use the provided DrawnObject.
    /// </summary>
    /// <param name="drawnObject">Drawn object.</param>
    public void AttachDrawnObject(DrawnObject drawnObject, bool alignToBottom)
    {
        AttachDrawnObject(drawnObject, alignToBottom, RenderQueueModifierID.FRONT);
    }

    /// <summary>
    /// Any previous icon is destroyed before the new one is taken. Clearing both flags makes the
    /// next Update rerun Init and the visibility step. Setting enabled makes sure Update runs.
    /// </summary>
    public void AttachDrawnObject(DrawnObject drawnObject, bool alignToBottom, RenderQueueModifierID renderQueueModifier)
    {
        if (m_drawnObject.IsNotNull())
        {
            m_drawnObject.DestroyDrawnObject_UI_Icon();
        }

        m_drawnObject = drawnObject;
        m_alignToBottom = alignToBottom;
        m_started = false;
        m_initializedVisibility = false;
        m_renderQueueModifier = renderQueueModifier;
        enabled = true;
    }

    void Init()
    {
        if (VerifyState() == false)
        {
            return;
        }

        SetAnchor();

        m_drawnObjectBounds = Globals.GetTotalBounds(m_drawnObject.Root);
        // A zero width would make the fit below divide by zero. In that case m_started stays
        // false, so Update tries Init again on the next frame.
        if (0 != m_drawnObjectBounds.size.x)
        {
            ScaleToFitInTargetBounds();
            ShiftPositionToAccountForOffCenterPivot();
            Align();

            if (m_drawInFrontOf.IsNotNull())
            {
                (m_drawnObject.Root.GetComponent<Component_RenderQueueModifier>()
                    ?? m_drawnObject.Root.AddComponent<Component_RenderQueueModifier>()).Init(m_drawInFrontOf, m_renderQueueModifier);
            }
            else
            {
                GuiManager.ErrorMessage("Could not find main widget on Component_NGUI_DrawnObjectIcon.");
            }

            // This must follow ScaleToFitInTargetBounds, because it reads the root scale that the
            // fit just set.
            ScaleParticles();

            m_started = true;
        }
    }

    void Update()
    {
        if (m_drawnObject.IsNotNull())
        {
            // Init repeats every frame until it finishes, for example while the bounds still
            // measure zero wide.
            if (m_started == false)
            {
                Init();
            }

            if (m_initializedVisibility == false)
            {
                Globals.SetVisibility(m_drawnObject.Root, VisibilityID.Visible);
                m_initializedVisibility = true;
            }
        }
    }

    void OnEnable()
    {
        Punch();
    }

    /// <summary>
    /// Animates the icon like it is snapping into place.
    /// </summary>
    public void Punch()
    {
        // AttachDrawnObject clears m_started before setting enabled, so the OnEnable that it
        // triggers plays no animation. Only a later re-enable of a finished icon punches.
        if (m_drawnObject.IsNotNull() && m_started)
        {
            ObjectAnim.PlayNewUIIconObjectAppear(m_drawnObject.Root);
        }
    }

    void SetAnchor()
    {
        // The anchor sits on the root's parent and is centred on this object, so the icon follows
        // this widget on screen.
        m_anchor = m_drawnObject.Root.transform.parent.gameObject.GetComponent<UIAnchor>()
            ?? m_drawnObject.Root.transform.parent.gameObject.AddComponent<UIAnchor>();
        
        m_anchor.uiCamera = GuiManager.UICamera;
        m_anchor.container = this.gameObject;
        m_anchor.side = UIAnchor.Side.Center;
    }

    /// <summary>
    /// Clearing m_started makes the next Update refit the icon with the new scale, measured from
    /// its current size.
    /// </summary>
    public void SetIconScale(float scale)
    {
        m_scale = scale;
        m_started = false;
    }

    void ScaleToFitInTargetBounds()
    {
        // WARNING: This function calls GetComponent every time it is called
        Vector3 colliderSize = this.GetComponent<BoxCollider>().size * m_scale;

        // This is the object's width in UI-root units divided by the collider width. Example:
        // bounds 2.0 wide at a root scale of 0.01 is 200 units. With a collider 100 wide the ratio
        // is 2, so the scale is halved.
        float width = m_drawnObjectBounds.size.x / GuiManager.k_NGUI_UIRootScale.x / colliderSize.x;
        if (0 == width)
        {
            GuiManager.ErrorMessage("Trying to initialize a DrawnObject Icon using a width of 0! That's bad. Object: " + m_drawnObject.gameObject.name);
            width = 1;
        }
        m_drawnObject.Root.transform.localScale = new Vector3(
            m_drawnObject.Root.transform.localScale.x / width,
            m_drawnObject.Root.transform.localScale.y / width,
            m_drawnObject.Root.transform.localScale.z / width);

        // The bounds are re-measured after each rescale, because the height check, the shift and
        // Align all read them.
        m_drawnObjectBounds = Globals.GetTotalBounds(m_drawnObject.Root);

        float height = m_drawnObjectBounds.size.y / GuiManager.k_NGUI_UIRootScale.y / colliderSize.y;
        // The height pass only shrinks the object further, and only when it is still taller than
        // the collider. It never enlarges it.
        if (height > 1)
        {
            m_drawnObject.Root.transform.localScale = new Vector3(
                m_drawnObject.Root.transform.localScale.x / height,
                m_drawnObject.Root.transform.localScale.y / height,
                m_drawnObject.Root.transform.localScale.z / height);

            m_drawnObjectBounds = Globals.GetTotalBounds(m_drawnObject.Root);
        }
    }

    void ShiftPositionToAccountForOffCenterPivot()
    {
        // This is messy, but I have no better solution to this problem.

        // To shift by bounds.center. This means, essentially, shift the object so its actual bounds are
        // centered on its current (0, 0). Then just make sure it is on the same Z plane as the collider.
        Vector3 shiftVector = m_drawnObject.Root.transform.position - m_drawnObjectBounds.center;
        // Z is zeroed so the object lies on the parent's local plane, as the comment above says.
        m_drawnObject.Root.transform.localPosition = new Vector3(shiftVector.x, shiftVector.y, 0);
    }

    void Align()
    {
        if (m_alignToBottom)
        {
            // Both values are half-heights in world units. Example: a collider 100 tall at root
            // scale 0.01 gives 0.5. An object 0.6 tall gives 0.3. Moving down by 0.2 puts its
            // bottom on the collider's bottom.
            float targetHeight = this.GetComponent<BoxCollider>().size.y / 2 * GuiManager.k_NGUI_UIRootScale.y;
            float drawnObjectsHeight = m_drawnObjectBounds.size.y / 2;
            float subtractThis = targetHeight - drawnObjectsHeight;

            m_drawnObject.Root.transform.localPosition = new Vector3(
                m_drawnObject.Root.transform.localPosition.x,
                m_drawnObject.Root.transform.localPosition.y - subtractThis,
                m_drawnObject.Root.transform.localPosition.z);
        }
    }

    /// <summary>
    /// An object that is not in the Icon state is destroyed and dropped here, so later frames do
    /// not retry it.
    /// </summary>
    bool VerifyState()
    {
        if (m_drawnObject.IsNull())
        {
            GuiManager.ErrorMessage("Trying to Attach a DrawnObject to UI, but the drawnObject is null for some reason. "
                + "One cause for this is if this DrawnObjectIcon component runs Start() before something has a chance to attach a DrawnObject to it. "
                + "Are you making sure this is not enabled before attaching the DrawnObject?"
                + "\nOr maybe you parented a Component_NGUI_DrawnObjectIcon in the heirarchy beneath another one, which isn't supported.");
            return false;
        }

        if (m_drawnObject.State != MatchStateID.Icon)
        {
            GuiManager.ErrorMessage("Trying to Attach a DrawnObject to UI, but it isn't in the Icon state. Use DrawnObject.CreateIcon().");
            m_drawnObject.DestroyDrawnObject();
            m_drawnObject = null;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Scale any particle systems on the drawn object that do not use hierarchy scaling.
    /// </summary>
    void ScaleParticles()
    {
        ParticleSystem[] particles = m_drawnObject.Root.GetComponentsInChildren<ParticleSystem>();

        if(particles == null)
        {
            return;
        }
        
        float scale = m_drawnObject.Root.transform.localScale.x;

        foreach(ParticleSystem ps in particles)
        {
            // Systems that use Hierarchy scaling already follow the transform. The others get
            // size, speed, shape length, velocity and gravity multiplied by the root's x scale.
            if (ps.main.scalingMode != ParticleSystemScalingMode.Hierarchy)
            {
                var main = ps.main;

                // MinMaxCurve is a struct, so each edited copy must be assigned back to its
                // module.
                var startSize = main.startSize;
                startSize.curveMultiplier *= scale;
                startSize.constant *= scale;
                startSize.constantMin *= scale;
                main.startSize = startSize;

                var startSpeed = main.startSpeed;
                startSpeed.curveMultiplier *= scale;
                startSpeed.constant *= scale;
                startSpeed.constantMin *= scale;
                main.startSpeed = startSpeed;

                if (ps.shape.enabled)
                {
                    var shape = ps.shape;
                    shape.length *= scale;
                }

                if (ps.velocityOverLifetime.enabled)
                {
                    var vol = ps.velocityOverLifetime;
                    var vx = vol.x;
                    vx.curveMultiplier *= scale;
                    vx.constant *= scale;
                    vx.constantMin *= scale;
                    vol.x = vx;

                    var vy = vol.y;
                    vy.curveMultiplier *= scale;
                    vy.constant *= scale;
                    vy.constantMin *= scale;
                    vol.y = vy;

                    var vz = vol.z;
                    vz.curveMultiplier *= scale;
                    vz.constant *= scale;
                    vz.constantMin *= scale;
                    vol.z = vz;
                }

                main.gravityModifierMultiplier *= scale;
            }
        }
    }
}
