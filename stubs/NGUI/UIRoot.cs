// Stand-in for NGUI's UIRoot: the top object of an NGUI hierarchy; the files only look it up.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
}
