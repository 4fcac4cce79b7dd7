using UnityEngine;

/// The drop shadow drawn under a board object; icons and UI copies turn it off.
public class ShadowCompanion : MonoBehaviour
{
    public GameObject m_shadow;

    public void TurnOffShadow()
    {
        if( m_shadow != null )
        {
            m_shadow.SetActive( false );
        }
        else
        {
            gameObject.SetActive( false );
        }
    }
}
