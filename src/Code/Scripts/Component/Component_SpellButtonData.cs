/*
 * Declares no members or behavior of its own.
 */
using UnityEngine;

public class Component_SpellButtonData : MonoBehaviour {
}
