// Stand-in for the Unity engine's Camera: nothing is rendered; ScreenToWorldPoint, WorldToScreenPoint and
// the viewport conversions are the plain transforms between the screen (Screen.width x Screen.height, or the
// camera's pixelRect) and the world seen by an orthographic or perspective camera at the Transform.
// Camera.main is the first enabled camera tagged "MainCamera"; where no scene made one, a "Main Camera"
// object is made the first time it is asked for, as the game's scenes all hold one.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect { get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); } }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        public static Camera main
        {
            get
            {
                Camera found = allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
                if (found != null) return found;
                if (GameObject.s_Live.Any(g => g.CompareTag("MainCamera"))) return null;
                var go = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.GetComponent<Camera>();
            }
        }
        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }

        /// <summary>Half the width and height of the view at the given distance in front of the camera.</summary>
        Vector2 HalfExtents(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(half.x == 0f ? 0.5f : local.x / half.x * 0.5f + 0.5f, half.y == 0f ? 0.5f : local.y / half.y * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.width == 0f ? 0f : (position.x - r.x) / r.width, r.height == 0f ? 0f : (position.y - r.y) / r.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
    }
}
