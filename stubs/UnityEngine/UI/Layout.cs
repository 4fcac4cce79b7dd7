// Stand-in for the Unity engine's UnityEngine.UI layout and canvas components: nothing is laid out or
// drawn; each keeps what is set on it.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public class LayoutElement : EventSystems.UIBehaviour, ILayoutElement
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
        public virtual int layoutPriority { get; set; } = 1;
    }

    public class ContentSizeFitter : EventSystems.UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode verticalFit { get; set; }
    }

    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public interface IClippable
    {
        GameObject gameObject { get; }
        RectTransform rectTransform { get; }
    }

    public class RectMask2D : EventSystems.UIBehaviour
    {
        readonly HashSet<IClippable> m_Clippables = new HashSet<IClippable>();
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The world rectangle of the mask (its RectTransform's rect at its position).</summary>
        public Rect canvasRect
        {
            get
            {
                Rect r = rectTransform.rect;
                Vector3 p = transform.position;
                return new Rect(p.x + r.x, p.y + r.y, r.width, r.height);
            }
        }
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return isActiveAndEnabled ? canvasRect.Contains(sp) : true; }
        public virtual void PerformClipping() { }
        public void AddClippable(IClippable clippable) { if (clippable != null) m_Clippables.Add(clippable); }
        public void RemoveClippable(IClippable clippable) { if (clippable != null) m_Clippables.Remove(clippable); }
    }
}
