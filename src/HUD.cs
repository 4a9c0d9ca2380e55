using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// In-game overlay: the score, the daily mission at the start of a run, the countdowns over
/// platforms and coins, and the world markers that put the highscore and friends' scores on the
/// platforms of those rows.
/// </summary>
public class HUD : Manager
{
    public static HUD Instance { get; private set; }

    public TextMeshProUGUI scoreLabel;
    public GameObject dailyMissionRoot;
    public TextMeshProUGUI dailyMissionLabel;
    /// <summary>
    /// Inactive template of a marker, with a TextMeshProUGUI for the name and a RawImage for the
    /// picture among its children. Markers destroy themselves when their platform is recycled.
    /// </summary>
    public WorldIcon worldScoreTemplate;
    public Timer timerTemplate;

    private List<Timer> timers = new List<Timer>();
    private Vector3 timerOffset = new Vector3(0, 1.5f, -1);

    private List<WorldScore> worldScores = new List<WorldScore>();
    private List<WorldIcon> worldIcons = new List<WorldIcon>();
    private WorldScore highscoreScore;
    private WorldIcon highscoreIcon;

    private int shownScore = -1;
    private float dailyMissionTimer;

    class WorldScore
    {
        public int score;
        public string name;
        public Texture picture;
        public bool isHighscore;
    }

    public override void Initialize()
    {
        Instance = this;
        timers.Add(timerTemplate);
        Reset();
    }

    public override void Tick()
    {
        int score = GameplayManager.Instance.GetScore();
        if (score != shownScore)
        {
            scoreLabel.text = score.ToString();
            shownScore = score;
        }

        for (int i = 0; i < timers.Count; i++)
        {
            if (timers[i].gameObject.activeSelf)
            {
                timers[i].Tick();
            }
        }

        if (dailyMissionTimer > 0)
        {
            dailyMissionTimer -= Time.deltaTime;
            if (dailyMissionTimer <= 0)
            {
                dailyMissionRoot.SetActive(false);
            }
        }
    }

    public void Reset()
    {
        shownScore = -1;
        dailyMissionTimer = 0;
        dailyMissionRoot.SetActive(false);
    }

    public void ShowDailyMission()
    {
        if (!MissionManager.Instance.HasActiveMission())
        {
            return;
        }

        dailyMissionLabel.text = MissionManager.Instance.GetCurrentMissionText(false, false);
        dailyMissionRoot.SetActive(true);
        dailyMissionTimer = 4;
    }

    /// <summary>
    /// Collects the scores shown in the world for this run: the highscore and every friend's score.
    /// Rows are placed ahead of the player, so this runs before the level is generated.
    /// </summary>
    public void SetupWorldScores()
    {
        worldScores.Clear();
        worldIcons.Clear();
        highscoreScore = null;
        highscoreIcon = null;

        int highscore = GameManager.Instance.GetHighscore();
        if (highscore > 0)
        {
            highscoreScore = CreateWorldScore(highscore, Language.Get("POPUP_LEADERBOARD_YOU"), null, true);
            worldScores.Add(highscoreScore);
        }

        List<FacebookManager.ScoreEntry> entries = FacebookManager.Instance.GetScoreEntries(false, true);
        for (int i = 0; i < entries.Count; i++)
        {
            FacebookManager.ScoreEntry entry = entries[i];
            if (entry.isInvite || entry.score <= 0)
            {
                continue;
            }

            Texture picture = null;
            if (!string.IsNullOrEmpty(entry.id))
            {
                FacebookManager.Instance.friendImages.TryGetValue(entry.id, out picture);
            }
            // A fake friend's name is a language key, as on the leaderboard.
            worldScores.Add(CreateWorldScore(entry.score, entry.isFakeFriend ? Language.Get(entry.name) : entry.name, picture, false));
        }
    }

    /// <summary>
    /// Puts the marker of a score equal to the platform's row on it. The highscore goes first when
    /// a friend has the same score. Returns true when a marker was placed, so the row gets no coin.
    /// </summary>
    public bool ActivateScoreIfAvailable(int platformIndex, Transform platform)
    {
        for (int i = 0; i < worldScores.Count; i++)
        {
            if (worldScores[i].score == platformIndex)
            {
                WorldIcon icon = CreateIcon(worldScores[i], platform);
                if (worldScores[i].isHighscore)
                {
                    highscoreIcon = icon;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Once the highscore is reached the marker moves along to each new platform the player lands on.
    /// </summary>
    public void BeatHighscore(Transform platform)
    {
        if (highscoreScore == null)
        {
            return;
        }
        if (highscoreIcon == null)
        {
            highscoreIcon = CreateIcon(highscoreScore, platform);
        }

        highscoreIcon.transform.SetParent(platform, false);
        highscoreIcon.transform.localPosition = Vector3.zero;
    }

    public void ResetWorldScores()
    {
        for (int i = 0; i < worldIcons.Count; i++)
        {
            // WorldIcon.MovedOut removes the marker at the end of its move out.
            if (worldIcons[i])
            {
                worldIcons[i].GetComponent<Animator>().SetTrigger("Move Out");
            }
        }
        worldIcons.Clear();
        worldScores.Clear();
        highscoreScore = null;
        highscoreIcon = null;
    }

    public void ActivateTimer(Transform target, float duration)
    {
        Timer timer = null;
        for (int i = 0; i < timers.Count; i++)
        {
            if (!timers[i].gameObject.activeSelf)
            {
                timer = timers[i];
                break;
            }
        }

        if (timer == null)
        {
            timer = Instantiate(timerTemplate);
            timer.transform.SetParent(timerTemplate.transform.parent, false);
            // Timer.Awake hides it on its first activation; SetTarget shows it after that.
            timer.gameObject.SetActive(true);
            timers.Add(timer);
        }

        timer.SetTarget(target, duration, timerOffset);
    }

    public void DeactivateTimer(Transform target)
    {
        for (int i = 0; i < timers.Count; i++)
        {
            if (timers[i].gameObject.activeSelf && timers[i].GetTarget() == target)
            {
                timers[i].Deactivate();
            }
        }
    }

    public void ResetTimers()
    {
        for (int i = 0; i < timers.Count; i++)
        {
            if (timers[i].gameObject.activeSelf)
            {
                timers[i].Deactivate();
            }
        }
    }

    WorldScore CreateWorldScore(int score, string name, Texture picture, bool isHighscore)
    {
        WorldScore worldScore = new WorldScore();
        worldScore.score = score;
        worldScore.name = name;
        worldScore.picture = picture;
        worldScore.isHighscore = isHighscore;
        return worldScore;
    }

    WorldIcon CreateIcon(WorldScore worldScore, Transform platform)
    {
        // Made from the inactive template and parented first, so a marker on a platform that is
        // not placed yet is enabled with it.
        WorldIcon icon = Instantiate(worldScoreTemplate);
        icon.transform.SetParent(platform, false);
        icon.transform.localPosition = Vector3.zero;
        icon.GetComponentInChildren<TextMeshProUGUI>(true).text = worldScore.name;
        // Scores without a picture show the default one, as on the leaderboard.
        Texture picture = worldScore.picture ? worldScore.picture : Resources.Load("FakeFriends/PLAYER") as Texture;
        icon.GetComponentInChildren<RawImage>(true).texture = picture;
        icon.gameObject.SetActive(true);

        worldIcons.Add(icon);
        return icon;
    }
}
