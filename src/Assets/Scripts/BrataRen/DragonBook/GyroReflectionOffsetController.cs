using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    /// <summary>
    /// The dragon book's shiny reflections: while the book is open, tilting the device slides the reflection textures
    /// (their UV rectangles) a little, following the gyroscope's gravity vector. Nothing moves on a device without
    /// a gyroscope.
    /// </summary>
    public class GyroReflectionOffsetController : MonoBehaviour
    {
        [SerializeField]
        float m_maxUVOffset = 0.1f;

        readonly List<UITexture> m_textures = new List<UITexture>();
        readonly List<Rect> m_baseRects = new List<Rect>();
        bool m_enabled;

        public void InitTextures(GameObject[] roots)
        {
            m_textures.Clear();
            m_baseRects.Clear();
            foreach (GameObject root in roots)
            {
                if (root == null)
                {
                    continue;
                }
                foreach (UITexture texture in root.GetComponentsInChildren<UITexture>(true))
                {
                    m_textures.Add(texture);
                    m_baseRects.Add(texture.uvRect);
                }
            }
        }

        public void EnableGyroscope()
        {
            m_enabled = SystemInfo.supportsGyroscope;
            if (m_enabled)
            {
                Input.gyro.enabled = true;
            }
        }

        public void DisableGyroscope()
        {
            if (m_enabled)
            {
                Input.gyro.enabled = false;
            }
            m_enabled = false;
            ApplyOffset(Vector2.zero);
        }

        void Update()
        {
            if (!m_enabled)
            {
                return;
            }
            Vector3 gravity = Input.gyro.gravity;
            ApplyOffset(new Vector2(Mathf.Clamp(gravity.x, -1f, 1f), Mathf.Clamp(gravity.y, -1f, 1f)) * m_maxUVOffset);
        }

        void ApplyOffset(Vector2 offset)
        {
            for (int i = 0; i < m_textures.Count; i++)
            {
                if (m_textures[i] == null)
                {
                    continue;
                }
                Rect rect = m_baseRects[i];
                m_textures[i].uvRect = new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height);
            }
        }
    }
}
