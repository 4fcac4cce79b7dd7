using System.Collections.Generic;
using UnityEngine;

/// Lets a dragon shoot at its targets: every shot interval each target loses one hit point.
public class Component_ProjectileLauncher : MonoBehaviour
{
    public float m_shotInterval = 1f;
    public int m_damagePerShot = 1;

    private readonly List<DrawnObject> m_targets = new List<DrawnObject>();
    private float m_timeToNextShot;

    public void StartShootingAt( DrawnObject target )
    {
        if( target != null && !m_targets.Contains( target ) )
        {
            m_targets.Add( target );
            m_timeToNextShot = m_shotInterval;
        }
    }

    public void StopShootingAt( DrawnObject target )
    {
        m_targets.Remove( target );
    }

    void Update()
    {
        if( m_targets.Count == 0 )
        {
            return;
        }
        m_timeToNextShot -= Time.deltaTime;
        if( m_timeToNextShot > 0f )
        {
            return;
        }
        m_timeToNextShot = m_shotInterval;
        foreach( DrawnObject target in m_targets.ToArray() )
        {
            if( target == null || !target.Verify() || target.Killed )
            {
                m_targets.Remove( target );
                continue;
            }
            target.TakeDamage( m_damagePerShot );
        }
    }
}
