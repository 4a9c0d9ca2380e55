/*
 * Checks the daily mission rules. ReopenWithMission writes a mission with its progress and a
 * window from today's UTC midnight to the next. Fall makes one missed jump and waits three seconds
 * for the run to end, which is when progress is checked.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class MissionRulesTest : JobTest
{
    static string SavedMission()
    {
        return CloudManager.Instance.LoadString("mission=missionId", true);
    }

    // Today's mission, with the platforms jumped so far toward it.
    void ReopenWithMission(string id, MissionManager.MissionType type, int target, int platformsJumped)
    {
        Reopen("mission=missionId", id, "mission=missionType", (int)type, "mission=missionTargetAmount", target,
            "mission=jumpedPlatforms", platformsJumped, "mission=missionStart", DateTime.UtcNow.Date,
            "mission=missionEnd", DateTime.UtcNow.Date.AddDays(1));
    }

    static void Fall()
    {
        Jump(false);
        Run("wait 3");
    }

    [Fact]
    public void FirstSessionHasNoMissionTheNextOneHas()
    {
        // The test's first session has no mission; one exists once the game is reopened.
        Assert.False(MissionManager.Instance.HasActiveMission());

        Reopen();

        Assert.True(MissionManager.Instance.HasActiveMission());
    }

    [Fact]
    public void NewMissionIsNeverTheCurrentOneNorOneThePlayerCannotDo()
    {
        Reopen();
        HashSet<string> picked = new HashSet<string>();
        // Sixty draws, each compared with the mission just before it. The ids collected must be
        // exactly the five missions open to a player without a login or a highscore.
        for (int i = 0; i < 60; i++)
        {
            string current = SavedMission();
            MissionManager.Instance.SetNewMission(false);
            Assert.NotEqual(current, SavedMission());
            picked.Add(SavedMission());
        }

        // No friend scores without a login and no highscore to beat yet.
        Assert.Equal(new HashSet<string> { "MISSION_BEATRANDOMSCORE", "MISSION_JUMPPLATFORMS", "MISSION_HATCHEGGS",
            "MISSION_COLLECTCOINS", "MISSION_USEPOWERUPS" }, picked);

        // With a highscore of 30, beating one's own score becomes possible; the loop draws until
        // it comes up or 60 draws pass.
        Reopen("game=highscore", 30);
        for (int i = 0; i < 60 && SavedMission() != "MISSION_BEATOWNSCORE"; i++)
        {
            MissionManager.Instance.SetNewMission(false);
        }
        Assert.Equal("MISSION_BEATOWNSCORE", SavedMission());
        // The target is the highscore itself, 30.
        Assert.Equal(30, CloudManager.Instance.LoadInt("mission=missionTargetAmount", true));
    }

    [Fact]
    public void CounterMissionCompletesOnceItsTotalReachesTheTarget()
    {
        ReopenWithMission("MISSION_JUMPPLATFORMS", MissionManager.MissionType.jumpTotalPlatforms, 11, 10);
        // A missed jump adds no platform, so the total stays 10, short of 11, and the mission goes
        // on.
        Fall();
        Assert.False(Shown<Popup_MissionComplete>());
        Assert.True(MissionManager.Instance.HasActiveMission());

        ReopenWithMission("MISSION_JUMPPLATFORMS", MissionManager.MissionType.jumpTotalPlatforms, 10, 10);
        Fall();
        // With 10 of 10 the run's end completes the mission.
        Assert.True(Shown<Popup_MissionComplete>());
        // The next mission starts at the next midnight.
        Assert.False(MissionManager.Instance.HasActiveMission());
        DateTime nextStart = CloudManager.Instance.LoadDateTime("mission=missionStart", DateTime.MinValue, true);
        // The next window opens at tomorrow's UTC midnight.
        Assert.Equal(DateTime.UtcNow.Date.AddDays(1), nextStart);
    }

    [Fact]
    public void ScoreMissionNeedsAScoreAboveItsTarget()
    {
        // A target of 0 with a falling run that scores 0.
        ReopenWithMission("MISSION_BEATRANDOMSCORE", MissionManager.MissionType.beatRandomScore, 0, 0);

        Fall();

        Assert.Equal(0, GameplayManager.Instance.GetScore());
        // A score of 0 does not beat a target of 0, so the score must be strictly above the
        // target.
        Assert.False(Shown<Popup_MissionComplete>());
        Assert.True(MissionManager.Instance.HasActiveMission());
    }
}
