/*
 * Tests the title-scene track picker: paging with the arrows, the lock texts and buttons shown for
 * each page, star shading, Select, and the bundle offer. Laps is the live save's lap table. Tests
 * edit it directly, then tap an arrow away and back so the page is drawn again with the new
 * values. TrackSprite and StarShade read private fields of MapSelectionMenu by name through
 * EngineHost.GetField.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PickerTests
{
    /// <summary>
    /// Keys are a track id followed by "False" or "True". "Desert1True" is the Mirrored page of
    /// Desert1, track index 1.
    /// </summary>
    static Dictionary<string, GameSerialization.TrackTime> Laps { get { return GameDataController.Instance.save.pData.trackTimes; } }

    static Sprite TrackSprite()
    {
        return EngineHost.GetField<Image>(Object.FindObjectOfType<MapSelectionMenu>(), "trackImage").sprite;
    }

    /// <summary>
    /// Returns the red channel of a star's text colour. Below, 1 marks a star already earned and
    /// 0.5 one that is not.
    /// </summary>
    static float StarShade(string star)
    {
        object panel = EngineHost.GetField<object>(Object.FindObjectOfType<MapSelectionMenu>(), "starsPanel");
        return EngineHost.GetField<Text>(EngineHost.GetField<object>(panel, star), "starText").color.r;
    }

    [Fact]
    public void BrowsingPagesThroughTheTracksAndShowsTheirLocks()
    {
        Host.Start();
        string s = Host.Type("screen");
        Assert.Contains("TrackText: RESERVOIR RALLY\n", s);
        Assert.Contains("BEST LAP: N/A", s);
        Assert.Contains("button LeftArrow disabled", s);
        Assert.Contains("button LeaderboardButton", s);
        // The first page shows the sprite named Desert1.
        Assert.Equal("Desert1", TrackSprite().name);

        s = Host.Type("tap RightArrow", "screen");
        Assert.Contains("TrackText: RESERVOIR RALLY Mirrored", s);
        Assert.Contains("FlippedText: MIRRORED", s);
        Assert.Contains("button LeftArrow tappable", s);
        Assert.Contains("TrackLockText: COMPLETE PREVIOUS TRACK", s);
        Assert.DoesNotContain("StarLockText", s);
        Assert.Contains("BuyAllText: BUY ALL $2.99", s);
        Assert.DoesNotContain("LeaderboardButton", s);
        Assert.DoesNotContain("SelectTrackButton", s);

        s = Host.Type("tap RightArrow", "screen");
        Assert.Contains("TrackText: APEX\n", s);
        Assert.DoesNotContain("MIRRORED", s);
        Assert.Contains("COMPLETE PREVIOUS TRACK", s);
        Assert.Contains("StarLockText: 2", s);

        // Extra taps past the end stop on the last page, where the right arrow is disabled.
        for (int i = 0; i < 18; i++)
            Host.Type("tap RightArrow");
        s = Host.Type("screen");
        Assert.Contains("TrackText: RADICAL RIDGE Mirrored", s);
        Assert.Contains("button RightArrow disabled", s);
        Assert.Null(TrackSprite());
        Assert.Contains("TrackText: RADICAL RIDGE\n", Host.Type("tap LeftArrow", "screen"));
    }

    [Fact]
    public void SelectStartsAnUnlockedTrackAndOffersTheBundleForALockedOne()
    {
        Host.Start();
        // BuyAll on the locked Mirrored page keeps the title scene and opens the bundle pop-up.
        string s = Host.Type("tap RightArrow", "tap BuyAllButton", "screen");
        Assert.Contains("scene TitleScene", s);
        Assert.Contains("BuyTracksTitle: BUY ALL TRACKS!", s);

        // A 16 s best lap on Desert1 earns the double star but not the triple, as the two shades
        // below show.
        Laps["Desert1False"].bestLap = 16f;
        Assert.Contains("BEST LAP: 0:16.00", Host.Type("tap BuyTracksNo", "tap LeftArrow", "screen"));
        Assert.Equal(1f, StarShade("doubleStar"));
        Assert.Equal(0.5f, StarShade("tripleStar"));
        // With Desert1 lapped, the Mirrored page can be selected. Select loads the race scene,
        // shows the load screen and records Desert1True at track index 1.
        Host.Type("tap RightArrow");
        GameObject loadScreen = EngineHost.GetField<GameObject>(MainMenu.Instance, "loadScreen");
        Assert.Contains("scene ModularRaceTrack", Host.Type("tap SelectTrackButton", "screen"));
        Assert.True(loadScreen.activeSelf);
        Assert.Equal("Desert1True", GameDataController.Instance.save.lastTrackID);
        Assert.Equal(1, LevelController.Instance.TrackIndex);

        TrackProgressManager manager = Object.FindObjectOfType<TrackProgressManager>();
        // The checkpoints run backwards on this page: index 1 is the last laid checkpoint rather
        // than the second.
        Checkpoint[] laid = manager.chosenTrack.GetComponentsInChildren<Checkpoint>();
        Checkpoint first, second;
        manager.GetCheckpointAt(0, out first);
        manager.GetCheckpointAt(1, out second);
        Assert.Same(laid[0], first);
        Assert.Same(laid[laid.Length - 1], second);
    }

    [Fact]
    public void ATrackLocksOnAMissingPreviousLapOrTooFewStarsUnlessTheBundleIsOwned()
    {
        Host.Start();
        Laps["Desert1False"].bestLap = 16f;
        Laps["Desert1True"].bestLap = 40f;
        // Together these two laps are worth 2 stars.
        Assert.Equal(2, GameDataController.Instance.Stars);
        string s = Host.Type("tap RightArrow", "tap RightArrow", "screen");
        Assert.Contains("TrackText: APEX\n", s);
        Assert.Contains("button SelectTrackButton", s);

        s = Host.Type("tap RightArrow", "screen");
        Assert.Contains("COMPLETE PREVIOUS TRACK", s);
        // The fourth page needs both the previous track's lap and 4 stars.
        Assert.Contains("StarLockText: 4", s);

        // Adding Desert2False's lap clears the lap lock but leaves the star lock.
        Laps["Desert2False"].bestLap = 40f;
        // Tapping away and back draws the page again, so the edited save shows.
        s = Host.Type("tap LeftArrow", "tap RightArrow", "screen");
        Assert.DoesNotContain("COMPLETE PREVIOUS TRACK", s);
        Assert.Contains("StarLockText: 4", s);

        // Advert stars add to the lap stars: 2 + 2 = 4 meets the requirement.
        GameDataController.Instance.save.pData.advertStars = 2;
        s = Host.Type("tap LeftArrow", "tap RightArrow", "screen");
        Assert.Contains("StarCount: 4", s);
        Assert.Contains("button SelectTrackButton", s);

        s = Host.Type("tap RightArrow", "screen");
        // The next page needs 6. After the restore below, the owned bundle removes every lock even
        // though the stars fall short.
        Assert.Contains("StarLockText: 6", s);
        OnePF.OpenIAB.TestMarkOwned("car_3");
        s = Host.Type("tap SettingsButton", "tap RestoreButton", "key Escape", "tap LeftArrow", "tap RightArrow", "screen");
        Assert.Contains("TrackText: OVERPASS\n", s);
        Assert.DoesNotContain("LockText", s);
        Assert.Contains("button SelectTrackButton", s);
    }
}
