using UnityEngine;

/// <summary>
/// Makes the renderers of a world object (a drawn object icon, particles, floating text) draw just in front of or
/// just behind an NGUI widget, by giving their materials a render queue next to the widget's.
/// </summary>
public class Component_RenderQueueModifier : MonoBehaviour
{
	const int k_uiRenderQueue = 3000;

	private UIWidget m_target;
	private RenderQueueModifierID m_type;
	private int m_lastQueue = int.MinValue;

	public void Init(UIWidget target, RenderQueueModifierID type)
	{
		m_target = target;
		m_type = type;
		m_lastQueue = int.MinValue;
		Apply();
	}

	void LateUpdate()
	{
		Apply();
	}

	void Apply()
	{
		if (m_target == null) return;
		int queue = k_uiRenderQueue + m_target.depth + (m_type == RenderQueueModifierID.FRONT ? 1 : -1);
		if (queue == m_lastQueue) return;
		m_lastQueue = queue;
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.material.renderQueue = queue;
		}
	}
}
