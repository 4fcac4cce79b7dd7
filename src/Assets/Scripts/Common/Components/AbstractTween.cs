using UnityEngine;

/// Base of the game's own tween components (a tween played on the object's animation target).
public abstract class AbstractTween : MonoBehaviour
{
}
