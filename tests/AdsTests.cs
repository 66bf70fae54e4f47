using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class AdsTests : IDisposable
{
    const string Site = "https://houseads.example/racing/";
    /// <summary>
    /// Set per case by the theory test; List and Ad read it to choose the markup.
    /// </summary>
    bool xml;
    /// <summary>
    /// This is the HouseAds entry of the Billing/Products settings. Tests write AndroidLink here to
    /// choose which list file the downloader asks for.
    /// </summary>
    static Newtonsoft.Json.Linq.JToken Keys { get { return PluginInterface.GetArray("Billing/Products").Root["HouseAds"]; } }

    public void Dispose()
    {
        WWW.Map = null;
        // Restored because HouseAdListsSkipInactiveAndFallbackAdsAndTakeUpdates may have pointed
        // it at ads.xml, and the next test expects ads.json.
        Keys["AndroidLink"] = Site + "ads.json";
    }

    // The ad list at the mapped path of link + "/true", and two pictures.
    static string Serve(string name, string list)
    {
        // Each call takes a new temporary folder, so a list written by an earlier test is never
        // found.
        WWW.Map = Directory.CreateTempSubdirectory().FullName;
        string site = Path.Combine(WWW.Map, "houseads.example", "racing");
        Directory.CreateDirectory(Path.Combine(site, name));
        // The list goes in a file named "true" inside a folder named after the list, the path the
        // comment above describes.
        File.WriteAllText(Path.Combine(site, name, "true"), list);
        // Pictures 64 and 128 pixels wide are written, so the update check can tell the new image
        // from the old one by its width.
        foreach (int w in new[] { 64, 128 })
            File.WriteAllBytes(Path.Combine(site, w + ".png"), ImageConversion.EncodeToPNG(new Texture2D(w, 64)));
        // The list's path is returned so a test can rewrite the list in place later.
        return Path.Combine(site, name, "true");
    }

    /// <summary>
    /// For xml false and entries a and b this gives {"slots":[a,b]}; for xml true the entries are
    /// simply concatenated inside &lt;ads&gt;&lt;/ads&gt;.
    /// </summary>
    string List(params string[] ads)
    {
        return xml ? "<ads>" + string.Concat(ads) + "</ads>" : "{\"slots\":[" + string.Join(",", ads) + "]}";
    }

    /// <summary>
    /// Active becomes 1 or 0 in XML and true or false in JSON. Example: Ad("inter_1", 2, true, 128)
    /// in JSON gives slotid inter_1, updatetime 2, active true and imgurl Site + "128.png".
    /// </summary>
    string Ad(string slot, int time, bool active, int img = 64)
    {
        return xml ? $"<ad slotid=\"{slot}\" updatetime=\"{time}\" active=\"{(active ? 1 : 0)}\" imgurl=\"{Site}{img}.png\"/>"
            : $"{{\"slotid\":\"{slot}\",\"updatetime\":{time},\"active\":{(active ? "true" : "false")},\"imgurl\":\"{Site}{img}.png\"}}";
    }

    [Fact]
    public void RewardedVideoGivesASavedStarOnlineAndNoAdOffline()
    {
        // Host.Start leaves the network off, so the first tap on the video button can only show
        // the no-ad pop-up.
        string folder = Host.Start();
        Assert.Contains("NoAdTitle: NO AD AVAILABLE", Host.Type("tap WatchAdButton", "screen"));
        // Going online lets the same button play the video, which grants the first star.
        string s = Host.Type("tap NoAdYes", "online on", "tap WatchAdButton", "screen");
        Assert.Contains("StarCount: 1", s);
        Assert.Contains("WatchedAdTitle", s);
        Assert.Contains("StarCount: 2", Host.Type("tap WatchedAdYes", "screen"));
        // The save file is read back from disk to prove the stars were written, not only shown.
        Assert.Equal(2, BinarySerializeSave.Load<GameSerialization.SaveData>(Path.Combine(folder, "saveData")).pData.advertStars);
    }

    [Fact]
    public void AfterARaceANonPersonalisedInterstitialPausesTheAudioWhileOpen()
    {
        Host.Start();
        string s = Host.Type("online on", "tap SelectTrackButton", "wait 5");
        // Drives one second at a time, at most 60 times, until the output reports the
        // interstitial.
        for (int i = 0; i < 60 && !s.Contains("interstitial shown"); i++)
            s = Host.Type("drive 1");
        Assert.Contains("scene FinishedTrack", s);
        // The request carries the non-personalised extra "npa" set to "1".
        Assert.Equal("1", AdRequest.Last.Extras["npa"]);
        Host.Type("wait 0.1");
        Assert.True(AudioListener.pause);
        // Three seconds later the audio is no longer paused.
        Host.Type("wait 3");
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void InterstitialsGoExternalExternalHouseAndNeedTheNetwork()
    {
        Host.Start();
        Host.Type("online on", "wait 1.5");
        // ShowInterstitial is called directly rather than through Host.Type, so the console is
        // captured by hand to count "interstitial shown" lines.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        bool[] house = new bool[7];
        // Seven calls, each followed by 3.5 s of frames. The network is on for the first six and
        // off for the seventh.
        for (int i = 0; i < 7; i++)
        {
            EngineHost.Online = i < 6;
            house[i] = GameDataController.Instance.ShowInterstitial();
            Host.Type("wait 3.5");
        }
        Console.SetOut(console);
        // The expected pattern is external, external, house, repeated for calls 0 to 5. The
        // seventh call, offline, is not a house ad.
        Assert.Equal(new[] { false, false, true, false, false, true, false }, house);
        // The four lines come from the four external ads (calls 0, 1, 3 and 4), so neither house
        // ads nor the offline call print this line.
        Assert.Equal(4, log.ToString().Split("interstitial shown").Length - 1);
        Assert.True(GameDataController.Instance.IsHouseInterstitialActive);
    }

    // Frames go on until the downloads are done.
    static void Until(Func<bool> done)
    {
        // Caps the wait at 300 frames of 0.1 s, 30 s in all, so a download that never finishes
        // still ends the loop and the following asserts report it.
        for (int i = 0; i < 300 && !done(); i++)
            Host.Type("wait 0.1");
    }

    [Fact]
    public void HouseAdsAreDownloadedAfterTwoSecondsCachedAndReadBackOnTheNextStart()
    {
        // The list is served before the game starts, at Site + "ads.json", the address Dispose
        // restores for AndroidLink.
        Serve("ads.json", List(Ad("inter_1", 1, true)));
        string folder = Host.Start(), cache = Path.Combine(folder, "HouseAds");
        var ads = PluginInterface.HouseAdInstance;
        // At 1.9 s no cache folder exists yet; the asserts below show it appears once the download
        // finishes.
        Host.Type("online on", "wait 1.9");
        Assert.False(Directory.Exists(cache));
        Until(() => ads.GetAdvertAtSlot("inter_1") != null);
        Assert.True(File.Exists(Path.Combine(cache, "advertCache.json")));
        Assert.Equal(64, ads.GetAdvertAtSlot("inter_1").image.width);

        // The restart uses the same folder and asserts with no frames in between, so the advert
        // must come from the cached files.
        Host.Start(folder);
        Assert.Equal(64, PluginInterface.HouseAdInstance.GetAdvertAtSlot("inter_1").image.width);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void HouseAdListsSkipInactiveAndFallbackAdsAndTakeUpdates(bool xml)
    {
        this.xml = xml;
        string name = xml ? "ads.xml" : "ads.json";
        // Points the downloader at ads.xml or ads.json to match the markup being served.
        Keys["AndroidLink"] = Site + name;
        // Four entries: two active inters, an active fallback and an inactive banner.
        string list = Serve(name, List(Ad("inter_1", 1, true), Ad("inter_2", 1, true),
            Ad("inter_FallBack", 1, true), Ad("banner_1", 1, false)));
        string folder = Host.Start();
        var ads = PluginInterface.HouseAdInstance;
        Host.Type("online on");
        Until(() => ads.GetAdvertAtSlot("inter_FallBack") != null);
        // name.Substring(4) drops "ads.", leaving "json" or "xml", so the cache file is named
        // after the list's format.
        Assert.True(File.Exists(Path.Combine(folder, "HouseAds", "advertCache." + name.Substring(4))));
        // Only 2 of the three active inter entries are counted, because the fallback is not among
        // them.
        Assert.Equal(2, ads.houseAdTypeCountActive("inter"));
        Assert.Null(ads.GetAdvertAtSlot("banner"));
        // Three calls in a row rotate through the two counted inters, starting at inter_2:
        // inter_2, inter_1, inter_2.
        Assert.Equal(new[] { "inter_2", "inter_1", "inter_2" }, new[] { 0, 1, 2 }.Select(i => ads.GetAdFromSlot("inter").slotId));
        Assert.Null(ads.GetAdFromSlot("video"));

        // The list is rewritten with updatetime 2 and the 128-wide picture, and the next line asks
        // the server again.
        File.WriteAllText(list, List(Ad("inter_1", 2, true, 128)));
        ads.GetAdsFromServer(true);
        // Waiting for updateTime 2 shows the newer entry replaced the cached one; the width check
        // then confirms the image was reloaded.
        Until(() => ads.GetAdvertAtSlot("inter_1")?.updateTime == 2);
        Assert.Equal(128, ads.GetAdvertAtSlot("inter_1").image.width);
    }

    [Fact]
    public void PurchasesAreRefusedUnpaidAnOwnedBundleIsRestoredAndUnlocksAll()
    {
        Host.Start();
        // BuyAll is offered on the second page, the first locked one.
        Assert.Contains("BuyTracksYesLabel: BUY ALL $2.99", Host.Type("online on", "tap RightArrow", "tap BuyAllButton", "screen"));
        // Agreeing to buy while nothing is owned in the store leaves the track locked.
        Host.Type("tap BuyTracksYes");
        Assert.Contains("TrackLockText", Host.Type("screen"));

        // Marks the SKU owned in the store, so the restore below finds it.
        OnePF.OpenIAB.TestMarkOwned("com.example.racinggame.car_3");
        Host.Type("tap SettingsButton", "tap RestoreButton", "key Escape");
        Assert.True(IAPContainer.Instance.IsPurchased(IAPKey.car_3));
        // The restore also sends a CarBought event with "2" to the Java side.
        Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("\"CarBought\", \"2\""));
        // Two pages on, the track is no longer locked.
        Assert.DoesNotContain("TrackLockText", Host.Type("tap RightArrow", "tap RightArrow", "screen"));
        // Once the bundle is owned, asking for the BuyTracks pop-up shows nothing.
        PopUpManager.Instance.ShowPopUp(PopUp.BuyTracks);
        Assert.DoesNotContain("BuyTracksTitle", Host.Type("screen"));
    }

    [Fact]
    public void RatingAndNotificationsReachTheJavaPlugIn()
    {
        Host.Start();
        PopUpManager.Instance.ShowPopUp(PopUp.Enjoy);
        Host.Type("tap EnjoyYes", "tap RateYes");
        // The plug-in takes epoch seconds, the same instant whatever the device's time zone.
        long epoch;
        // On Unix, .NET reads the local zone from TZ. ClearCachedData drops the cached zone, so
        // the new setting takes effect.
        Environment.SetEnvironmentVariable("TZ", "America/New_York");
        TimeZoneInfo.ClearCachedData();
        try
        {
            DateTime when = DateTime.Now.AddHours(2);
            // A DateTimeOffset built from a local DateTime takes the local offset, so the expected
            // epoch is the same instant as when.
            epoch = new DateTimeOffset(when).ToUnixTimeSeconds();
            PluginInterface.NativeInstance.SetNotification(when, "Race", "Come back", PluginInterface.NotificationType.BigTextStyle);
        }
        finally
        {
            // Runs in finally, so the default zone comes back even if SetNotification throws.
            Environment.SetEnvironmentVariable("TZ", null);
            TimeZoneInfo.ClearCachedData();
        }
        PluginInterface.NativeInstance.CancelNotifications();
        string calls = string.Join("\n", AndroidJavaObject.Calls);
        Assert.Contains("openStoreToRate", calls);
        // The epoch is passed as a quoted string. The next check finds the title, the body and the
        // trailing 0 and 2.
        Assert.Contains("startNotification(\"" + epoch + "\"", calls);
        Assert.Contains("\"Race\", \"Come back\", 0, 2)", calls);
        Assert.Contains("clearNotifications", calls);
    }

    [Fact]
    public void ConsumablesNeverCountAsPurchasedOthersRunOnPurchaseOnce()
    {
        Host.Start();
        int runs = 0;
        // Coins add 1 per purchase and the car adds 10. Two rounds give 2 + 10 = 12 only if the
        // car's callback ran just once.
        var coins = new PluginInterface.AVIAP { androidSKU = "coins", consumable = true, onPurchase = () => runs++ };
        var car = new PluginInterface.AVIAP { androidSKU = "car", onPurchase = () => runs += 10 };
        for (int i = 0; i < 2; i++)
        {
            coins.Purchase();
            car.Purchase();
        }
        Assert.Equal(12, runs);
        Assert.False(coins.HasBeenPurchased());
        Assert.True(car.HasBeenPurchased());
    }
}
