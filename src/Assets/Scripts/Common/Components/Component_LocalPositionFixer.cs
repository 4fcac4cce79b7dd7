/*
 * Keeps the owner's local-position animation target inside the movement bounds reported by the
 * tween component by clamping its local x and y. Start looks up DrawnObject and
 * Component_BaseAnimTween on the same GameObject and removes this component if either is missing.
 * Update counts down a frame delay before it reads the bounds, and restarts the count whenever the
 * bounds come back null. Once bounds exist, each Update writes a clamped position only if x or y
 * left the range, and z is never changed.
 */
using UnityEngine;

public class Component_LocalPositionFixer : MonoBehaviour
{
    /// <summary>
    /// Frame countdown before bounds are read. Starting at 5, the fifth Update brings it to 0 and
    /// reads the bounds, so clamping starts on the sixth Update.
    /// </summary>
    private int m_frameDelay = 5;
    private GameObject m_localPositionAnimTarget;
    private Component_BaseAnimTween m_baseTween;
    private DrawnObject m_owner;
    /// <summary>
    /// Read once when the countdown ends and never refreshed afterwards.
    /// </summary>
    private UberBounds m_allowedTweenMovementBounds;

    private void Start()
    {
        m_owner = GetComponent<DrawnObject>();
        m_baseTween = GetComponent<Component_BaseAnimTween>();

        if (m_owner == null || m_baseTween == null)
        {
            Destroy((Object)this);
            return;
        }

        m_localPositionAnimTarget = m_owner.LocalPositionAnimTarget;
    }

    private void Update()
    {
        // Unity's overloaded == treats destroyed objects as null, so this component removes itself
        // once the owner, the target or the tween is gone.
        if (m_owner == null || gameObject == null || m_localPositionAnimTarget == null || m_baseTween == null || m_localPositionAnimTarget == null)
        {
            Destroy((Object)this);
            return;
        }

        if (m_frameDelay > 0)
        {
            m_frameDelay--;
            if (m_frameDelay == 0)
            {
                m_allowedTweenMovementBounds = m_baseTween.GetMovementBounds();
                if (m_allowedTweenMovementBounds == null)
                {
                    // Null bounds restart the full five-frame wait, so the clamping code below
                    // only runs with non-null bounds.
                    m_frameDelay = 5;
                }
            }

            return;
        }

        bool shouldFix = false;
        float newX = m_localPositionAnimTarget.transform.localPosition.x;
        float newY = m_localPositionAnimTarget.transform.localPosition.y;

        // Each axis is clamped on its own. For example, with Left -2, Right 2 and x 3.5, newX
        // becomes 2.
        if (m_localPositionAnimTarget.transform.localPosition.x < m_allowedTweenMovementBounds.Left)
        {
            newX = m_allowedTweenMovementBounds.Left;
            shouldFix = true;
        }
        else if (m_localPositionAnimTarget.transform.localPosition.x > m_allowedTweenMovementBounds.Right)
        {
            newX = m_allowedTweenMovementBounds.Right;
            shouldFix = true;
        }

        if (m_localPositionAnimTarget.transform.localPosition.y < m_allowedTweenMovementBounds.Bottom)
        {
            newY = m_allowedTweenMovementBounds.Bottom;
            shouldFix = true;
        }
        else if (m_localPositionAnimTarget.transform.localPosition.y > m_allowedTweenMovementBounds.Top)
        {
            newY = m_allowedTweenMovementBounds.Top;
            shouldFix = true;
        }

        // The transform is only written when at least one axis was clamped.
        if (shouldFix)
        {
            m_localPositionAnimTarget.transform.localPosition = new Vector3(newX, newY, m_localPositionAnimTarget.transform.localPosition.z);
        }
    }
}
