/*
 * Runs a single play session as a small state machine driven by SetState. While playing, Tick
 * counts down two timers that trigger Recorder actions: a highscore frame shortly after a new best
 * height, and fresh recording one second after play starts. A death either shows the continue menu
 * or ends the session. Ending the session reports the run's score, coins and powerups to
 * GameManager and analytics, and a restart rebuilds the level through LevelManager and HUD before
 * returning to playing. The run counters live here and are cleared only by Restart.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class GameplayManager : Manager
{

    public static GameplayManager Instance { get; private set; }

    public GameplayState currentState;

    /// <summary>
    /// Highest score reached in this run; UpdateScore only ever raises it.
    /// </summary>
    int currentScore;
    /// <summary>
    /// Coins collected in the run, after the multiplier has been applied.
    /// </summary>
    int currentCoins;
    int powerupsUsed;

    /// <summary>
    /// The highscore frame is saved on the frame this timer drops from above zero to zero or below.
    /// </summary>
    float saveScreenshotTimer;
    float startRecordingTimer;

    /// <summary>
    /// Counts how often the continue menu was offered in this run, and GetResurrectCost uses it to
    /// price diamond continues.
    /// </summary>
    int resurrects;

    public override void Initialize()
    {
        Instance = this;
    }

    public override void Startup()
    {
        Recorder.Instance.Init();
        SetState(GameplayState.playing);
    }

    public override void Tick()
    {
        base.Tick();

        // Each timer acts once and then stays at or below zero until it is set again.
        if (saveScreenshotTimer > 0)
        {
            saveScreenshotTimer -= Time.deltaTime;
            if (saveScreenshotTimer <= 0)
            {
                Recorder.Instance.SaveHighscoreFrame();
            }
        }

        if (startRecordingTimer > 0)
        {
            startRecordingTimer -= Time.deltaTime;
            if (startRecordingTimer <= 0)
            {
                // Memory is flushed before recording starts, so the new take begins empty.
                Recorder.Instance.FlushMemory();
                Recorder.Instance.Record();
            }
        }


    }

    //Change state of gameplay
    public void SetState(GameplayState state)
    {
        currentState = state;


        // Entering playing restarts the one-second delay before recording and logs a play start.
        if (state == GameplayState.playing)
        {
            startRecordingTimer = 1.0f;
            AnalyticsManager.Instance.PlayStarted();
        }
        else if (state == GameplayState.ressurect)
        {
            // A resurrect resumes recording straight away and switches back to playing without
            // going through the playing branch, so the recording delay is not reset and no new
            // play start is logged.
            Recorder.Instance.Record();
            currentState = GameplayState.playing;
        }
        else if (state == GameplayState.died)
        {
            // A continue is offered only when the run reached at least 20 percent of the highscore
            // and at least 10 points. For example, with a highscore of 100 a score of 25
            // qualifies, while a score of 8 never does.
            bool betterThanHighscore = (GameManager.Instance.GetHighscore() * 0.2) <= currentScore && !(currentScore < 10);

            // The very first play of the first session always ends without offering a continue.
            bool firstTime = (MonetizationManager.Instance.sessionCount == 1) && !(MonetizationManager.Instance.GetPlayCount() > 1);



            if (firstTime)
            {
                SetState(GameplayState.endSession);
            }
            else
            {
                if(MonetizationManager.Instance.canResurrectWithCoins)
                { 
                    bool coinResurrect = (GetResurrectCost(false) <= GameManager.Instance.GetCoins() || true) && betterThanHighscore; 

                    if (coinResurrect)
                    {
                        // Recording is paused while the continue menu is open. The state stays
                        // died until LevelManager.ResurrectPlayer sets ressurect.
                        Recorder.Instance.Pause();
                        UIManager.Instance.PushIn("MENU_CONTINUE");
                        resurrects++;
                    }
                    else
                    {
                        SetState(GameplayState.endSession);                   
                    }
                }
                else
                {
                    if (betterThanHighscore)
                    {
                        Recorder.Instance.Pause();
                        UIManager.Instance.PushIn("MENU_CONTINUE");
                        resurrects++;
                    }
                    else
                    {
                        SetState(GameplayState.endSession);
                    }
                }
            }
        }

        else if (state == GameplayState.endSession)
        {
            // PlayEnded is called before SessionEnded, so it receives the highscore as it stood
            // before this run's results were passed on.
            AnalyticsManager.Instance.PlayEnded(GameManager.Instance.GetHighscore(), currentScore);
            Recorder.Instance.SaveToFrames();

            LevelManager.Instance.ScaleDownAll();
            GameManager.Instance.SessionEnded(currentScore, currentCoins, powerupsUsed);

            UIManager.Instance.PushIn("MENU_GOALSCREEN");
            MasterAudio.PlaySound("sfx_gameover");

        }

        else if (state == GameplayState.restart)
        {
            // Rebuilding happens only when TransitionBackground returns false.
            if(!GameManager.Instance.TransitionBackground())
            {
                // ResetLevel must come first, because it clears the platform index that
                // GenerateLevel builds upward from.
                LevelManager.Instance.ResetLevel();
                LevelManager.Instance.GenerateLevel();
                HUD.Instance.Reset();
                System.GC.Collect();
                Restart();
            }
        }

    }

    public void UpdateCoins(int change, Vector2 position, float randomRadius, bool addDelay = false)
    {
        // The run tally stores the multiplied amount, while GameManager gets the raw change. For
        // example, a change of 5 with a multiplier of 2 adds 10 here.
        currentCoins += Mathf.RoundToInt(change * MonetizationManager.Instance.coinMultiplier);
        GameManager.Instance.ChangeCoins(change, false, position, randomRadius, addDelay);
    }

    //Update the score from the reached platform
    public void UpdateScore(Transform platform)
    {

        // Platforms are placed at y equal to twice their level, so a platform at y 14 gives a
        // score of 7.
        int score = (int)Mathf.Round(platform.position.y / 2f);

        if (currentScore < score)
        {
            currentScore = score;
            // Each new best height restarts the short delay before Tick saves a highscore frame.
            saveScreenshotTimer = 0.15f;
        }

        // Uses greater-or-equal, so the HUD is told on every landing once the run has tied the
        // highscore.
        if (currentScore >= GameManager.Instance.GetHighscore())
        {
            // Update indicator
            HUD.Instance.BeatHighscore(platform);
        }


    }

    public int GetResurrectCost(bool diamonds)
    {
        if (diamonds)
        {
            // Diamond cost grows with each continue offered: 1, then 3, then 5.
            return (resurrects * 2) + 1;
        }
        else
        {
            // Coin cost is twice the run's score, so a score of 30 costs 60.
            return currentScore * 2;
        }

    }

    public int GetResurrects()
    {
        return resurrects;
    }

    public void UsedPowerup()
    {
        powerupsUsed++;
    }

    public int GetScore()
    {
        return currentScore;
    }

    public GameplayState GetState()
    {
        return currentState;
    }

    /// <summary>
    /// Broadcasts the restart first and then clears the run counters. It goes back to playing
    /// through SetState, which restarts the recording delay.
    /// </summary>
    void Restart()
    {
        Messenger.Broadcast<GameplayState>("Gameplay Event", GameplayState.restart);
        currentScore = 0;
        currentCoins = 0;
        powerupsUsed = 0;
        resurrects = 0;
        saveScreenshotTimer = 0;
        SetState(GameplayState.playing);
    }

}
