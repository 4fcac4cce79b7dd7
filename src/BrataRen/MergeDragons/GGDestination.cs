/*
 * Holds one world position that cannot be reassigned after construction.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGDestination
    {
        public readonly Vector3 position;

        public GGDestination(Vector3 position)
        {
            this.position = position;
        }
    }
}
