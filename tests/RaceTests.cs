/*
 * Runs races on the first tracks through the host. It checks the start position, countdown and
 * clock, winning and losing, pause, the steering and reverse hints, checkpoint arithmetic, and car
 * assists. Player and Manager look up the live components on every use, because each race loads
 * new objects. Some tests set exact states or call private members, through reflection or
 * EngineHost.GetField and SetField.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
    static TrackProgressPlayer Player => Object.FindObjectOfType<TrackProgressPlayer>();
    static TrackProgressManager Manager => Object.FindObjectOfType<TrackProgressManager>();

    // Starts a fresh install and lets go of the controls (CF2Input keeps them across starts).
    static void Start()
    {
        Host.Start();
        Host.Type("release LeftBrake", "release RightBrake", "axis Horizontal 0", "axis Vertical 0");
    }

    static Vector3 Point(int i)
    {
        // GetCheckpointAt wraps any index, so negative or large values are allowed; see the wrap
        // test.
        Manager.GetCheckpointAt(i, out Checkpoint c);
        return c.transform.position;
    }

    [Fact]
    public void ARaceStartsOnCheckpointZeroAndALapWins()
    {
        Start();
        Host.Type("tap SelectTrackButton", "wait 1");
        Transform car = Player.transform;
        // Compares only x and z, with height fixed at 0.5, against checkpoint 0, to 2 decimals.
        Assert.Equal(0f, Vector3.Distance(new Vector3(car.position.x, 0.5f, car.position.z), Point(0)), 2);
        // The car faces checkpoint 1: its dot product with the unit direction from checkpoint 0 is
        // above 0.99.
        Assert.True(Vector3.Dot(car.forward, (Point(1) - Point(0)).normalized) > 0.99f);
        Assert.False(Player.GetComponent<CarInput>().Ready);
        // Before the start the clock shows 20 s.
        Assert.Contains("TimeText: 0:20.00", Host.Type("screen"));

        // 3.5 s after selecting, GO! is shown and the clock has begun to run down.
        string go = Host.Type("wait 2.5", "screen");
        Assert.Contains("StartText: GO!", go);
        Assert.Contains("TimeText: 0:19.", go);
        // Below half the top speed the camera timeline holds its midpoint.
        var timeline = EngineHost.GetField<UnityEngine.Playables.PlayableDirector>(Object.FindObjectOfType<CarCamera>(), "playingDirector");
        // The camera timeline is read by its private field name and sits at 1.0 s.
        Assert.Equal(1.0, timeline.time, 2);

        // 15.5 s of driving completes the lap. The finish slows time, and 2 s later the results
        // scene loads.
        string end = Host.Type("drive 15.5", "screen");
        Assert.True(Player.Win);
        Assert.Contains("FinishText: FINISH!", end);
        Assert.DoesNotContain("TimeText", end);
        Assert.True(Time.timeScale < 1f);
        Assert.Contains("scene FinishedTrack", Host.Type("wait 2", "screen"));
    }

    [Fact]
    public void WhenTheClockRunsOutTheRaceIsLost()
    {
        Start();
        // Holding both brakes keeps the car from lapping, so the 20 s clock runs out.
        Host.Type("tap SelectTrackButton", "wait 3.5", "press LeftBrake", "press RightBrake");
        string end = Host.Type("wait 20", "screen");
        Assert.True(Player.Finished);
        Assert.False(Player.Win);
        Assert.Contains("FinishText: TIME UP!", end);
        Assert.Contains("FAILED!", Host.Type("wait 2", "screen"));
    }

    [Fact]
    public void EscapePausesAndResumesTheEarlierTimeScaleButNotAfterTheFinish()
    {
        Start();
        Host.Type("tap SelectTrackButton", "wait 3.5");
        // Setting 0.5 before pausing shows that resume restores this value rather than 1.
        Time.timeScale = 0.5f;
        string paused = Host.Type("key Escape", "screen");
        Assert.Contains("PauseTitle: PAUSED", paused);
        Assert.Contains("PauseStarCount: " + GameDataController.Instance.Stars, paused);
        Assert.Equal(0f, Time.timeScale);
        Host.Type("tap ResumeButton");
        Assert.Equal(0.5f, Time.timeScale);
        // Going to the background pauses the game; coming back does not resume it.
        Host.Type("background off");
        Assert.False(PauseMenu.Paused);
        Host.Type("background on");
        Assert.True(PauseMenu.Paused);
        // Restart unpauses and resets the clock to 20 s.
        Assert.Contains("TimeText: 0:20.00", Host.Type("tap RestartButton", "wait 0.5", "screen"));
        Assert.False(PauseMenu.Paused);

        // After a finish, Escape no longer pauses.
        Player.CheatFinish(1);
        Host.Type("key Escape");
        Assert.False(PauseMenu.Paused);
        Assert.DoesNotContain("PAUSED", Host.Type("screen"));
    }

    [Fact]
    public void TheFirstLaunchSteerHintSlowsTimeUntilTheCarSteers()
    {
        Start();
        Host.Type("tap SelectTrackButton", "wait 3.5");
        // Drives in 0.1 s steps until checkpoint 1 is reached; the steer hint shows 1.2 s later.
        while (Player.HighestCheckPoint < 1)
            Host.Type("drive 0.1");
        Assert.Contains("SteerTutorial", Host.Type("wait 1.2", "screen"));
        Assert.True(Time.timeScale < 0.3f);
        Assert.True(GameDataController.Instance.save.firstLaunch);

        // Tapping the hint and then steering restores full speed. It also clears firstLaunch,
        // finishes the tutorial and unlocks the achievement.
        Host.Type("tap SteerTutorial", "axis Horizontal 0.3", "wait 2.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameDataController.Instance.save.firstLaunch);
        Assert.Equal(TrackProgressPlayer.TutorialState.finished, Player.Tutorial);
        Assert.DoesNotContain("SteerTutorial", Host.Type("screen"));
        Assert.Contains("ACHIEVEMENT_MARKS_GET_SET_ID", GooglePlayGames.PlayGamesPlatform.Instance.UnlockedAchievements);
    }

    [Fact]
    public void AHeadOnWallCrashShowsTheReverseHintAndItsTapRestoresTime()
    {
        Start();
        Host.Type("tap SelectTrackButton");
        // Clearing firstLaunch keeps the steer hint from appearing before the crash.
        GameDataController.Instance.save.firstLaunch = false;
        // Straight ahead from the start runs into the east wall.
        Assert.Contains("ReverseTutorial", Host.Type("wait 11.5", "screen"));
        Assert.True(GameDataController.Instance.save.firstCrash);
        Assert.True(Time.timeScale < 0.3f);
        Host.Type("tap ReverseTutorial", "wait 1.2");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void CheckpointIndicesWrapAndFlippedTracksReverse()
    {
        Start();
        LevelController.Instance.LoadTrack(1);
        Host.Type("wait 0.1");
        TrackProgressManager m = Manager;
        // For indices 0 to 5, lists each checkpoint's parent name from its eighth character on.
        string Order() => string.Join(",", Enumerable.Range(0, 6).Select(i => { m.GetCheckpointAt(i, out Checkpoint c); return c.transform.parent.name.Substring(7); }));
        Assert.Equal(6, m.checkpointCount);
        // With 6 checkpoints, 5 + 2 = 7 wraps to 1 and 0 − 2 wraps to 4. Likewise −6 gives 0 and
        // 13 gives 1.
        Assert.Equal(1, m.GetCheckpointIndex(5, 2));
        Assert.Equal(4, m.GetCheckpointIndex(0, -2));
        Assert.Equal(Point(0), Point(-6));
        Assert.Equal(Point(1), Point(13));
        // Track 1 is the Mirrored one, so from checkpoint 0 the order runs backwards.
        Assert.Equal("0,5,4,3,2,1", Order());

        Player.SetLatestCheckPoint(1);
        Player.transform.position = (Point(1) + Point(2)) / 2;
        // Halfway between checkpoints 1 and 2 gives 0.25, which equals 1.5 divided by the 6
        // checkpoints.
        Assert.Equal(0.25f, m.CheckProgress(Player), 2);

        // Looped is turned off by field, and SetTrack runs again; the order then ends on 0 instead
        // of starting there.
        EngineHost.SetField(m.chosenTrack, "looped", false);
        m.SetTrack(m.chosenTrack);
        Assert.Equal("5,4,3,2,1,0", Order());
    }

    [Fact]
    public void CheckpointsAdvanceOneAtATimeBonusesCountOnceAndALapEndsOnZero()
    {
        Start();
        Host.Type("tap SelectTrackButton", "wait 0.1");
        TrackProgressPlayer p = Player;
        Manager.GetCheckpointAt(2, out Checkpoint bonus);
        // Skipping straight to 2 is ignored. Only 1 followed by 2 moves the highest checkpoint.
        p.SetLatestCheckPoint(2);
        Assert.Equal(0, p.HighestCheckPoint);
        p.SetLatestCheckPoint(1);
        p.SetLatestCheckPoint(2);
        Assert.Equal(2, p.HighestCheckPoint);
        // Checkpoint 2 adds 5 s to the 20 s clock, which has not started yet, giving 25.
        Assert.Equal(25f, p.TimeLeft);
        Assert.Contains("TimeToAddLabel: + 0:05.00", Host.Type("wait 0.02", "screen"));
        // The collected bonus's time sprite field reads as null.
        Assert.True(EngineHost.GetField<Transform>(bonus, "timeSprite") == null);
        // Passing 1 and 2 again adds no time, and reaching 0 without all the others does not
        // finish.
        p.SetLatestCheckPoint(1);
        p.SetLatestCheckPoint(2);
        p.SetLatestCheckPoint(0);
        Assert.Equal(25f, p.TimeLeft);
        Assert.False(p.Finished);
        // Passing 1 to 5 in turn and then 0 completes the lap and wins.
        for (int i = 1; i <= 5; i++)
            p.SetLatestCheckPoint(i);
        p.SetLatestCheckPoint(0);
        Assert.True(p.Finished && p.Win);
    }

    [Fact]
    public void BrakingWhileRollingBackKeepsReversingForHalfASecond()
    {
        Start();
        Host.Type("tap SelectTrackButton", "wait 4", "press LeftBrake", "press RightBrake", "wait 0.2");
        Car car = Player.GetComponent<Car>();
        // 0.2 s into braking, the throttle is −1 while the car still rolls forward.
        Assert.Equal(-1f, car.input.Throttle);
        Assert.True(car.Speed > 0f);
        // After the brakes are released, the car keeps reversing at −1 for at least 0.3 s; 0.6 s
        // after release the throttle is back to 1.
        Host.Type("wait 1.5", "release LeftBrake", "release RightBrake", "wait 0.3");
        Assert.True(car.Speed < -1f);
        Assert.Equal(-1f, car.input.Throttle);
        Host.Type("wait 0.3");
        Assert.Equal(1f, car.input.Throttle);
    }

    [Fact]
    public void AntiRollPushesOnAnAxleWithOneWheelUpWhateverTheAxlesBeforeIt()
    {
        Start();
        Host.Type("tap SelectTrackButton", "wait 1");
        CarAssists assists = Object.FindObjectOfType<CarAssists>();
        Rigidbody rb = assists.GetComponent<Rigidbody>();
        AxleInfo[] axles = assists.GetComponentInChildren<WheelsContainer>().Axles;
        // The first axle stays on the ground; the last one lifts its left wheel.
        axles[axles.Length - 1].leftWheel.enabled = false;
        Vector3 before = EngineHost.GetField<Vector3>(rb, "m_Torque");
        // AntiRoll is private, so it is invoked once by reflection. The torque stored before and
        // after is compared.
        typeof(CarAssists).GetMethod("AntiRoll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(assists, null);
        Assert.True((EngineHost.GetField<Vector3>(rb, "m_Torque") - before).magnitude > 1f);
    }

    [Fact]
    public void AFullLockHoldBoostsOnReleaseAndSpeedIsCapped()
    {
        Start();
        // Holding full lock for 1.5 s builds steerTime past 1.
        Host.Type("tap SelectTrackButton", "wait 3.5", "axis Horizontal 1", "wait 1.5");
        CarAssists assists = Object.FindObjectOfType<CarAssists>();
        Rigidbody rb = assists.GetComponent<Rigidbody>();
        Assert.True(EngineHost.GetField<float>(assists, "steerTime") > 1f);
        float v0 = rb.velocity.magnitude;
        Host.Type("wait 0.1");
        float v1 = rb.velocity.magnitude;
        Host.Type("axis Horizontal 0", "wait 0.1");
        Assert.Equal(0f, EngineHost.GetField<float>(assists, "steerTime"));
        // The speed gained in the 0.1 s after release must beat the gain in the 0.1 s before it by
        // more than 0.3.
        Assert.True(rb.velocity.magnitude - v1 > (v1 - v0) + 0.3f);

        float before = rb.velocity.magnitude;
        rb.velocity = rb.transform.forward * 40f;
        Host.Type("wait 0.05");
        // After being set to 40 forward, within 0.05 s the speed is below the earlier speed plus
        // 1.
        Assert.True(rb.velocity.magnitude < before + 1f);
        rb.velocity = rb.transform.forward * 40f + Vector3.down * 5f;
        Host.Type("wait 0.05");
        // With a downward part added, the speed ends at 36, compared to 0 decimals.
        Assert.Equal(36f, rb.velocity.magnitude, 0);
    }
}
