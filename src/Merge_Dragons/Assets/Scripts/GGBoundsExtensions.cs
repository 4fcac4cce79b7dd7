/*
 * Adds a Bounds extension that returns a random 2D point inside the box's x and y range.
 */
using UnityEngine;


namespace BrataRen.MergeDragons {

	public static class GGBoundsExtensions {

		public static Vector2 RandomPoint( this Bounds bounds ) {

			Vector3 min= bounds.min; 

			Vector3 max= bounds.max;

			// Z is dropped, and Unity's float Random.Range can return either end of each range.
			return new Vector2( Random.Range( min.x, max.x ), Random.Range( min.y, max.y ) );
		}
	}
}
