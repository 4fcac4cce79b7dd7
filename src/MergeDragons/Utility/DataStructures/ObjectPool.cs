/*
 * Reuses inactive GameObjects instead of creating new ones: free objects wait in a queue, are
 * activated by Request and parked under the container, deactivated, by Return.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Profiling;

namespace BrataRen.MergeDragons
{
public class ObjectPool
{
	public readonly Transform container;

	private GameObject prefab;
	private Queue<GameObject> objectsFree;

	public ObjectPool(Transform container, GameObject prefab, int countInit)
	{
		this.prefab = prefab;
        this.container = container;
		
		// The queue starts with room for twice the initial count.
		objectsFree = new Queue<GameObject>(countInit * 2);

		for (int i = 0;i < countInit;i++)
		{
			Return(Object.Instantiate(prefab));
		}
	}

	public GameObject Request()
	{
		// An empty pool creates one new instance through Return, so it is parented and deactivated
		// before being handed out.
		if(objectsFree.Count == 0)
		{
			Return(Object.Instantiate(prefab));
		}

		var ret = objectsFree.Dequeue();
		ret.SetActive(true);

		return ret;
	}

	public T Request<T>() where T : MonoBehaviour
	{
		return Request().GetComponent<T>();
	}

	public void Return(GameObject go)
	{
        objectsFree.Enqueue(go);
		go.transform.SetParent(container);
		go.SetActive(false);
	}
}
}
