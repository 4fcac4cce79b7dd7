using UnityEngine;

/// An object that dragons work on (the Dragonia monuments): work progress adds up to the work needed.
public class WorkableOn : MonoBehaviour
{
    public float m_workNeeded;
    public float m_workDone;

    public bool Done { get { return m_workNeeded > 0f && m_workDone >= m_workNeeded; } }
    public float ProgressRatio { get { return m_workNeeded <= 0f ? 0f : Mathf.Clamp01( m_workDone / m_workNeeded ); } }

    public void Init( float workNeeded )
    {
        m_workNeeded = workNeeded;
    }

    public void AddWorkProgress( float amount )
    {
        m_workDone = Mathf.Min( m_workNeeded, m_workDone + amount );
    }
}
