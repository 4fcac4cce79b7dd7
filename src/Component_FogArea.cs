using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.Goals
{
    /// The fog of one fog group: the fog objects over its cells and the goal label that says how to clear it.
    public class Component_FogArea : MonoBehaviour
    {
    }
}
