using UnityEngine;

/// A points pickup: when it reaches the score counter its strength is added to the level's points.
public class Component_PointsObject : MonoBehaviour
{
    public void Event_PointsHitUI()
    {
        DrawnObject pointsObject = GetComponent<DrawnObject>();
        if( pointsObject != null && Game.Instance != null && Game.Instance.CurrentLevel != null )
        {
            Game.Instance.CurrentLevel.UpdatePointsCount( (int)pointsObject.Strength );
        }
    }
}
