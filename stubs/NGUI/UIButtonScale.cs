// Stand-in for NGUI's UIButtonScale: scales a target while the button is hovered or pressed.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

    Vector3 mScale;
    bool mStarted;

    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mScale = tweenTarget.localScale;
    }

    void OnDisable() { if (mStarted && tweenTarget != null) tweenTarget.localScale = mScale; }

    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Start();
        tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
    }

    void OnHover(bool isOver)
    {
        if (!enabled) return;
        Start();
        tweenTarget.localScale = isOver ? Vector3.Scale(mScale, hover) : mScale;
    }
}
