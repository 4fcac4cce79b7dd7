/*
 * Moves its object between destinations supplied by a caller, pausing for a random idle time
 * before each move. Init sets the parameters, StartWandering enables the component and runs Loop,
 * and Loop repeats idle then move while the component stays enabled. Awake stops it, so wandering
 * begins only on request.
 */
using System;
using System.Collections;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGWanderer : MonoBehaviour
    {
        public float speed;

        // Fine tunning to have a more natural wandering
        public float speedFactor;

        public RangeF idleTimeRange;

        // This is a function that the user must provide to get the next target position.
        // Some validation might be require inside this function.
        public Func<GGDestination> getDestination;

        void Awake()
        {
            StopWandering();
        }

        public void Init(float speed, float speedFactor, RangeF idleTimeRange, Func<GGDestination> getDestination)
        {
            this.speed = speed;
            this.speedFactor = speedFactor;
            this.idleTimeRange = idleTimeRange;
            this.getDestination = getDestination;
        }

        public void StartWandering()
        {
            enabled = true;
            StartCoroutine("Loop");
        }

        public void StopWandering()
        {
            enabled = false;
            StopCoroutine("Loop");
        }

        IEnumerator Loop()
        {
            while (enabled)
            {
                yield return IdleLoop();

                yield return WanderLoop();
            }
        }

        /// <summary>
        /// The direction is fixed when the trip starts, and each frame moves speed × speedFactor ×
        /// deltaTime, e.g. 2 × 1.5 × 0.02 = 0.06. The first step at least as long as the distance
        /// left ends the trip, and the position then snaps to the destination.
        /// </summary>
        IEnumerator WanderLoop()
        {
            var destination = getDestination();
            var direction = (destination.position - transform.position).normalized;
            var distance = float.MaxValue;
            var displacement = 0f;

            while (displacement < distance)
            {
                displacement = speed * speedFactor * Time.deltaTime;
                distance = (destination.position - transform.position).magnitude;
                transform.position += direction * displacement;
                yield return null;
            }

            transform.position = destination.position;
        }

        IEnumerator IdleLoop()
        {
            yield return new WaitForSeconds(idleTimeRange.Random());
        }
    }
}
