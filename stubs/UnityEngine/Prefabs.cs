// The stand-in's own prefab loader (not a Unity API). Prefabs are engine assets and are not written;
// a prefab's plainest working form is a line in src/Resources/prefabs.txt naming its components:
//     <resource path> = <Component>, <Component>, ...
// and, where its code needs them, lines for named child objects (nested with more '>'):
//     <resource path> > <child name> = <Component>, ...
// A component may list the values its plain fields (strings, numbers, enums) were saved with:
//     <resource path> = WorldMapLocation(m_levelID=Level_Home; m_unlocked=true)
// and a reference field listed with no value ("DrawnObject(m_root=)") is one the prefab left unassigned: it stays null;
// one listed as "new" ("DrawnObject(CustomLootBundle=new)") holds the plain serialized object the prefab saved, empty.
// A name written with a leading '!' starts inactive; '#' starts a comment; a component is named by its
// class name or full name. Resources.Load and asset bundles build the GameObject from the lines and, as
// Unity's loader would, give each serialized field of a Component or GameObject type its child of the
// field's name where there is one, else the object's own component of that type, else, for a GameObject or an
// engine or UI type (a stand-in's), a blank object (a new child named after the field holding that component);
// a field of the game's own component type that the lines don't point at stays null, as an unassigned one; art fields (sprites, clips, textures, materials) get a blank placeholder, as from Resources;
// an array gets its children named "<field>[0]", "<field>[1]", ... (art arrays a placeholder per such child,
// else, with none named, a few placeholders, as a designer fills a sound bundle or sprite set; other arrays empty
// where none), lists start empty.
// So code can set and read a label.
// A list of method references (NGUI's onClick EventDelegates, a UnityEvent's calls) lists its entries, joined by '+':
//     <path> = UIButton(onClick=Component_NGUI_LevelInfoPanel.PlayLevelButtonClicked)
// each "<Component>.<Method>" calling the component of that class on the same object, else on its nearest parent,
// else the first in the prefab or scene object; "<object name>:<Component>.<Method>" names the object to look on;
// "<Component>.<Method>(<field>)" passes that field of the list's own component (UIInput(onChange=X.M(value))).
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
        const int k_ArtArrayLength = 4;
        static readonly Dictionary<string, GameObject> s_Assets = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, string[]> s_Lines;
        static string s_LinesFrom;
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        // Reference fields that a line lists with no value ("m_root="): the prefab saved them unassigned.
        static readonly HashSet<string> s_Unassigned = new HashSet<string>();
        // Method reference lists read from the lines, wired once the whole prefab stands: (component, field, entries).
        static readonly List<(Component, FieldInfo, string)> s_Calls = new List<(Component, FieldInfo, string)>();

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

        public static bool Has(string path) { return FindLine(Lines, path) != null; }

        /// <summary>The resource paths of the prefab lines in the folder (root lines only), in file order.</summary>
        public static string[] In(string folder)
        {
            return Lines.Keys.Where(k => !k.Contains('>') && string.Equals(Path.GetDirectoryName(Key(k)).Replace('\\', '/'), folder, StringComparison.OrdinalIgnoreCase)).Select(Key).ToArray();
        }

        /// <summary>The key of the line of the path among lines (names compared without '!' marks and case), or null.</summary>
        internal static string FindLine(Dictionary<string, string[]> lines, string path)
        {
            string key = Key(path);
            return lines.Keys.FirstOrDefault(k => string.Equals(Key(k), key, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The prefab asset of the resource path (built once), or null where no line names it.</summary>
        public static GameObject Load(string path)
        {
            path = Key(path);
            if (s_Assets.TryGetValue(path, out GameObject asset) && asset != null) return asset;
            return FindLine(Lines, path) != null ? s_Assets[path] = Build(path, Lines) : null;
        }

        /// <summary>The lookup key of a path: '/' separators, ' > ' between child names, no '!' marks.</summary>
        static string Key(string path)
        {
            return string.Join(" > ", path.Replace('\\', '/').Split('>').Select(p => p.Trim().TrimStart('!')));
        }

        /// <summary>Builds the prefab asset of the line keyed path among lines, with its child lines.</summary>
        public static GameObject Build(string path, Dictionary<string, string[]> lines)
        {
            var byKey = lines.ToDictionary(l => Key(l.Key), l => l, StringComparer.OrdinalIgnoreCase);
            var rootLine = byKey[Key(path)];
            string rootName = rootLine.Key.Split('>')[0].Trim();
            var root = new GameObject(Path.GetFileName(rootName.TrimStart('!')));
            root.MarkAsset();
            if (rootName.StartsWith("!")) root.SetActive(false);
            AddComponents(root, rootLine.Value);
            string prefix = Key(path) + " > ";
            foreach (var line in byKey.Where(l => l.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).OrderBy(l => l.Key.Count(c => c == '>')))
            {
                Transform t = root.transform;
                foreach (string part in line.Value.Key.Split('>').Skip(1).Select(p => p.Trim()))
                {
                    Transform child = t.Find(part.TrimStart('!'));
                    if (child == null)
                    {
                        var go = new GameObject(part.TrimStart('!'));
                        go.transform.SetParent(t, false);
                        go.MarkAsset();
                        if (part.StartsWith("!")) go.SetActive(false);
                        child = go.transform;
                    }
                    t = child;
                }
                AddComponents(t.gameObject, line.Value.Value);
            }
            foreach (var (c, f, entries) in s_Calls.ToArray()) WireCalls(root, c, f, entries);
            s_Calls.Clear();
            var parts = new List<Component>();
            root.transform.ForEachInHierarchy(go => parts.AddRange(go.m_Components));
            foreach (Component c in parts) FillFields(c, 0);
            return root;
        }

        static void AddComponents(GameObject go, IEnumerable<string> componentNames)
        {
            foreach (string entry in componentNames)
            {
                // "Component(field=value; field=value)": the values the prefab saved in the component's plain fields.
                int paren = entry.IndexOf('(');
                string c = paren < 0 ? entry : entry.Substring(0, paren).Trim();
                Type t = FindType(c);
                if (t == null) { Debug.LogWarning("Prefab '" + go.name + "': no component class named " + c); continue; }
                Component added = go.GetComponent(t) == null || t.GetCustomAttribute<DisallowMultipleComponent>() == null ? go.AddComponent(t) : go.GetComponent(t);
                if (paren >= 0)
                    foreach (string[] kv in entry.Substring(paren + 1).TrimEnd(')').Split(';').Select(a => a.Split(new[] { '=' }, 2)).Where(a => a.Length == 2))
                    {
                        FieldInfo f = t.GetField(kv[0].Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (f == null) Debug.LogWarning("Prefab '" + go.name + "': " + c + " has no field " + kv[0].Trim());
                        else if (kv[1].Trim().Length == 0 && !f.FieldType.IsValueType) s_Unassigned.Add(added.GetInstanceID() + "." + f.Name);
                        else if (kv[1].Trim() == "new" && f.FieldType != typeof(string)) f.SetValue(added, Activator.CreateInstance(f.FieldType));
                        else if (typeof(IList).IsAssignableFrom(f.FieldType) && f.FieldType.IsGenericType) s_Calls.Add((added, f, kv[1].Trim()));
                        else f.SetValue(added, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, kv[1].Trim()) : Convert.ChangeType(kv[1].Trim(), f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                    }
            }
        }

        /// <summary>Fills the list field f of c with one call per entry ("[object:]Component.Method"), its target found in root.</summary>
        static void WireCalls(GameObject root, Component c, FieldInfo f, string entries)
        {
            var list = (IList)(f.GetValue(c) ?? Activator.CreateInstance(f.FieldType));
            Type call = f.FieldType.GetGenericArguments()[0];
            foreach (string entry in entries.Split('+').Select(e => e.Trim()).Where(e => e.Length > 0))
            {
                int colon = entry.IndexOf(':'), dot = entry.LastIndexOf('.');
                Type t = dot > colon + 1 ? FindType(entry.Substring(colon + 1, dot - colon - 1)) : null;
                Component target = null;
                if (t != null && colon > 0)
                {
                    string objectName = entry.Substring(0, colon).Trim();
                    root.transform.ForEachInHierarchy(go => { if (target == null && go.name == objectName) target = go.GetComponent(t); });
                }
                else if (t != null)
                {
                    for (Transform p = c.transform; p != null && target == null; p = p.parent) target = p.GetComponent(t);
                    if (target == null) root.transform.ForEachInHierarchy(go => { if (target == null) target = go.GetComponent(t); });
                }
                if (target == null) { Debug.LogWarning("Prefab '" + root.name + "': no target for " + f.Name + " entry " + entry); continue; }
                // "Method(field)": the argument is that field or property of the list's own component (an input's value), as the inspector binds it.
                string method = entry.Substring(dot + 1).Trim();
                int open = method.IndexOf('(');
                object added = Activator.CreateInstance(call, target, open < 0 ? method : method.Substring(0, open));
                if (open > 0 && added is EventDelegate d) { d.parameters[0].obj = c; d.parameters[0].field = method.Substring(open + 1).TrimEnd(')').Trim(); }
                list.Add(added);
            }
            f.SetValue(c, list);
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
                    Type ft = f.FieldType;
                    bool objectList = ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(ft.GetGenericArguments()[0]);
                    if (s_Unassigned.Contains(c.GetInstanceID() + "." + f.Name)) continue;
                    // A list that the class begins empty is filled as an unset one.
                    object value = f.GetValue(c);
                    if (value != null && !(objectList && value is System.Collections.IList { Count: 0 })) continue;
                    if (ft.IsArray && IsObjectType(ft.GetElementType())) f.SetValue(c, Elements(c.transform, f.Name, ft.GetElementType()));
                    else if (objectList)
                    {
                        // Its children named "field[0]", "field[1]", ..., as for an array.
                        var items = (System.Collections.IList)Activator.CreateInstance(ft);
                        if (c.transform.Find(f.Name + "[0]") != null) foreach (object item in Elements(c.transform, f.Name, ft.GetGenericArguments()[0])) items.Add(item);
                        f.SetValue(c, items);
                    }
                    else if (Placeholder.IsArt(ft)) f.SetValue(c, Placeholder.Create(ft, f.Name));
                    else if (IsObjectType(ft) && c.transform.Find(f.Name) is Transform named) f.SetValue(c, Named(named, ft));
                    else if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform) && c.GetComponent(ft) is Component own && own != c) f.SetValue(c, own);
                    else if (depth < k_MaxDepth && IsObjectType(ft) && !ft.IsAbstract && !ft.IsInterface && IsEngineType(ft)) f.SetValue(c, Blank(c.transform, f.Name, ft, depth));
                }
        }

        /// <summary>The array of a field: its children named "field[0]", "field[1]", ... in order (empty where none).</summary>
        static Array Elements(Transform parent, string field, Type elementType)
        {
            var items = new List<object>();
            for (Transform child; (child = parent.Find(field + "[" + items.Count + "]")) != null; )
                items.Add(Placeholder.IsArt(elementType) ? Placeholder.Create(elementType, child.name) : Named(child, elementType));
            if (items.Count == 0 && Placeholder.IsArt(elementType)) return ArtArray(elementType, field);
            Array array = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
            return array;
        }

        /// <summary>An art array (a bundle of sound clips, sprites, ...) as a designer fills it: a few placeholders.</summary>
        static Array ArtArray(Type type, string name)
        {
            Array a = Array.CreateInstance(type, k_ArtArrayLength);
            for (int i = 0; i < k_ArtArrayLength; i++) a.SetValue(Placeholder.Create(type, name + "_" + i), i);
            return a;
        }

        /// <summary>A GameObject or an engine or UI component (a type of the stand-ins): what a designer wires in the
        /// prefab. A field of the game's own component type is what the prefab saved: a named child, the object's own
        /// component, else null (a runtime field such as a cell's occupant).</summary>
        static bool IsEngineType(Type t) { return t == typeof(GameObject) || t.Assembly == typeof(GameObject).Assembly; }

        static bool IsObjectType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || Placeholder.IsArt(t); }

        static object Named(Transform child, Type type)
        {
            if (type == typeof(GameObject)) return child.gameObject;
            if (type == typeof(Transform)) return child;
            return child.GetComponent(type) ?? (type.IsAbstract ? null : child.gameObject.AddComponent(type));
        }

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
