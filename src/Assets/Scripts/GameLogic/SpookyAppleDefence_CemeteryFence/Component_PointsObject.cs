using UnityEngine;

// A bonus points pickup: when it reaches the score display its strength is added to the level's points.
public class Component_PointsObject : MonoBehaviour {
	public void Event_PointsHitUI() {
		DrawnObject pointsObject = GetComponent<DrawnObject>();
		if (Game.Instance.CurrentLevel != null) {
			Game.Instance.CurrentLevel.UpdatePointsCount((int) pointsObject.Strength, true);
		}
	}
}
