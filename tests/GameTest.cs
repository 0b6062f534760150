using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world and a fresh data folder, and drives the scenes as the console player does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter Output = new StringWriter();
    protected readonly ConsolePlayer Player;
    protected readonly string DataDir;
    /// <summary>Every line logged during the test; Errors: the errors and exceptions among them.</summary>
    protected readonly List<string> Log = new List<string>();
    protected readonly List<string> Errors = new List<string>();

    protected GameTest()
    {
        // Subscribed before Engine.Reset, so the lines logged by Reset and by the player's setup
        // also reach Log.
        Application.logMessageReceived += OnLog;
        DataDir = Directory.CreateTempSubdirectory("game-test-").FullName;
        // Each test gets its own data folder, which Dispose deletes, so saves do not carry over
        // between tests.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Engine.Reset();
        // A fixed seed makes the deals and die rolls the same from run to run.
        UnityEngine.Random.InitState(7);
        Player = new ConsolePlayer(Output);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        // The static world is emptied before its data folder is removed.
        Engine.Reset();
        Directory.Delete(DataDir, true);
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        Log.Add(condition);
        if (type == LogType.Error || type == LogType.Exception)
        {
            Errors.Add(condition + "\n" + stackTrace);
        }
    }

    /// <summary>Loads the Menu and lets it start.</summary>
    protected void StartMenu()
    {
        Player.Start();
        Run("wait 0.5");
    }

    /// <summary>From the Menu into a game of the given mode (the tutorial already done unless asked), once the deal is over.</summary>
    protected GameArbiter StartGame(string modeButton = "PlayButton_Hardcore", bool tutorial = false)
    {
        GameControl.Instance.TutorialCompleted = !tutorial;
        Run("click PlayButton", "click " + modeButton);
        WaitUntil(() => GameManager.Instance && GameManager.Instance.State != GameManager.GameState.Init
            && GameManager.Instance.State != GameManager.GameState.Initializing);
        return GameManager.Instance.GameBoard;
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Player.Execute(command);
        }
    }

    protected string Screen()
    {
        // The buffer is cleared first, so the result holds only this screen dump.
        Output.GetStringBuilder().Clear();
        Player.Execute("screen");
        return Output.ToString();
    }

    protected static void WaitUntil(Func<bool> condition, float maxSeconds = 30f)
    {
        // The wait is counted in frames of simulated time, so 30 s is 1800 frames. The condition
        // is checked before each frame, and a condition that is already true runs none.
        for (float waited = 0; !condition(); waited += Engine.FrameStep)
        {
            Assert.True(waited < maxSeconds, "timed out");
            Engine.Frame();
        }
    }

    protected static void SetNumber(FlipCard card, int number)
    {
        card.Number = number;
        // The card's face is redrawn so it shows the new number.
        card.SetAppearance();
    }

    protected static string PathOf(Component component)
    {
        return ConsolePlayer.PathOf(component.transform);
    }
}
