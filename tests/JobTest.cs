using System;
using System.IO;
using UnityEngine;

/// <summary>
/// What the job tests do as a player would: jump when the next platform will be under the player
/// as the jump comes down (or away from it), reopen the game on a saved state, read what a device
/// would have shown.
/// </summary>
public abstract class JobTest : GameTest
{
    // Fixed steps from a tap until the jump comes down on the next row.
    const int stepsInTheAir = 20;

    /// <summary>
    /// Waits for the moment (the lanes must have changed once, to know when they change next) and
    /// jumps: by the play screen's button on the first jump of a run, by a tap after that.
    /// </summary>
    protected static void Jump(bool land)
    {
        float lastLane = float.NaN, lastX = float.NaN, sinceChange = float.NaN;
        for (int frame = 0; frame < 600; frame++)
        {
            Platform next = Host.NextPlatform();
            float lane = next.GetTarget().x, x = next.transform.position.x;
            sinceChange = lane != lastLane && !float.IsNaN(lastLane) ? 0f : sinceChange + Host.frameTime;
            LevelManager level = LevelManager.Instance;
            float period = Mathf.Lerp(level.minSpeed, level.maxSpeed, level.GetDifficulty());
            // A static platform stays where it is.
            float landingX = Mathf.Abs(x - lastX) < 0.002f ? x : LandingX(x, lane, period - sinceChange);
            float miss = Mathf.Abs(landingX - level.player.transform.position.x);
            if (!float.IsNaN(sinceChange) && (land ? miss < 0.15f : miss > next.platformCollider.size.x / 2f + 0.5f))
            {
                Run(ActiveMenu == "MENU_PLAYSCREEN" ? "call Menu_PlayScreen.OnClickJump" : "tap", "wait 0.6");
                return;
            }
            lastLane = lane;
            lastX = x;
            Engine.Step(Host.frameTime);
        }
    }

    /// <summary>
    /// Where a platform will be when the jump comes down, moving as Platform moves it: toward its
    /// lane, which all platforms change together once a period (from a side lane to the middle,
    /// from the middle to the other side).
    /// </summary>
    static float LandingX(float x, float lane, float untilChange)
    {
        for (int step = 0; step < stepsInTheAir; step++)
        {
            if (step * Time.fixedDeltaTime >= untilChange)
            {
                lane = lane != 0f ? 0f : x > 0f ? -LevelManager.Instance.distanceBetweenPlatforms : LevelManager.Instance.distanceBetweenPlatforms;
                untilChange = float.MaxValue;
            }
            x = Mathf.Lerp(x, lane, Time.fixedDeltaTime * 3f);
        }
        return x;
    }

    /// <summary>
    /// Ends the run with a missed jump and taps through the goal screen.
    /// </summary>
    protected static void ToMainScreen()
    {
        Jump(false);
        Run("wait 2", "tap", "wait 2");
    }

    /// <summary>
    /// Plays three runs of the session to the main screen, where some entries come up only on
    /// every third run.
    /// </summary>
    protected static void ToMainScreenOnThirdRun()
    {
        ToMainScreen();
        for (int i = 0; i < 2; i++)
        {
            Run("call Menu_MainScreen.OnClickPlay", "wait 1");
            ToMainScreen();
        }
    }

    /// <summary>
    /// Saves key, value pairs as an earlier session left them and opens the game again, which
    /// counts as the next session.
    /// </summary>
    protected void Reopen(params object[] keysAndValues)
    {
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            CloudManager.Instance.ForceSave(keysAndValues[i + 1], (string)keysAndValues[i], true);
        }
        CloudManager.Instance.SaveToDisk();
        Restart();
    }

    /// <summary>
    /// Runs the commands and returns what they printed: the stand-ins print the shares, alerts
    /// and sign-ins a device would show.
    /// </summary>
    protected static string Printed(params string[] commands)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Run(commands);
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
