using UnityEngine;

// The purpose of this component is to separate scripts that affect the DrawnObject parent being that draw this one.
// This component easily allows the child to do things seperately from the parent... and the only way we can display two
// scripts that do different things and can't be hooked up to the same gameobject is by having them on seperate gameobjects,
// so to solve that we have a parent (this) that calls functions on the child itself.
public class Component_ObjectContainer : MonoBehaviour
{
	public GameObject m_object;
	
	public DrawnObject m_owner;
	
	private void Awake()
	{
		// This must sit directly under a DrawnObject. A root object has no parent, and this line
		// would then throw.
		m_owner = transform.parent.gameObject.GetComponent<DrawnObject>();

		if(m_owner != null)
		{
			// The owner reaches its child through this reference.
			m_owner.ObjContainer = this;
		}
		else
		{
			GuiManager.ErrorMessage("Component_ObjectContainer is trying to find its DrawnObject but it cannot find it. Make sure this is exactly one step below the DrawnObject in the hierarchy, or update the functionality of how we search for the DrawnObject.");
		}
	}
	
	/// <summary>
	/// All three methods do nothing when m_object is unassigned.
	/// </summary>
	public void SetActive(bool active)
	{
		if(m_object != null) m_object.SetActive(active);
	}
	
	public void ActivateObject()
	{
		if(m_object != null) m_object.SetActive(true);
	}
	
	public void DeactivateObject()
	{
		if(m_object != null) m_object.SetActive(false);
	}
}
