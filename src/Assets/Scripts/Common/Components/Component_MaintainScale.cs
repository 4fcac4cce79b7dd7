/*
 * Multiplies a stored base scale by the camera's zoom counteraction factor in every LateUpdate.
 * SetNewScale replaces that base.
 */
using UnityEngine;

public class Component_MaintainScale : MonoBehaviour
{
    private Vector3 m_originalScale;

    private void Start()
    {
        m_originalScale = transform.localScale;
    }

    private void LateUpdate()
    {
        transform.localScale = m_originalScale * CameraManager.Instance.ZoomCounteractionScale;
    }

    public void SetNewScale(Vector3 newScale)
    {
        m_originalScale = newScale;
    }
}
