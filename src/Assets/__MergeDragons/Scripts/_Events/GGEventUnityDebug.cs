/*
 * The component destroys itself as soon as it wakes, and its OnGUI is empty.
 */
using System;
using UnityEngine;

public class GGEventUnityDebug:MonoBehaviour
{

    void Awake()
    {
        UnityEngine.Object.Destroy(this);
    }

    public void OnGUI()
    {

    }
}
