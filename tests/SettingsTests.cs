/*
 * Drives the game through Host and EngineHost to check settings, prompts, consent and pop-ups.
 * Each test starts the game, types commands such as taps and waits, and checks the returned screen
 * text, private fields, PlayerPrefs and recorded ad and store calls. Persistence tests quit and
 * call Host.Start again with the first start's folder, so the second run reads what the first
 * saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Reads a private field by name through EngineHost, so tests can check state the components do
    /// not expose.
    /// </summary>
    static T F<T>(object o, string name) { return EngineHost.GetField<T>(o, name); }

    /// <summary>
    /// Both SoundGrouper groups and every MuteButton must agree on one state: a muted button shows
    /// its "unmute" sprite, an unmuted one its "mute" sprite.
    /// </summary>
    static void AssertMuted(bool muted)
    {
        foreach (string group in new[] { "musicSources", "sfxSources" })
            foreach (AudioSource source in F<List<AudioSource>>(SoundGrouper.Instance, group))
                Assert.Equal(muted, source.mute);
        foreach (MuteButton b in UnityEngine.Object.FindObjectsOfType<MuteButton>())
            Assert.Same(F<Sprite>(b, muted ? "unmute" : "mute"), F<Image>(b, "muteImage").sprite);
    }

    [Fact]
    public void MusicAndSfxButtonsToggleSaveAndMuteTheirGroupAcrossARestart()
    {
        string folder = Host.Start();
        // MuteAllButton is checked only as a flip of AudioListener.pause, so the value before the
        // taps is kept for comparison.
        bool paused = AudioListener.pause;
        string s = Host.Type("tap SettingsButton", "tap MusicButton", "tap SFXButton", "tap MuteAllButton", "screen");
        Assert.Contains("text MusicText: MUSIC OFF", s);
        Assert.Contains("text SFXText: SFX OFF", s);
        Assert.Contains("text VersionText: V: 1.0.0", s);
        Assert.NotEqual(paused, AudioListener.pause);
        AssertMuted(true);

        // Restarting on the same folder shows the music and SFX choices were saved, as both groups
        // are still muted before any tap.
        EngineHost.Quit();
        Host.Start(folder);
        AssertMuted(true);
        s = Host.Type("tap SettingsButton", "tap MusicButton", "tap SFXButton", "screen");
        Assert.Contains("text MusicText: MUSIC ON", s);
        Assert.Contains("text SFXText: SFX ON", s);
        AssertMuted(false);
    }

    [Fact]
    public void EnjoyYesOpensRateWhoseYesOpensTheStoreAndNeitherShowsAgain()
    {
        string folder = Host.Start();
        // With raceAttempts at 5, finishing a track is expected to raise the Enjoy pop-up; the 0.1
        // second wait lets it appear before the screen is read.
        GameDataController.Instance.save.stats.raceAttempts = 5;
        LevelController.Instance.FinishedTrack(true, 0f);
        Assert.Contains("text EnjoyTitle: Are you enjoying Racing Game?", Host.Type("wait 0.1", "screen"));
        Assert.Contains("text RateTitle: RATE US", Host.Type("tap EnjoyYes", "screen"));
        Host.Type("tap RateYes");
        Assert.Contains(AndroidJavaObject.Calls, c => c.Contains("openStoreToRate"));

        EngineHost.Quit();
        Host.Start(folder);
        GameDataController.Instance.save.stats.raceAttempts = 6;
        LevelController.Instance.FinishedTrack(true, 0f);
        string s = Host.Type("wait 0.1", "screen");
        Assert.Contains("scene FinishedTrack", s);
        Assert.DoesNotContain("EnjoyTitle", s);
        Assert.DoesNotContain("RateTitle", s);
    }

    [Fact]
    public void BuyTracksYesOnTheEighthAttemptIsRefusedAsUnpaidAndTracksStayLocked()
    {
        Host.Start();
        // askedRate is set so the rate prompts stay out of the way and the eighth attempt reaches
        // the buy-tracks offer.
        GameDataController.Instance.save.askedRate = true;
        GameDataController.Instance.save.stats.raceAttempts = 8;
        LevelController.Instance.FinishedTrack(true, 0f);
        Assert.Contains("text BuyTracksTitle: WANT MORE TRACKS?", Host.Type("wait 0.1", "screen"));

        // Console.Error is swapped for a StringWriter to capture the purchase log and restored in
        // finally, so a failing tap cannot leave later tests writing into it.
        TextWriter error = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try { Host.Type("tap BuyTracksYes"); }
        finally { Console.SetError(error); }
        Assert.Contains("Request purchase:car_3", log.ToString());
        Assert.Contains("unpaid", log.ToString());
        Assert.False(IAPContainer.Instance.IsPurchased(IAPKey.car_3));
        Assert.Contains("button BuyAllButton", Host.Type("tap NextButton", "wait 0.1", "tap RightArrow", "screen"));
    }

    [Fact]
    public void ConsentAnswersAreSavedRefreshTheAdsAndReachTheVideoAds()
    {
        Host.Start();
        Host.Type("tap SettingsButton", "tap GDPRButton", "tap GDPRYes");
        Assert.Equal(1, PlayerPrefs.GetInt("AVPrivacyConsent"));
        // Yes maps to npa "0" in the AdMob request and consent "true" in the Unity Ads metadata;
        // No below flips all three values.
        Assert.Equal("0", AdRequest.Last.Extras["npa"]);
        Assert.Equal("true", Advertisement.GetMetaData("gdpr").Get("consent"));

        Host.Type("tap GDPRButton", "tap GDPRNo");
        Assert.Equal(0, PlayerPrefs.GetInt("AVPrivacyConsent"));
        Assert.Equal("1", AdRequest.Last.Extras["npa"]);
        Assert.Equal("false", Advertisement.GetMetaData("gdpr").Get("consent"));
    }

    [Fact]
    public void PopUpsShowOneAtATimeAndNamesThatAreNoPopUpAreSkipped()
    {
        Host.Start();
        PopUpManager manager = PopUpManager.Instance;
        Assert.NotNull(manager.ShowPopUp(PopUp.Enjoy));
        Assert.Null(manager.ShowPopUp(PopUp.GDPR));
        Assert.False(GDPRPopUp.OPEN);
        Assert.Equal((int)PopUp.Enjoy, manager.IsPopUpShowing());

        // Clearing the singleton field lets a second PopUpManager take over; its object stays
        // inactive until popUps is set, since Unity runs Awake only once the GameObject is active.
        EngineHost.SetField(manager, "instance", null);
        GameObject root = new GameObject("OtherPopUps");
        root.SetActive(false);
        root.AddComponent<Canvas>();
        PopUpManager other = root.AddComponent<PopUpManager>();
        GameObject odd = new GameObject("Settings"), rate = new GameObject("Rate");
        rate.SetActive(false);
        EngineHost.SetField(other, "popUps", new List<GameObject> { odd, rate });
        root.SetActive(true);
        // The active "Settings" object is no PopUp name, so it is not counted as showing.
        Assert.Equal(-1, other.IsPopUpShowing());
        other.ShowPopUp(PopUp.Rate);
        Assert.True(rate.activeSelf);
        Host.Type("wait 0.1");
        Assert.False(odd.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ConsentDefaultsToNoInTheEeaOrWhenUnknownAndToYesOutside(bool inEea)
    {
        string folder = Host.Start();
        Assert.False(PluginInterface.AdMobConsent.Consent);
        string file = Path.Combine(folder, "www", "adservice.google.com", "getconfig", "pubvendors");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "{\"is_request_in_eea_or_unknown\": " + (inEea ? "true" : "false") + "}");
        WWW.Map = Path.Combine(folder, "www");
        try { Host.Type("online on", "wait 2"); }
        finally { WWW.Map = null; }
        // In the EEA or when unknown, consent stays no and refreshed requests carry the npa extra;
        // outside it consent turns yes and no npa key is sent.
        Assert.Equal(inEea ? 1 : 0, PlayerPrefs.GetInt("AVInEU"));
        Assert.Equal(!inEea, PluginInterface.AdMobConsent.Consent);
        PluginInterface.MobileAdsInstance.RefreshAds();
        Assert.Equal(inEea, AdRequest.Last.Extras.ContainsKey("npa"));
    }
}
