/*
 * Checks the results scene and what a race leaves behind: best laps, stars, leaderboard scores,
 * logged events, achievements, and the Retry and Next buttons. CheatFinish ends the live race with
 * a chosen star count and runs three seconds of frames so the results are shown. StarAlphas reads
 * the alpha of each results star image through private field names, to follow the stars lighting
 * in turn.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Type = AVAchievementID.AchievementType;

public class ResultsTests
{
    static GameDataController Data { get { return GameDataController.Instance; } }
    static GooglePlayGames.PlayGamesPlatform Games { get { return GooglePlayGames.PlayGamesPlatform.Instance; } }

    static float[] StarAlphas()
    {
        TrackStarsPanel panel = Object.FindObjectOfType<TrackStarsPanel>();
        return new[] { "singleStar", "doubleStar", "tripleStar" }
            .Select(s => EngineHost.GetField<Image>(EngineHost.GetField<object>(panel, s), "starImage").color.a).ToArray();
    }

    static string CheatFinish(int stars)
    {
        Object.FindObjectOfType<TrackProgressPlayer>().CheatFinish(stars);
        return Host.Type("wait 3", "screen");
    }

    [Fact]
    public void WinShowsRecordLightsStarsInTurnReportsTheLapAndIsSaved()
    {
        string folder = Host.Start();
        Host.Type("tap SelectTrackButton", "wait 5");
        // Drives in steps of 0.1 s, at most 600 of them, until the results scene loads.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != "FinishedTrack"; i++)
            Host.Type("drive 0.1");
        string screen = Host.Type("wait 0.5", "screen");
        Assert.Contains("text TopBarText: RESERVOIR RALLY COMPLETE!", screen);
        Assert.Contains("text TrackText: NEW RECORD!", screen);
        // Half a second in, only the first star is lit; two seconds later all three are.
        Assert.Equal(new[] { 1f, 0f, 0f }, StarAlphas());
        Host.Type("wait 2");
        Assert.Equal(new[] { 1f, 1f, 1f }, StarAlphas());
        float best = Data.GetBestLap("Desert1False");
        Assert.InRange(best, 10f, 15f);
        // The leaderboard score is the best lap converted to milliseconds.
        Assert.Equal(Utilities.SecondsToMilliseconds(best), Games.Scores["LEADERBOARD_RESERVOIR_RALLY_ID"]);
        Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith("logEvent(\"Level\", \"Complete\", \"1\", 0)"));
        EngineHost.Quit();

        Host.Start(folder);
        Assert.Equal(best, Data.GetBestLap("Desert1False"));
        // The attempt and win counts survive the restart.
        Assert.Equal(1, Data.save.stats.raceAttempts);
        Assert.Equal(1, Data.save.stats.raceWins);
    }

    [Fact]
    public void LossShowsFailedAndKeepsNoLap()
    {
        Host.Start();
        string screen = Host.Type("tap SelectTrackButton", "wait 5", "press LeftBrake", "press RightBrake", "wait 25", "screen",
            "release LeftBrake", "release RightBrake");
        Assert.Contains("text TopBarText: RESERVOIR RALLY FAILED!", screen);
        Assert.Contains("text TrackText: BETTER LUCK NEXT TIME", screen);
        // A best lap of −1 means no lap was kept.
        Assert.Equal(-1f, Data.GetBestLap("Desert1False"));
        Assert.Empty(Games.Scores);
        Assert.Equal(1, Data.save.stats.raceAttempts);
        Assert.Equal(0, Data.save.stats.raceWins);
        Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith("logEvent(\"Level\", \"Failed\", \"1\", 0)"));
    }

    [Fact]
    public void RetryRunsTheSameRaceAndNextOpensTheFollowingTrackButNotPastTheLast()
    {
        Host.Start();
        LevelController level = LevelController.Instance;
        // A stored 10 s best means the cheat finish is not a record, and the best lap stays 10.
        Data.TrackTimes["Desert1False"].bestLap = 10f;
        Host.Type("tap SelectTrackButton", "wait 5");
        Assert.Contains("text TrackText: FINISHED IN 0:15.00", CheatFinish(3));
        Assert.Equal(10f, Data.GetBestLap("Desert1False"));

        Assert.Contains("scene ModularRaceTrack", Host.Type("tap RetryButton", "wait 1", "screen"));
        Assert.Equal(0, level.TrackIndex);
        Assert.Equal("Desert1False", Data.save.lastTrackID);

        CheatFinish(1);
        // Next moves from track index 0 to 1, the Mirrored Desert1, and the tracks panel is shown.
        Host.Type("tap NextButton", "wait 1");
        Assert.Equal(1, level.TrackIndex);
        Assert.Equal("Desert1True", Data.save.lastTrackID);
        Assert.True(EngineHost.GetField<GameObject>(MainMenu.Instance, "tracksPanel").activeSelf);

        // Index 19 is the last track, so Next leaves the index at 19.
        level.LoadTrack(19);
        Host.Type("wait 5");
        CheatFinish(1);
        Host.Type("tap NextButton", "wait 1");
        Assert.Equal(19, level.TrackIndex);
    }

    [Fact]
    public void StarsCountAtAndJustAboveEachThreshold()
    {
        Host.Start();
        GameSerialization.Track track = Data.Tracks["Desert1False"];
        // Tests each star threshold and the value 0.01 above it. At a threshold the star is
        // earned; just above it is lost. −1 earns none.
        float[] laps = { track.tripleStar, track.tripleStar + .01f, track.doubleStar, track.doubleStar + .01f,
            track.singleStar, track.singleStar + .01f, -1f };
        int[] stars = { 3, 2, 2, 1, 1, 0, 0 };
        for (int i = 0; i < laps.Length; i++)
        {
            Data.TrackTimes["Desert1False"].bestLap = laps[i];
            Assert.Equal(stars[i], Data.Stars);
        }
    }

    [Fact]
    public void AchievementsUnlockOnlyAtTheirTargetsAndOneRunProgressResets()
    {
        Host.Start();
        AVAchievementManager manager = AVAchievementManager.Instance;
        // Progress one short of the targets, 9 wins and 29 stars, unlocks neither achievement;
        // after these calls only Training Wheels is unlocked.
        manager.ChangeProgressAchievement(Type.WinGames, 9);
        manager.ChangeProgressAchievement(Type.Stars, 29);
        manager.ChangeProgressAchievement(Type.TripleStar, 2);
        Assert.Equal(new[] { "ACHIEVEMENT_TRAINING_WHEELS_ID" }, Games.UnlockedAchievements);
        manager.ChangeProgressAchievement(Type.WinGames, 10);
        manager.ChangeProgressAchievement(Type.Stars, 30);
        Assert.Contains("ACHIEVEMENT_1ST_PLACE_ID", Games.UnlockedAchievements);
        Assert.Contains("ACHIEVEMENT_ENDURANCE_ID", Games.UnlockedAchievements);

        // Resetting one-run progress zeroes some entries and keeps others; the kept 10 and 30
        // match the progress set above.
        manager.ResetOneRunAchievements();
        int[] progress = EngineHost.GetField<System.Collections.IList>(manager, "achievements").Cast<object>()
            .Select(a => EngineHost.GetField<int>(a, "progress")).ToArray();
        Assert.Equal(new[] { 0, 10, 10, 0, 0, 0, 0, 30 }, progress);

        // A win on the fourth track moves nothing; on the fifth it unlocks Pit Stop.
        foreach (int index in new[] { 3, 4 })
        {
            LevelController.Instance.SetTrackIndex(index);
            // The save's last track id is set to match the index before FinishedTrack is called,
            // then one frame runs.
            Data.save.lastTrackID = Data.GetWholeIdByIndex(index);
            LevelController.Instance.FinishedTrack(false, 100f);
            Host.Type("wait 0.1");
            Assert.Equal(index == 4, Games.UnlockedAchievements.Contains("ACHIEVEMENT_PIT_STOP_ID"));
        }

        // Called through the base type, an increment and a sign-in reach the platform.
        PluginInterface.GameServicesInstance.IncrementAchievement(new AVAchievementID { AndroidID = "ACHIEVEMENT_STEPS_ID" }, 2);
        Assert.Equal(2, Games.AchievementSteps["ACHIEVEMENT_STEPS_ID"]);
        // Signing out first gives SignIn something to do, and one frame later the platform reports
        // signed in.
        Games.SignOut();
        Assert.True(PluginInterface.GameServicesInstance.SignIn());
        Host.Type("wait 0.1");
        Assert.True(Games.IsAuthenticated());
    }
}
