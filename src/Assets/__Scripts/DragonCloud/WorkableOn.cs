using UnityEngine;

/// An object that dragons can work on (build): progress and the work done.
public class WorkableOn : MonoBehaviour
{
}
