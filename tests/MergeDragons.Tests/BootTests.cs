using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    // The program's start: the first scene's boot object "Game", through GGServices, the save store and the load
    // steps, to the world map (a new player has no camp yet); and a second start on the first one's save.
    // Each start runs as a program of its own would: in a fresh load context (the game's and the engine's statics
    // start anew), on the folder given as its persistentDataPath; only the servers' stand-ins of the test process
    // (TestSupport.cs, whose settings are already set) are shared.
    public class BootTests
    {
        [Fact]
        public void GameBootsToTheWorldMap()
        {
            string folder = FreshFolder();
            string[] run = StartProgram(nameof(Boot), folder, 0);

            Assert.Equal("WorldMap", run[0]);
            Assert.True(File.Exists(Path.Combine(folder, "md_db.db")));
        }

        [Fact]
        public void SecondStartLoadsWhatTheFirstSaved()
        {
            string folder = FreshFolder();
            string[] first = StartProgram(nameof(Boot), folder, 7);
            string[] second = StartProgram(nameof(Boot), folder, 0);

            Assert.Equal("WorldMap", first[0]);
            Assert.Equal("WorldMap", second[0]);
            Assert.Equal("False", first[3]);
            Assert.Equal("True", second[3]);
            Assert.Equal(first[1], second[1]);
            Assert.Equal(first[2], second[2]);
        }

        [Fact]
        public void AfterTheDeletionOfThePlayersDataTheNextStartFindsNoRowOfTheOldPlayer()
        {
            string folder = FreshFolder();
            string[] first = StartProgram(nameof(BootAndDeleteMyData), folder, 0);

            Assert.Equal("True", first[0]);     // the game quit after the deletion
            Assert.Equal(0, Rows(Path.Combine(folder, "md_db.db")));
            string[] second = StartProgram(nameof(Boot), folder, 0);
            Assert.Equal("WorldMap", second[0]);
            Assert.NotEqual(first[1], second[1]);
        }

        [Fact]
        public void ASecondStartOfThePlayProgramOnTheFirstsSaveHasTheSameGems()
        {
            string folder = FreshFolder();
            string[] first = StartProgram(nameof(PlayWithItsOwnServers), folder, 0);
            string[] second = StartProgram(nameof(PlayWithItsOwnServers), folder, 0);

            Assert.Equal("WorldMap", first[0]);
            Assert.Equal(first[1], second[1]);
            Assert.Equal(first[2], second[2]);
        }

        // Rows in the save store's table.
        static long Rows(string dbFile)
        {
            using (var db = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + dbFile))
            {
                db.Open();
                using (var command = db.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM storage";
                    long rows = (long)command.ExecuteScalar();
                    db.Close();
                    Microsoft.Data.Sqlite.SqliteConnection.ClearPool(db);
                    return rows;
                }
            }
        }

        // Inside a fresh context, as examples/Play runs: the servers' stand-ins of its own (their state kept beside the
        // save folder), the game booted to its first screen and two seconds on it, then the quit; answers the state
        // reached, the user id and the gems.
        static string[] PlayWithItsOwnServers(string persistentDataPath, int unused)
        {
            Application.SetPersistentDataPath(persistentDataPath);
            var settings = new System.Collections.Generic.Dictionary<string, string>();
            string state = Environment.GetEnvironmentVariable("STANDIN_SERVERS_STATE");
            Environment.SetEnvironmentVariable("STANDIN_SERVERS_STATE", null);
            try
            {
                using (Stubs.Servers.StandInServerSet servers = Stubs.Servers.StandInServers.StartAll(false))
                {
                    foreach (string name in servers.Settings.Keys) settings[name] = Environment.GetEnvironmentVariable(name);
                    servers.ExportEnvironment();
                    Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
                    FrameDriver.RunUntil(() => Game.GameState == GameStateID.WorldMap || Game.GameState == GameStateID.InLevel, 200000, 0.25f);
                    FrameDriver.Run(120);
                    string[] result = { Game.GameState.ToString(), GGServices.GetUserService().GetUserID(), Currencies.GetCurrencyAmount(CurrencyID.Premium).ToString() };
                    return Quit(result);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("STANDIN_SERVERS_STATE", state);
                foreach (var kv in settings) Environment.SetEnvironmentVariable(kv.Key, kv.Value);
            }
        }

        // Inside a fresh context: boots, then asks for the player's data to be deleted through the privacy settings'
        // dialogs, and runs until the game quits; answers whether it quit, and the user id.
        static string[] BootAndDeleteMyData(string persistentDataPath, int unused)
        {
            Application.SetPersistentDataPath(persistentDataPath);
            Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
            FrameDriver.RunUntil(() => Game.GameState == GameStateID.WorldMap || Game.GameState == GameStateID.InLevel, 200000, 0.25f);
            string user = GGServices.GetUserService().GetUserID();
            var gdpr = GGServices.GetGDPRService();
            var canvas = (GDPRDialogController)gdpr.GetType().GetField("dialogController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gdpr);
            Action<string> press = button => canvas.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            gdpr.ShowPrivacyPolicySettings();
            press("privacySettingsDialog/deleteMyDataButton");
            press("deleteMyDataDialog/yesButton");
            FrameDriver.RunUntil(() => canvas.CurrentDialogType == GDPRDialogController.DialogType.DeleteMyDataConfirmation, 2000);
            press("deleteMyDataConfirmationDialog/yesButton");
            FrameDriver.RunUntil(() => Application.IsQuitting, 20000, 0.25f);
            string[] result = { Application.IsQuitting.ToString(), user };
            FrameDriver.Run(10, 0.25f);
            FrameDriver.Reset();
            return result;
        }

        // Inside a fresh context: boots, gives the player coinsToAdd coins, quits as the program does; answers the state
        // reached, the user id, the coins, and whether the save store was migrated (saved to) before this start.
        static string[] Boot(string persistentDataPath, int coinsToAdd)
        {
            Application.SetPersistentDataPath(persistentDataPath);
            bool hadSave = File.Exists(Path.Combine(persistentDataPath, "md_db.db"));
            Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
            FrameDriver.RunUntil(() => Game.GameState == GameStateID.WorldMap || Game.GameState == GameStateID.InLevel, 200000, 0.25f);
            if (coinsToAdd != 0)
            {
                Currencies.UpdateCurrencyAmount(CurrencyID.Emblems, coinsToAdd);
                GGSaveLoad.SaveEssentials();
            }
            string[] result =
            {
                Game.GameState.ToString(), GGServices.GetUserService().GetUserID(),
                Currencies.GetCurrencyAmount(CurrencyID.Emblems).ToString(), (hadSave && GGSaveLoad.IsMigrated()).ToString()
            };
            return Quit(result);
        }

        /// Inside a fresh context, its program's end: it quits, as examples/Play does, and its engine lets go of its objects; answers the result.
        internal static string[] Quit(string[] result)
        {
            FrameDriver.Quit();
            FrameDriver.Run(10, 0.25f);
            FrameDriver.Reset();
            return result;
        }

        internal static string[] StartProgram(string method, string persistentDataPath, int coinsToAdd, Type declaring = null)
        {
            Assembly tests = new FreshProgram().LoadFromAssemblyPath(typeof(BootTests).Assembly.Location);
            MethodInfo boot = tests.GetType((declaring ?? typeof(BootTests)).FullName).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
            return (string[])boot.Invoke(null, new object[] { persistentDataPath, coinsToAdd });
        }

        // The game, the stand-ins and these tests loaded anew; the libraries are shared with the test run.
        sealed class FreshProgram : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                bool own = name.Name == "MergeDragons" || name.Name == "Stubs" || name.Name == typeof(BootTests).Assembly.GetName().Name;
                return own && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        internal static string FreshFolder()
        {
            // Under this test process's own folder (TestSupport.cs), removed when the process ends.
            string path = Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), "MergeDragonsBoot_" + Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
