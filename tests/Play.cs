/*
 * Tests drive a scene through shared static state, so parallel runs are off: Load resets input,
 * logs, seed and optionally the save folder before loading a scene and stepping one frame, then
 * Run types commands and the other helpers inspect the result.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene as the start does and types the player's commands.</summary>
static class Play
{
    static bool registered;

    /// <summary>Loads a scene afresh: no input held, a new save folder unless keepSave.</summary>
    public static void Load(string scene, bool keepSave = false)
    {
        if (!registered) { Scenes.Register(); registered = true; }
        if (!keepSave)
        {
            // A new folder per load means no earlier save is seen; keepSave keeps both the folder
            // and the stage number.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            FreeModeManager.stageNumber = 0;
        }
        Application.platform = RuntimePlatform.LinuxEditor;
        // A fixed seed makes random values repeat across runs.
        UnityEngine.Random.InitState(1);
        Host.ResetInput();
        Host.Errors.Clear();
        Host.SoundLog.Clear();
        Host.Load(scene);
        Host.Frame();
    }

    public static void Run(params string[] lines)
    {
        foreach (var line in lines) Program.Run(line);
    }

    public static T Find<T>() where T : Component => Host.Find<T>();

    public static string Screen() => Program.Screen();

    /// <summary>
    /// The leading space makes only whole clip names match, so "HIT" does not match an entry ending
    /// in "BIG_HIT".
    /// </summary>
    public static bool Played(string clip) => Host.SoundLog.Any(s => s.EndsWith(" " + clip));

    public static void NoErrors() => Assert.Empty(Host.Errors);
}
