using UnityEngine;

/// <summary>
/// Rides on a progress meter's bar, holding the optional labels shown with it (a status and a timer).
/// </summary>
public class Component_ProgressMeterRider : MonoBehaviour
{
    public UILabel OptionalLabel_1;
    public UILabel OptionalLabel_2;
}
