using System.Collections.Generic;
using UnityEngine;

/// Marks a cell as dead land, with a dead level that matches on it heal down to zero.
public class Component_FilledWithDeath : MonoBehaviour
{
}
