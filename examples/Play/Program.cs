// The start of the game outside Unity: it does the engine's part and no more. It starts the servers'
// stand-ins on 127.0.0.1, builds the first scene's boot object (the Game component) from its prefab line
// in src/Resources/prefabs.txt, as the scene would hold it, and runs frames until the game reaches the
// world map or the home camp, or for the number of frames given on the command line.
using System;
using System.IO;
using UnityEngine;
using BrataRen.MergeDragons;
using Stubs.Servers;
using Object = UnityEngine.Object;

public static class Program
{
    public static int Main(string[] args)
    {
        int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 60000;

        StandInServers.StartAll();
        bool saved = File.Exists(Path.Combine(Application.persistentDataPath, "md_db.db"));
        Console.WriteLine($"[Play] {(saved ? "the saved game" : "a new game")} in {Application.persistentDataPath}");

        GameObject boot = Object.Instantiate(Resources.Load<GameObject>("Game"));
        boot.name = "Game";

        int frames = 0;
        bool reached = false;
        while (frames < maxFrames && !reached)
        {
            FrameDriver.Frame();
            frames++;
            reached = (Game.GameState == GameStateID.WorldMap || Game.GameState == GameStateID.InLevel);
        }

        if (reached) FrameDriver.Run(120); // two seconds on the first screen, as a player would see it

        Console.WriteLine(reached
            ? $"[Play] reached {Game.GameState} after {frames} frames ({Time.time:F1} s of game time); player {GGServices.GetUserService().GetUserID()}, {Currencies.GetCurrencyAmount(CurrencyID.Premium)} gems"
            : $"[Play] stopped after {frames} frames in state {(Game.Instance != null ? Game.GameState.ToString() : "no Game")}");
        FrameDriver.Quit();
        return reached || args.Length > 0 ? 0 : 1;
    }
}
