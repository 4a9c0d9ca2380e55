using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start does (example/ builds the scene), with its own save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.dataFolder = saveFolder;
        Prime31.IAP.testPurchasesPaid = false;
        Restart();
    }

    /// <summary>
    /// Quits and launches again on the same save folder, as a player reopening the game.
    /// </summary>
    protected void Restart()
    {
        Engine.Reset();
        Messenger.Cleanup();
        UnityEngine.Random.InitState(1);
        Host.Start();
    }

    /// <summary>
    /// Runs typed commands, one a line, as the start reads them.
    /// </summary>
    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
    }

    protected static string ActiveMenu
    {
        get { return UIManager.Instance.GetActiveMenu().menuID; }
    }

    /// <summary>
    /// True while an object with the component is active: a menu or popup that is shown.
    /// </summary>
    protected static bool Shown<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>() != null;
    }

    protected static int SavedDiamonds()
    {
        return CloudManager.Instance.LoadInt("game=diamonds", true);
    }

    public void Dispose()
    {
        Engine.Reset();
        Messenger.Cleanup();
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }
}
