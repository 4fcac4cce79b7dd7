using UnityEngine;

/// Shows how many taps an object has left (its label reads the remaining count).
public class Component_TapVisualizer : MonoBehaviour
{
    private DrawnObject m_owner;

    void Awake()
    {
        m_owner = GetComponent<DrawnObject>();
        if( m_owner == null ) m_owner = GetComponentInParent<DrawnObject>();
        if( m_owner != null )
        {
            m_owner.m_tapVisualizer = this;
        }
    }

    public void TapAmountChanged()
    {
        if( m_owner == null )
        {
            return;
        }
        if( m_owner.m_tapsLeft > 0 )
        {
            m_owner.SetLabel( m_owner.m_tapsLeft.ToString() );
        }
        else
        {
            m_owner.ClearLabel();
        }
    }
}
