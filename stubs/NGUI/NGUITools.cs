// Stand-in for NGUI's NGUITools: the helpers for UI objects (adding a child from a prefab under a parent,
// activating a hierarchy, destroying objects, the corners of a camera's view).
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of the parent, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A copy of the prefab as a child of the parent, at the parent's origin with unit scale, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        if (prefab == null) { Debug.LogError("NGUITools.AddChild: the prefab is null"); return null; }
        var go = Object.Instantiate(prefab, parent != null ? parent.transform : null, false);
        go.name = prefab.name;
        if (parent != null)
        {
            Transform t = go.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Activates or deactivates the object (and so its children).</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>Destroys the object; a transform or GameObject is first deactivated and taken out of its parent, as NGUI does.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is Transform t) obj = t.gameObject;
        if (obj is GameObject go) { go.SetActive(false); go.transform.SetParent(null, false); }
        Object.Destroy(obj);
    }

    /// <summary>Sizes the BoxCollider of the object to its widget's rectangle.</summary>
    public static void UpdateWidgetCollider(GameObject go)
    {
        if (go == null) return;
        BoxCollider box = go.GetComponent<BoxCollider>();
        UIWidget w = go.GetComponent<UIWidget>();
        if (box == null || w == null) return;
        Vector3[] c = w.localCorners;
        box.center = (c[0] + c[2]) * 0.5f;
        box.size = new Vector3(c[2].x - c[0].x, c[2].y - c[0].y, 0f);
    }

    /// <summary>The world corners of the camera's view at its near clip plane: bottom-left, top-left, top-right, bottom-right.</summary>
    public static Vector3[] GetWorldCorners(this Camera cam)
    {
        float depth = cam.nearClipPlane;
        return new[]
        {
            cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)),
            cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)),
            cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth)),
        };
    }
}
