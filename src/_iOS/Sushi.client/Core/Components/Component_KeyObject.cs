using System.Collections.Generic;
using UnityEngine;

/// Marks a key object of the scene that the debug tool lists.
public class Component_KeyObject : MonoBehaviour
{
}
