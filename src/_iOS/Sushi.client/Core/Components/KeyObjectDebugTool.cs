/*
 * Unity component declaring a static list of Component_KeyObject entries, and an empty Start
 * method.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyObjectDebugTool : MonoBehaviour
{
    private static List<Component_KeyObject> keyObjects;

    private void Start()
    {
    }
}
