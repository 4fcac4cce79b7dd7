// The stand-in's own prefab loader (not a Unity API). Prefabs are engine assets and are not written;
// a prefab's plainest working form is a line in src/Resources/prefabs.txt naming its components:
//     <resource path> = <Component>, <Component>, ...
// ('#' starts a comment; a component is named by its class name or full name). Resources.Load and asset
// bundles build the GameObject from it and, as Unity's loader would, give each serialized field of a
// Component or GameObject type a blank object (a child named after the field holding that component;
// arrays and lists of them start empty), so that code can set and read a label.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Prefabs
    {
        public const string ListFile = "prefabs.txt";
        const int k_MaxDepth = 3;
        static readonly Dictionary<string, GameObject> s_Assets = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string[]> s_Lines;
        static string s_LinesFrom;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>The prefab lines of the file under Resources.RootPath: resource path -> component names.</summary>
        static Dictionary<string, string[]> Lines
        {
            get
            {
                string file = Resources.RootPath == null ? null : Path.Combine(Resources.RootPath, ListFile);
                if (s_Lines != null && s_LinesFrom == file) return s_Lines;
                s_LinesFrom = file;
                s_Lines = file != null && File.Exists(file) ? Parse(File.ReadAllLines(file)) : new Dictionary<string, string[]>();
                return s_Lines;
            }
        }

        /// <summary>Reads prefab lines ("path = A, B"); for bundles and tests as well as the Resources file.</summary>
        public static Dictionary<string, string[]> Parse(IEnumerable<string> lines)
        {
            var result = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in lines)
            {
                int hash = raw.IndexOf('#');
                string line = (hash >= 0 ? raw.Substring(0, hash) : raw).Trim();
                int eq = line.IndexOf('=');
                if (eq <= 0) continue;
                result[line.Substring(0, eq).Trim().Replace('\\', '/')] = line.Substring(eq + 1).Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
            }
            return result;
        }

        public static bool Has(string path) { return Lines.ContainsKey(path.Replace('\\', '/')); }

        /// <summary>The prefab asset of the resource path (built once), or null where no line names it.</summary>
        public static GameObject Load(string path)
        {
            path = path.Replace('\\', '/');
            if (s_Assets.TryGetValue(path, out GameObject asset) && asset != null) return asset;
            if (!Lines.TryGetValue(path, out string[] components)) return null;
            return s_Assets[path] = Build(Path.GetFileName(path), components);
        }

        /// <summary>Builds a prefab asset named name with the named components.</summary>
        public static GameObject Build(string name, IEnumerable<string> componentNames)
        {
            var go = new GameObject(name);
            go.MarkAsset();
            foreach (string c in componentNames)
            {
                Type t = FindType(c);
                if (t == null) { Debug.LogWarning("Prefab '" + name + "': no component class named " + c); continue; }
                go.AddComponent(t);
            }
            foreach (Component c in go.m_Components.ToArray()) FillFields(c, 0);
            go.MarkAsset();
            return go;
        }

        static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found)) return found;
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes)
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name))
                .OrderBy(t => t.FullName == name ? 0 : 1).FirstOrDefault();
            return s_Types[name] = found;
        }

        static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        /// <summary>Gives each serialized Component or GameObject field of c that is still null a blank object.</summary>
        static void FillFields(Component c, int depth)
        {
            for (Type type = c.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray && IsObjectType(ft.GetElementType())) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(ft.GetGenericArguments()[0])) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (depth < k_MaxDepth && IsObjectType(ft) && !ft.IsAbstract && !ft.IsInterface) f.SetValue(c, Blank(c.transform, f.Name, ft, depth));
                }
        }

        static bool IsObjectType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static object Blank(Transform parent, string name, Type type, int depth)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.MarkAsset();
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            Component c = go.AddComponent(type);
            c.OnBlankCreated();
            foreach (Component part in go.m_Components.ToArray()) FillFields(part, depth + 1);
            return c;
        }
    }
}
