using UnityEngine;

/// The dragons' action animations: building and harvesting show the dragon's "Build" / "Harvest" effect
/// child while the action lasts; going inside a home shrinks the dragon into the home's door.
public static class MonsterAnim
{
    public const float k_PlayGoInside_AnimTime = 0.5f;

    public static void PlayBuild( Monster monster )
    {
        SetEffect( monster, "Build", true );
    }

    public static void StopBuild( Monster monster )
    {
        SetEffect( monster, "Build", false );
    }

    public static void PlayHarvest( Monster monster )
    {
        SetEffect( monster, "Harvest", true );
    }

    public static void StopHarvest( Monster monster )
    {
        SetEffect( monster, "Harvest", false );
    }

    public static void PlayGoInside( Monster monster, Component_MonsterHome home )
    {
        if( monster == null )
        {
            return;
        }
        if( home != null && home.m_doorLocator != null )
        {
            Vector3 door = home.m_doorLocator.transform.position;
            monster.SetRootPosition( door.x, door.y );
        }
        ObjectAnimPlayer.Play( monster.LocalPositionAnimTarget, 1f, 0f, k_PlayGoInside_AnimTime );
    }

    static void SetEffect( Monster monster, string effectName, bool on )
    {
        if( monster == null )
        {
            return;
        }
        Transform effect = monster.LocalPositionAnimTarget.transform.Find( effectName );
        if( effect != null )
        {
            effect.gameObject.SetActive( on );
        }
    }
}
