/*
 * Makes an object bob vertically. After a random delay taken from animationDelayRange, it moves up
 * by displacementY over animationDuration and back down, and this repeats while the component is
 * enabled.
 */
using System.Collections;
using UnityEngine;

public class GGFlying : MonoBehaviour
{
    public float displacementY;
    public float animationDuration;
    public RangeF animationDelayRange;

    public void Init(float displacementY, float animationDuration, RangeF animationDelayRange)
    {
        this.displacementY = displacementY;
        this.animationDuration = animationDuration;
        this.animationDelayRange = animationDelayRange;
    }

    public void StartFlying()
    {
        enabled = true;
        // Started by name so that StopFlying can stop the same coroutine by name.
        StartCoroutine("FlyingLoop");
    }

    public void StopFlying()
    {
        enabled = false;
        StopCoroutine("FlyingLoop");
    }

    IEnumerator FlyingLoop()
    {
        // Each cycle waits a random delay, then runs one full up-and-back move before checking
        // enabled again.
        while(enabled)
        {
            yield return new WaitForSeconds(animationDelayRange.Random());
            yield return AnimationLoop();
        }
    }

    IEnumerator AnimationLoop()
    {
        GameObject objectToAnimate = gameObject;
        // The start is read at the beginning of each cycle, so every ping-pong returns to wherever
        // the object was at that moment.
        Vector3 fromPosition = transform.localPosition;

        // A ping-pong count of 1 means one trip to fromPosition.y + displacementY and back, eased
        // at both ends.
        LTDescr lTDescr = LeanTween.moveLocalY(objectToAnimate,
                                               fromPosition.y + displacementY,
                                               animationDuration)
                                   .setEase(LeanTweenType.easeInOutQuad)
                                   .setLoopPingPong(1);

        yield return lTDescr.Wait();
    }
}
