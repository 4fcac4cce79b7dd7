using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>What the whole test process shares, set up once before any test or game code runs: a fresh
    /// persistent data folder (PlayerPrefs, the SQLite md_db, save files) for this process alone, the servers'
    /// stand-ins, whose MD_* settings the game reads once into its statics and contexts, and the game booted on
    /// them (TestGame), before any test can touch the game's statics (a currency a test made first broke the boot's
    /// Currencies.Init).</summary>
    internal static class TestProcess
    {
        /// <summary>The servers' stand-ins of this process, running until it ends.</summary>
        public static StandInServerSet Servers { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            // Once per process: a program that BootTests starts in a load context of its own runs this again.
            if (Environment.GetEnvironmentVariable("MD_TESTS_PROCESS") != null) return;
            Environment.SetEnvironmentVariable("MD_TESTS_PROCESS", Environment.ProcessId.ToString());
            string root = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            string folder = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root,
                "MergeDragons.Tests-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            Environment.SetEnvironmentVariable("STANDIN_SERVERS_STATE", Path.Combine(folder, "servers"));
            Servers = StandInServers.StartAll();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                Servers.Dispose();
                try { Directory.Delete(folder, true); } catch (Exception) { }
            };
            TestGame.Start();
        }
    }

    /// <summary>The game booted once per process as the first scene boots it (examples/Play): the Game prefab's
    /// Awake runs GGServices.Init, which registers the services, then its load steps run to the world map. Tests use
    /// these services; a test that needs another service in place of one of them swaps it in with Use, which puts
    /// the booted one back. A test clears what it put in the scene with ResetScene, which leaves the game running.</summary>
    internal static class TestGame
    {
        static Dictionary<Type, IService> s_Booted;
        static Exception s_BootFailure;
        static HashSet<GameObject> s_BootRoots = new HashSet<GameObject>();
        // The save store and save managers that Game.postGGServicesInitAwake set up, which tests replace with their own.
        static GGSyncManager s_SyncManager;
        static GameStateID s_GameState;
        static Wallet s_Wallet;
        static bool s_SyncEnabled;
        static GGLocalSaveManager s_LocalSaves;
        static GGCloudSaveManager s_CloudSaves;

        static Dictionary<Type, IService> Registered
        {
            get
            {
                return (Dictionary<Type, IService>)typeof(ServiceLocator)
                    .GetField("services", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ServiceLocator.Instance);
            }
        }

        /// <summary>The servers' stand-ins that the game is pointed at.</summary>
        public static StandInServerSet Servers { get { return TestProcess.Servers; } }

        /// <summary>Boots the game once, from TestProcess.Start; a failure is reported by every Boot.</summary>
        internal static void Start()
        {
            try
            {
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
                if (!Until(() => GGServices.isReady)) throw new Exception("GGServices did not get ready");
                // Then the load steps, to the world map (a new player has no camp yet), as BootTests start it: the
                // data sheets, the save store, the currencies, the asset map are there for every test.
                if (!FrameDriver.RunUntil(() => Game.GameState == GameStateID.WorldMap || Game.GameState == GameStateID.InLevel, 200000, 0.25f))
                    throw new Exception("the load did not reach the world map: " + Game.GameState);
                // The coming event's teaser seen, as it would cover the first camp that a test enters with 7 dragon
                // power (LiveEventTests shows it).
                if (Until(() => GGEventManager.IsEventLoaded())) GGEventManager.SetLevelToTeaserShown(GGEventManager.GetCurrentEvent());
                s_Booted = new Dictionary<Type, IService>(Registered);
                s_BootRoots = new HashSet<GameObject>(LiveObjects().FindAll(g => g.transform.parent == null));
                s_SyncManager = GGSyncManager.Instance;
                s_GameState = Game.GameState;
                s_Wallet = Wallet.Take();
                s_SyncEnabled = GGSyncManager.IsEnabled;
                s_LocalSaves = GGSaveLoad.localManager;
                s_CloudSaves = GGSaveLoad.cloudManager;
            }
            catch (Exception e) { s_BootFailure = e; }
        }

        /// <summary>The booted game, its services registered and the audio manager there, for a test to start from.</summary>
        public static void Boot()
        {
            if (s_BootFailure != null) throw new Exception("The game's boot failed", s_BootFailure);
            // A service, a save store or save manager that a test put in and left behind gives way to the booted one.
            foreach (KeyValuePair<Type, IService> kv in s_Booted) Registered[kv.Key] = kv.Value;
            RestoreSaveStore();
            GGSaveLoad.localManager = s_LocalSaves;
            GGSaveLoad.cloudManager = s_CloudSaves;
            // The player's wallet as the load left it.
            s_Wallet.Put();
            // A test that deleted the player's data (which stops saving until the quit): the booted game saves again.
            SaveLoad.SAVE_DISABLED = false;
            // A test that stopped the game or loaded another scene: the game goes on, back on its world map.
            Game.Instance.enabled = true;
            Game.GameState = s_GameState;
            if (s_BootRoots.Any(g => !g))
            {
                // Its scene's objects anew (what the test put in the scene stays), and the world map the active scene.
                foreach (GameObject left in s_BootRoots) if (left && !Persistent(left)) UnityEngine.Object.DestroyImmediate(left);
                var before = new HashSet<GameObject>(LiveObjects());
                UnityEngine.SceneManagement.SceneManager.LoadScene("Scene_WorldMap", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneAt(UnityEngine.SceneManagement.SceneManager.sceneCount - 1));
                s_BootRoots = new HashSet<GameObject>(LiveObjects().FindAll(g => g.transform.parent == null && (Persistent(g) || !before.Contains(g))));
                Singleton<WorldMapManager>.Instance.OnWorldFinishedLoading(); // the end of the game's world map load: its locations
            }
            EnsureAudio();
        }

        /// <summary>Game.Coroutine_LoadGameData's audio step, again where a test took the audio manager down: the
        /// screens play their sounds through it.</summary>
        static void EnsureAudio()
        {
            if (!Singleton<AudioManager>.Exists) UnityEngine.Object.Instantiate(Resources.Load<GameObject>("AudioManager"));
        }

        /// <summary>Takes down what the tests put in the scene since the boot: every root object but the boot's own
        /// (the world map scene it ended on, the game's boot object Game and the managers and hosts that live on
        /// through scenes), so that the booted game keeps running, on its world map, for the tests that follow.
        /// (FrameDriver.Reset would take the game down with the rest.)</summary>
        public static void ResetScene()
        {
            foreach (GameObject go in LiveObjects().FindAll(g => g.transform.parent == null && !s_BootRoots.Contains(g) && !Persistent(g)))
                UnityEngine.Object.DestroyImmediate(go);
            EnsureAudio();
        }

        /// <summary>Marked DontDestroyOnLoad: lives on through scene loads.</summary>
        static bool Persistent(GameObject go)
        {
            return (bool)typeof(GameObject).GetField("m_DontDestroyOnLoad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(go);
        }

        static List<GameObject> LiveObjects()
        {
            return (List<GameObject>)typeof(GameObject).GetField("s_Live", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>The booted game's key-value store (PersistencyService over PlayerPrefs, as GGApp.Init registers it).</summary>
        public static BrataRen.Framework.Services.Database.IPersistencyService DB { get { Boot(); return GGServices.GetDB(); } }

        /// <summary>The game's save store back in place, on md_db as the file is now: a test's own store over the same
        /// file (SaveSyncTests) may have deleted it under the game's open connection; one that a test's save shut down
        /// is made anew as Game.postGGServicesInitAwake makes it, on the game's error handler, with what md_db holds.</summary>
        static void RestoreSaveStore()
        {
            GGSyncManager.SetEnabled(s_SyncEnabled);
            if (s_SyncManager.IsConnected())
            {
                typeof(GGSyncManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, s_SyncManager);
                var database = (BrataRen.Framework.Services.SQLite.SqliteDatabase)typeof(GGSyncManagerSQLite).GetField("_database", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s_SyncManager);
                database.CloseConnectionImmediately();
                typeof(GGSyncManagerSQLite).GetMethod("DoStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(s_SyncManager, null);
                return;
            }
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), Game.Instance);
            MethodInfo onSyncError = typeof(Game).GetMethod("OnSyncError", BindingFlags.NonPublic | BindingFlags.Instance);
            GGSyncManager.Instance.OnSyncErrorEvent += (GGSyncManager.SyncErrorEvent)Delegate.CreateDelegate(typeof(GGSyncManager.SyncErrorEvent), Game.Instance, onSyncError);
            s_SyncManager = GGSyncManager.Instance;
            bool? loaded = null;
            s_SyncManager.LoadGameState(ok => loaded = ok);
            Until(() => loaded.HasValue);
        }

        /// <summary>Runs frames until the condition holds (an answer of a server stand-in has come), at most 30 s.</summary>
        public static bool Until(Func<bool> condition, float deltaTime = FrameDriver.DefaultDeltaTime)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 30) return false;
                FrameDriver.Frame(deltaTime);
            }
            return true;
        }

        /// <summary>The device's stored values (PlayerPrefs, the key-value store's cache over them and the save store's
        /// files), put back on Dispose: for a test of a job that wipes them (deleting the player's data from the device).</summary>
        public static IDisposable KeepDeviceData()
        {
            IDisposable saveFiles = KeepSaveFiles();
            PropertyInfo values = typeof(PlayerPrefs).GetProperty("Values", BindingFlags.NonPublic | BindingFlags.Static);
            var prefs = new Dictionary<string, object>((Dictionary<string, object>)values.GetValue(null));
            FieldInfo cacheField = typeof(BrataRen.Framework.Services.Database.PersistencyService).GetField("localCache", BindingFlags.NonPublic | BindingFlags.Instance);
            var cache = (Dictionary<Type, Dictionary<object, object>>)cacheField.GetValue(GGServices.GetDB());
            var kept = new Dictionary<Type, Dictionary<object, object>>();
            foreach (KeyValuePair<Type, Dictionary<object, object>> kv in cache) kept[kv.Key] = new Dictionary<object, object>(kv.Value);
            return new Restore(() =>
            {
                var now = (Dictionary<string, object>)values.GetValue(null);
                now.Clear();
                foreach (KeyValuePair<string, object> kv in prefs) now[kv.Key] = kv.Value;
                PlayerPrefs.Save();
                var current = (Dictionary<Type, Dictionary<object, object>>)cacheField.GetValue(GGServices.GetDB());
                current.Clear();
                foreach (KeyValuePair<Type, Dictionary<object, object>> kv in kept) current[kv.Key] = new Dictionary<object, object>(kv.Value);
                saveFiles.Dispose();
            });
        }

        /// <summary>The save store's files, put back on Dispose as they were (the store emptied, then each file saved).</summary>
        public static IDisposable KeepSaveFiles()
        {
            GGSyncManager store = GGSyncManager.Instance;
            var files = new Dictionary<string, GGSyncObject>();
            if (store != null) foreach (string file in store.GetFilenames()) files[file] = new GGSyncObject(store.GetGameState(file));
            return new Restore(() =>
            {
                if (files.Count == 0 || GGSyncManager.Instance != store) return;
                store.ClearAllData();
                bool? saved = null;
                GGSaveLoad.SaveAllSyncObjects(files, ok => saved = ok);
                Until(() => saved.HasValue);
            });
        }

        /// <summary>Registers a service as the game does (ServiceLocator.LoadServices, which wakes and starts it) for
        /// one test; disposing puts back whatever was registered before, untouched, for the tests that follow.</summary>
        public static IDisposable Use(Type type, IService service)
        {
            Dictionary<Type, IService> services = Registered;
            services.TryGetValue(type, out IService previous);
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService> { { type, service } });
            return new Restore(() => { if (previous != null) services[type] = previous; else services.Remove(type); });
        }

        sealed class Restore : IDisposable
        {
            readonly Action m_Action;
            public Restore(Action action) { m_Action = action; }
            public void Dispose() { m_Action(); }
        }
    }

    /// <summary>The errors and exceptions that the game logs from its making until Dispose.</summary>
    internal sealed class LoggedErrors : IDisposable
    {
        public readonly List<string> Messages = new List<string>();
        public LoggedErrors() { Application.logMessageReceived += OnLog; }
        void OnLog(string message, string stack, LogType type) { if (type == LogType.Error || type == LogType.Exception) Messages.Add(message); }
        public void Dispose() { Application.logMessageReceived -= OnLog; }
    }

    /// <summary>The player's wallet (Currencies and the base storage of Globals), as a test found it.</summary>
    internal sealed class Wallet
    {
        Dictionary<CurrencyID, int> m_Caps, m_Amounts, m_NewGame, m_Base;
        Dictionary<CurrencyID, string> m_Icons;
        TimeStamp m_NextEnergy;
        int m_EnergySeconds;

        public static Wallet Take()
        {
            return new Wallet
            {
                m_Caps = new Dictionary<CurrencyID, int>(Currencies.CurrencyCaps), m_Amounts = new Dictionary<CurrencyID, int>(Currencies.CurrencyAmounts),
                m_NewGame = new Dictionary<CurrencyID, int>(Currencies.CurrencyNewGameAmounts), m_Base = new Dictionary<CurrencyID, int>(Globals.CurrencyBaseStorageAmounts),
                m_Icons = new Dictionary<CurrencyID, string>(Currencies.CurrencyIconPrefabs),
                m_NextEnergy = Currencies.s_nextEnergyTime, m_EnergySeconds = Currencies.k_energyEveryNSeconds,
            };
        }

        public void Put()
        {
            Refill(Currencies.CurrencyCaps, m_Caps);
            Refill(Currencies.CurrencyAmounts, m_Amounts);
            Refill(Currencies.CurrencyNewGameAmounts, m_NewGame);
            Refill(Globals.CurrencyBaseStorageAmounts, m_Base);
            Refill(Currencies.CurrencyIconPrefabs, m_Icons);
            Currencies.s_nextEnergyTime = m_NextEnergy;
            Currencies.k_energyEveryNSeconds = m_EnergySeconds;
        }

        static void Refill<TValue>(IDictionary<CurrencyID, TValue> target, Dictionary<CurrencyID, TValue> values)
        {
            target.Clear();
            foreach (KeyValuePair<CurrencyID, TValue> kv in values) target.Add(kv.Key, kv.Value);
        }
    }

    /// A scene object to run coroutines on, as the Game object does.
    public class S3Host : MonoBehaviour
    {
    }
}
