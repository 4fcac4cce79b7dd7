// Stand-in for NGUI's UICamera: the event system of NGUI. It sends events (OnClick, OnPress, ...) to UI objects
// by name, as the touch input would; Notify is how a run (or a test) clicks a button.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static List<UICamera> list = new List<UICamera>();
    /// <summary>The UI object under the pointer: none unless a run sets it (no touch input is read).</summary>
    public static GameObject hoveredObject;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    /// <summary>The camera of the first UICamera, else the main camera.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in list) if (c != null && c.cachedCamera != null) return c.cachedCamera;
            return Camera.main;
        }
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    /// <summary>Sends the event to the object's scripts, as NGUI does for a touch (OnClick, OnPress(bool), OnDrag(Vector2)...).</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }
}
