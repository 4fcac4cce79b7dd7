using UnityEngine;

/// An object that dragons build: build progress adds up to the work needed, then it is done.
public class Component_Constructible : MonoBehaviour
{
    public float m_workNeeded = 100f;
    public float m_progress;

    public bool Done { get { return m_progress >= m_workNeeded; } }
    public float ProgressRatio { get { return m_workNeeded <= 0f ? 1f : Mathf.Clamp01( m_progress / m_workNeeded ); } }

    public void AddProgress( float amount )
    {
        m_progress = Mathf.Min( m_workNeeded, m_progress + amount );
    }
}
