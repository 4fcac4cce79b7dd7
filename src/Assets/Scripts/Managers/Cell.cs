using System.Collections.Generic;
using UnityEngine;

/// One square of the board: its index, its occupant and whether it is dead land.
public class Cell : MonoBehaviour
{
}
