using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A help arrow that bobs up and down to point at something (a goal, the tome tip, the quest star).
/// Live arrows register themselves by type so that the game can hide every arrow of a type once the player
/// has done what it pointed at.
/// </summary>
public class BouncingArrow : MonoBehaviour
{
    public HelpArrowTypeID ArrowType = HelpArrowTypeID.NONE;
    public float BounceHeight = 0.25f;
    public float BouncesPerSecond = 1.5f;

    static readonly List<BouncingArrow> s_liveArrows = new List<BouncingArrow>();

    Vector3 m_restPosition;
    float m_time;

    void OnEnable()
    {
        m_restPosition = transform.localPosition;
        m_time = 0f;
        if (!s_liveArrows.Contains(this))
        {
            s_liveArrows.Add(this);
        }
    }

    void OnDisable()
    {
        transform.localPosition = m_restPosition;
        s_liveArrows.Remove(this);
    }

    void OnDestroy()
    {
        s_liveArrows.Remove(this);
    }

    void Update()
    {
        m_time += Time.deltaTime;
        float offset = Mathf.Abs(Mathf.Sin(m_time * BouncesPerSecond * Mathf.PI)) * BounceHeight;
        transform.localPosition = m_restPosition + new Vector3(0f, offset, 0f);
    }

    /// <summary>Hides every live arrow of the given type.</summary>
    public static void Disable(HelpArrowTypeID arrowType)
    {
        foreach (BouncingArrow arrow in s_liveArrows.ToArray())
        {
            if (arrow != null && arrow.ArrowType == arrowType)
            {
                arrow.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>Forgets the arrows of the scene being left (they are destroyed with it).</summary>
    public static void SceneExitCleanup()
    {
        s_liveArrows.Clear();
    }
}
