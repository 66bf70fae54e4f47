/*
 * Checks start-up and helper code: a fresh start that seeds the save and builds the track table
 * from the map prefabs, a restart on the same folder that reads a saved best lap back, and the
 * time-string, smoothing, Bezier, binary save and house-ad slot helpers. Each test begins with
 * Host.Start; only the first quits and restarts with the returned folder.
 */
using System.IO;
using System.Linq;
using GameSerialization;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void AFreshStartResetsTheSaveAndBuildsTheTracksAndASecondStartReadsTheBestLapBack()
    {
        string folder = Host.Start();
        GameDataController data = GameDataController.Instance;
        // A fresh start sets the last car to the one with an empty iapID and the last track to the
        // first in trackOrder.
        Assert.Equal(data.game.cars.First(c => c.iapID == "").carName, data.save.lastCarID);
        Assert.Equal(data.game.trackOrder[0].wholeID, data.save.lastTrackID);
        Assert.Contains("Desert1False", data.Tracks.Keys);
        Assert.Contains("Desert1True", data.Tracks.Keys);
        foreach (GameObject map in Resources.LoadAll("Prefabs/Maps"))
            foreach (TrackMap track in map.GetComponentsInChildren<TrackMap>())
            {
                Checkpoint[] points = track.GetComponentsInChildren<Checkpoint>();
                // Track keys join map name, track number and "False", or "True" when mirrored;
                // singleStar is startTime plus each checkpoint's addTime, or reverseAddTime when
                // mirrored.
                Track forward = data.Tracks[map.name + track.TrackNum + "False"];
                Track mirrored = data.Tracks[map.name + track.TrackNum + "True"];
                Assert.Equal(forward.startTime + points.Sum(p => p.addTime), forward.singleStar);
                Assert.Equal(mirrored.startTime + points.Sum(p => p.reverseAddTime), mirrored.singleStar);
            }

        data.UpdateBestLap(data.save.lastTrackID, 42.5f);
        EngineHost.Quit();
        Host.Start(folder);
        Assert.Equal(42.5f, GameDataController.Instance.GetBestLap("Desert1False"));
        Assert.Contains("BEST LAP: 0:42.50", Host.Type("screen"));

        // A reset during play seeds the new save's track times again.
        GameDataController.Instance.ResetPlayerData();
        Assert.Equal(0, GameDataController.Instance.Stars);
        GameDataController.Instance.UpdateBestLap("Desert1False", 50f);
        Assert.Equal(50f, GameDataController.Instance.GetBestLap("Desert1False"));
    }

    [Fact]
    public void TimeStringsAndSmootherStep()
    {
        Host.Start();
        Assert.Equal("1:05.25", Utilities.floatToTimeString(65.25f));
        Assert.Equal("0:05.00", Utilities.floatToTimeString(5f));
        // Hundredths round to the nearest and carry into the minutes.
        Assert.Equal("1:00.00", Utilities.floatToTimeString(59.996f));
        Assert.Equal("0:12.35", Utilities.floatToTimeString(12.346f));

        // Inputs outside 0 to 1 clamp to the ends; at 0.25 the curve 6t^5 - 15t^4 + 10t^3 gives
        // about 0.1035, so 10 + 10 × 0.1035 ≈ 11.035, checked to three places.
        Assert.Equal(10f, Utilities.SmootherStep(10f, 20f, -1f));
        Assert.Equal(20f, Utilities.SmootherStep(10f, 20f, 2f));
        Assert.Equal(15f, Utilities.SmootherStep(10f, 20f, 0.5f));
        Assert.Equal(11.035f, Utilities.SmootherStep(10f, 20f, 0.25f), 3);
    }

    [Fact]
    public void BezierCurveRunsFromTheFirstControlPointToTheLastAndSagsTowardTheMiddleOne()
    {
        Host.Start();
        BezierCurve curve = new BezierCurve();
        curve.controlPoints.Add(new Vector3(0, 0, 0));
        curve.controlPoints.Add(new Vector3(5, -4, 0));
        curve.controlPoints.Add(new Vector3(10, 0, 0));
        curve.CalculateCurve(4);
        // Four segments give five points; at t = 0.5 the blend 0.25·P0 + 0.5·P1 + 0.25·P2 puts the
        // middle point at (5, -2, 0), and == is used so Unity's tolerance-based Vector3 equality
        // absorbs float rounding.
        Assert.Equal(5, curve.Points.Count);
        Assert.True(curve.Points[0] == new Vector3(0, 0, 0));
        Assert.True(curve.Points[4] == new Vector3(10, 0, 0));
        Assert.True(curve.Points[2] == new Vector3(5, -2, 0));
    }

    [Fact]
    public void BinarySaveGivesNullForAMissingOrUnreadableFileAndReadsBackWhatItWrote()
    {
        string path = Path.Combine(Host.Start(), "save");
        // Load returns null both when the file is missing and when its contents are not a
        // serialized save.
        Assert.Null(BinarySerializeSave.Load<SaveData>(path));
        File.WriteAllText(path, "not a save");
        Assert.Null(BinarySerializeSave.Load<SaveData>(path));

        SaveData save = new SaveData();
        save.lastCarID = "Muscle";
        save.pData.trackTimes["Desert2True"] = new TrackTime { bestLap = 33.5f };
        BinarySerializeSave.Save(save, path);
        SaveData loaded = BinarySerializeSave.Load<SaveData>(path);
        Assert.Equal("Muscle", loaded.lastCarID);
        Assert.Equal(33.5f, loaded.pData.trackTimes["Desert2True"].bestLap);
    }

    [Fact]
    public void AdSlotHandsOutEachAdvertInTurnAndTheDefaultWhenItHasNone()
    {
        Host.Start();
        AVHouseAd a = new AVHouseAd(), b = new AVHouseAd(), fallback = new AVHouseAd();
        AVHouseAdSlot slot = new AVHouseAdSlot { DefaultAdvert = fallback };
        // With no adverts the slot returns DefaultAdvert; once filled it cycles a, b, a, and after
        // Reverse the next one served is b.
        Assert.Same(fallback, slot.GetNextAdvert());
        slot.AddAdvert(a);
        slot.AddAdvert(b);
        Assert.Same(a, slot.GetNextAdvert());
        Assert.Same(b, slot.GetNextAdvert());
        Assert.Same(a, slot.GetNextAdvert());
        slot.Reverse();
        Assert.Same(b, slot.GetNextAdvert());
    }
}
