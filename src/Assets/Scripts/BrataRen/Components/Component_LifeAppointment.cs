/*
 * Logs an error naming its GameObject on Awake, marking any remaining instance as deprecated.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_LifeAppointment : MonoBehaviour
    {

        void Awake()
        {
            Debug.LogError("Component_LifeAppointment is deprecated, gameObject=" + name);
        }
    }
}
