// Stand-in for the Unity engine's GameObject: a named object holding components under a Transform,
// with activation, component lookups, Find, SendMessage and copying for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_DontDestroyOnLoad;
        /// <summary>A prefab asset: kept out of the live objects and never active; Instantiate makes live copies.</summary>
        internal bool m_IsAsset;
        bool m_ActiveSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tag = "Untagged";
            s_Live.Add(this);
            AttachComponent(new Transform());
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; }
        public int layer { get; set; }
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf || t.gameObject.m_IsAsset) return false;
                return true;
            }
        }

        bool ActiveInAsset()
        {
            for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.m_ActiveSelf) return false;
            return !m_Destroyed;
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        internal void MarkAsset() { m_IsAsset = true; transform.ForEachInHierarchy(go => s_Live.Remove(go)); }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive == isActive) return;
            if (isActive) transform.ForEachInHierarchy(go => { if (go.activeInHierarchy) go.ActivateComponents(); });
            else transform.ForEachInHierarchy(go => { if (go == this || go.m_ActiveSelf) go.DeactivateComponents(); });
        }

        internal void ActivateComponents()
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.OnBecameActive();
        }

        internal void DeactivateComponents()
        {
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.OnBecameInactive();
        }

        Component AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || (componentType == typeof(RectTransform) && transform is RectTransform)) return transform;
            if (componentType == typeof(RectTransform))
            {
                var rt = new RectTransform { m_GameObject = this };
                rt.TakeOver(transform);
                m_Components[0] = rt;
                return rt;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t); // an abstract one can't be added: Unity leaves it to the prefab
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.OnBecameActive();
            return c;
        }

        internal void RemoveComponent(Component c) { m_Components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed); }
        public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => c.GetType().Name == type && !c.m_Destroyed); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            // in a prefab asset, which is never active, as in Unity the objects active in the asset itself count
            bool inAsset = false;
            for (Transform t = transform; t != null; t = t.parent) inAsset |= t.gameObject.m_IsAsset;
            transform.ForEachInHierarchy(go =>
            {
                if (includeInactive || go.activeInHierarchy || (inAsset && go.ActiveInAsset())) found.AddRange(go.GetComponents(type));
            });
            return found.ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public T GetComponentInParent<T>(bool includeInactive) { return GetComponentsInParent<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents(type));
            return found.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= mb.InvokeMessage(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in s_Live.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return s_Live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return s_Live.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

        internal override void OnDestroyObject()
        {
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.OnDestroyObject();
            bool wasActive = activeInHierarchy;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.OnDestroyed(wasActive);
                c.m_Destroyed = true;
            }
            transform.DetachFromParent();
            s_Live.Remove(this);
            base.OnDestroyObject();
        }

        // Instantiate: a new hierarchy with a copy of each component's serialized fields; references
        // into the copied hierarchy point at the copies, as Unity's Instantiate does.
        internal GameObject Clone(Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneHierarchy(map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopySerializedFields(src, (Component)pair.Value, map);
            copy.name = name + "(Clone)";
            Transform t = copy.transform;
            t.localPosition = transform.localPosition; t.localRotation = transform.localRotation; t.localScale = transform.localScale;
            if (parent != null) t.SetParent(parent, worldPositionStays);
            if (copy.activeInHierarchy) t.ForEachInHierarchy(go => { if (go.activeInHierarchy) go.ActivateComponents(); });
            return copy;
        }

        GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, m_ActiveSelf = m_ActiveSelf };
            if (transform is RectTransform rt) ((RectTransform)copy.AddComponent(typeof(RectTransform))).CopyRect(rt);
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component c in m_Components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
                if (c is Behaviour b) ((Behaviour)cc).m_Enabled = b.m_Enabled;
            }
            foreach (Transform child in transform.Children)
            {
                GameObject cc = child.gameObject.CloneHierarchy(map);
                cc.transform.SetParent(copy.transform, false);
                cc.transform.localPosition = child.localPosition; cc.transform.localRotation = child.localRotation; cc.transform.localScale = child.localScale;
            }
            return copy;
        }

        static void CopySerializedFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type type = src.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // A serialized plain object of the engine's or a library's (an onClick EventDelegate, a UnityEvent) is
            // copied with its serialized fields, its object references pointing into the copy, as Unity copies them.
            Type type = value?.GetType();
            if (type != null && type.IsClass && type.IsSerializable && type.Assembly == typeof(GameObject).Assembly && !(value is Delegate))
            {
                object copy = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && f.GetCustomAttribute<NonSerializedAttribute>() == null && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                            f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            return value;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
