using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// A row of items made from one prefab: SetData makes one item per entry (reusing the ones there),
    /// places them Spacing apart from left to right and gives each its entry (SetData message).
    /// </summary>
    public class UI_HorisontalList : MonoBehaviour
    {
        public GameObject ItemPrefab;
        public float Spacing = 100f;

        private readonly List<GameObject> m_items = new List<GameObject>();

        public void SetData(List<object> data)
        {
            int count = data != null ? data.Count : 0;
            while (m_items.Count < count)
            {
                GameObject item = ItemPrefab != null ? NGUITools.AddChild(gameObject, ItemPrefab) : NGUITools.AddChild(gameObject);
                m_items.Add(item);
            }
            for (int i = 0; i < m_items.Count; i++)
            {
                GameObject item = m_items[i];
                bool used = i < count;
                item.SetActive(used);
                if (!used)
                {
                    continue;
                }
                item.transform.localPosition = new Vector3((i - (count - 1) * 0.5f) * Spacing, 0f, 0f);
                item.SendMessage("SetData", data[i], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
