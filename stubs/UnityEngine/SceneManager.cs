// Stand-in for the Unity engine's SceneManagement: LoadScene makes the named scene active, unloads the
// objects of the scene before (all but DontDestroyOnLoad ones, for a single load), raises sceneLoaded and,
// for a single load, sends OnLevelWasLoaded(buildIndex) to the live behaviours as Unity does.
// Scene files are engine assets and are not read: a scene's root objects are the prefab lines under
// "Scenes/<scene name>/" in src/Resources/prefabs.txt (see Prefabs), built when the scene loads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        internal string m_Name;
        public string name { get { return m_Name ?? ""; } }
        public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
        public int buildIndex { get { return SceneManager.s_BuildIndices.TryGetValue(name, out int i) ? i : -1; } }
        public int handle { get { return m_Handle; } }
        public bool IsValid() { return m_Handle != 0; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> s_Loaded = new List<Scene> { new Scene { m_Handle = 1, m_Name = "Boot" } };
        internal static readonly Dictionary<string, int> s_BuildIndices = new Dictionary<string, int>();
        static int s_NextHandle = 2;
        static Scene s_Active = s_Loaded[0];

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneAt(int index) { return s_Loaded[index]; }
        public static Scene GetSceneByName(string name) { return s_Loaded.FirstOrDefault(s => s.name == name); }
        public static bool SetActiveScene(Scene scene) { Scene old = s_Active; s_Active = scene; activeSceneChanged?.Invoke(old, scene); return true; }

        static string NameOf(int buildIndex) { return s_BuildIndices.FirstOrDefault(p => p.Value == buildIndex).Key ?? ("Scene" + buildIndex); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!s_BuildIndices.ContainsKey(sceneName)) s_BuildIndices[sceneName] = s_BuildIndices.Count;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in GameObject.s_Live.Where(g => g.transform.parent == null && !g.m_DontDestroyOnLoad).ToArray())
                    Object.DestroyImmediate(go);
                foreach (Scene s in s_Loaded.ToArray()) { s_Loaded.Remove(s); sceneUnloaded?.Invoke(s); }
            }
            var scene = new Scene { m_Handle = s_NextHandle++, m_Name = sceneName };
            s_Loaded.Add(scene);
            foreach (string root in Prefabs.In("Scenes/" + sceneName)) Object.Instantiate(Prefabs.Load(root)).name = System.IO.Path.GetFileName(root);
            Time.levelLoadTime = Time.time;
            if (mode == LoadSceneMode.Single) SetActiveScene(scene);
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) FrameDriver.Broadcast("OnLevelWasLoaded", scene.buildIndex);
        }
    }
}
