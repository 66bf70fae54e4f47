// TitleScene as the editor holds it: the objects kept across scenes (game data, level flow, sound,
// pop-ups), a camera, and the menu canvas (top bar, settings, main/garage/tracks panels, load screen).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the TitleScene hierarchy in code: Build creates each root, links components to their
/// children through Ui.Set on the named fields, and hands all roots to Ui.Activate together at the
/// end.
/// </summary>
static class TitleScene
{
    public static void Build()
    {
        // Build is registered as the TitleScene builder and can run on every load of that scene,
        // so the root list is emptied before this load's roots are created.
        Ui.SceneRoots.Clear();

        // Kept objects: each destroys itself when an earlier one is alive (later loads).
        GameObject data = Ui.Root("GameDataController", true);
        // The kept root carries the data controller; the house-ad canvas below is its child, so it
        // lives and dies with that object.
        GameDataController dataController = data.AddComponent<GameDataController>();
        // Unity's serializer never leaves a [Serializable] field null: the Inspector holds empty records.
        Ui.Set(dataController, "saveData", new GameSerialization.SaveData());
        Ui.Set(dataController, "gameData", new GameSerialization.GameData());
        // The house-ad canvas starts inactive and its close button only deactivates it again;
        // showing it is left to GameDataController through the houseAdCanvas field.
        GameObject houseAd = Ui.Node("HouseAdCanvas", data.transform, false);
        Canvas houseAdCanvas = houseAd.AddComponent<Canvas>();
        Ui.Image(houseAd.transform, "HouseAdImage");
        Ui.Button(houseAd.transform, "CloseHouseAdButton", "X", () => houseAd.SetActive(false));
        Ui.Set(dataController, "houseAdCanvas", houseAd);

        // LevelController has no fields set here; it is a kept root so it survives the move into
        // ModularRaceTrack and FinishedTrack.
        GameObject level = Ui.Root("LevelController", true);
        level.AddComponent<LevelController>();

        GameObject sound = Ui.Root("SoundGrouper", true);
        // Only the music source gets a clip here; the SFX source is created empty.
        AudioSource music = Ui.Node("Music", sound.transform).AddComponent<AudioSource>();
        music.clip = Ui.Clip("music");
        AudioSource sfx = Ui.Node("SFX", sound.transform).AddComponent<AudioSource>();

        // UIAudio plays its four clips through its own AudioSource, which is also handed to
        // SoundGrouper below.
        GameObject audio = Ui.Root("UIAudio", true);
        UIAudio uiAudio = audio.AddComponent<UIAudio>();
        AudioSource uiSource = audio.AddComponent<AudioSource>();
        Ui.Set(uiAudio, "source", uiSource);
        Ui.Set(uiAudio, "forwardClip", Ui.Clip("forward"));
        Ui.Set(uiAudio, "backwardClip", Ui.Clip("backward"));
        Ui.Set(uiAudio, "checkpointClip", Ui.Clip("checkpoint"));
        Ui.Set(uiAudio, "starClip", Ui.Clip("star"));

        // SoundGrouper is added after UIAudio so that uiSource already exists. Listing uiSource
        // among the SFX sources means the SFX group also covers menu sounds.
        SoundGrouper grouper = sound.AddComponent<SoundGrouper>();
        Ui.Set(grouper, "musicSources", new List<AudioSource> { music });
        Ui.Set(grouper, "sfxSources", new List<AudioSource> { sfx, uiSource });

        // The pop-ups are built before the camera and menus. On the first frame PopUpManager hides
        // its pop-ups before anything is shown.
        GameObject popUps = PopUps();

        GameObject camera = Ui.Root("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();

        GameObject canvas = Menus();

        // Every root built above goes into this one call; a root left out of this list would not
        // be activated with the scene.
        Ui.Activate(data, level, sound, audio, popUps, camera, canvas);
    }

    // The pop-up canvas with one pop-up per PopUp value, named after it, hidden until shown.
    static GameObject PopUps()
    {
        // The pop-up manager is a kept root with its own Canvas, so pop-ups stay available across
        // scene loads.
        GameObject root = Ui.Root("PopUpManager", true);
        root.AddComponent<Canvas>();
        PopUpManager manager = root.AddComponent<PopUpManager>();
        // The order of this list matters: index 3 is read back as the BuyTracks pop-up just below.
        // NoAd passes null for the second label, so it gets only an OK button. Only BuyTracks and
        // GDPR pass true for the exit flag and get an X button.
        List<GameObject> list = new List<GameObject>
        {
            PopUp<MsgBoxPopUp>(root, "NoAd", "NO AD AVAILABLE", "No video is ready right now. Please try again later.", "OK", null, false),
            PopUp<EnjoyPopUp>(root, "Enjoy", "ENJOYING THE GAME?", "Let us know what you think!", "YES", "NO", false),
            PopUp<RatePopUp>(root, "Rate", "RATE US", "Would you rate the game on the store?", "RATE", "LATER", false),
            PopUp<BuyTracksPopUp>(root, "BuyTracks", "UNLOCK EVERYTHING", "Get every track and the Super Truck!", "BUY ALL", "NO THANKS", true),
            PopUp<WatchedAdPopUp>(root, "WatchedAd", "YOU EARNED A STAR!", "Watch another video for one more star?", "WATCH", "NO THANKS", false),
            PopUp<GDPRPopUp>(root, "GDPR", "YOUR DATA", "Can we use your data to show you ads that suit you? You can change this in the settings.", "YES", "NO", true),
        };
        BuyTracksPopUp buy = list[3].GetComponent<BuyTracksPopUp>();
        // BuyTracksPopUp carries a second title and body pair beside the base strings set in
        // PopUp.
        Ui.Set(buy, "endPanelTitle", "WANT MORE TRACKS?");
        Ui.Set(buy, "endPanelBody", "Unlock all tracks + the Super Truck now!");
        Ui.Set(manager, "popUps", list);
        return root;
    }

    /// <summary>
    /// T is limited to MsgBoxPopUp so the base field names set here apply to every subclass. The
    /// panel starts inactive. Child names come from the pop-up name; "Rate", for example, gives
    /// RateTitle, RateBody, RateYes and RateNo. The buttons are created with no listener here.
    /// </summary>
    static GameObject PopUp<T>(GameObject root, string name, string title, string body, string yes, string no, bool exit) where T : MsgBoxPopUp
    {
        GameObject go = Ui.Panel(root.transform, name, false);
        T popUp = go.AddComponent<T>();
        Ui.Set(popUp, "title", Ui.Text(go.transform, name + "Title"));
        Ui.Set(popUp, "body", Ui.Text(go.transform, name + "Body"));
        Ui.Set(popUp, "titleString", title);
        Ui.Set(popUp, "bodyString", body);
        Ui.Set(popUp, "yesButton", Ui.Button(go.transform, name + "Yes", yes, null));
        if (no != null)
            Ui.Set(popUp, "noButton", Ui.Button(go.transform, name + "No", no, null));
        if (exit)
            Ui.Set(popUp, "exitButton", Ui.Button(go.transform, name + "Exit", "X", null));
        return go;
    }

    static GameObject Menus()
    {
        GameObject canvas = Ui.Root("MenuCanvas");
        canvas.AddComponent<Canvas>();
        MainMenu mainMenu = canvas.AddComponent<MainMenu>();

        // Panels: the home screen, the garage, the track picker and the load screen.
        GameObject mainPanel = Ui.Panel(canvas.transform, "MainPanel");
        // Only MainPanel starts active; the garage, tracks and load panels start hidden and
        // MainMenu switches between them through the fields set below.
        GameObject garagePanel = Ui.Panel(canvas.transform, "GaragePanel", false);
        GameObject tracksPanel = Ui.Panel(canvas.transform, "TracksPanel", false);
        GameObject loadScreen = Ui.Panel(canvas.transform, "LoadScreen", false);
        Ui.Text(loadScreen.transform, "LoadingText", "LOADING...");
        Ui.Set(mainMenu, "mainPanel", mainPanel);
        Ui.Set(mainMenu, "garagePanel", garagePanel);
        Ui.Set(mainMenu, "tracksPanel", tracksPanel);
        Ui.Set(mainMenu, "loadScreen", loadScreen);

        // The home screen shows the current track (the same picker as the tracks panel's).
        TrackPicker(mainPanel.transform, mainMenu);
        // OpenPanel takes an int, so each enum value is cast.
        Ui.Button(mainPanel.transform, "TracksButton", "ALL TRACKS", () => mainMenu.OpenPanel((int)MainMenuPanel.tracks));
        Ui.Button(mainPanel.transform, "GarageButton", "GARAGE", () => mainMenu.OpenPanel((int)MainMenuPanel.garage));

        Ui.Text(garagePanel.transform, "GarageTitle", "GARAGE");
        Ui.Button(garagePanel.transform, "GarageBackButton", "BACK", mainMenu.GoToPreviousMenu);

        // The tracks panel: the picker in a grid whose cell fills the panel.
        RectTransform area = tracksPanel.AddComponent<RectTransform>();
        // The fixed 1920×900 rect is the area StretchedGrid stretches to, in both width and
        // height, so the one picker cell fills the tracks panel.
        area.rect = new Rect(0f, 0f, 1920f, 900f);
        GameObject grid = Ui.Node("TrackGrid", tracksPanel.transform);
        StretchedGrid stretched = grid.AddComponent<StretchedGrid>();
        stretched.stretchContent = area;
        stretched.stretchWidth = true;
        stretched.stretchHeight = true;
        // This is a second MapSelectionMenu with the same child names as the home screen's picker.
        // The tap command picks the first active button with a name, so while TracksPanel is
        // hidden a tap on SelectTrackButton reaches the home screen's copy.
        TrackPicker(grid.transform, mainMenu);
        // The top bar is created last, so it comes after the panels in hierarchy order.
        TopBar(canvas);
        return canvas;
    }

    // The track picker (MapSelectionMenu refreshes itself each time it is shown).
    static void TrackPicker(Transform parent, MainMenu mainMenu)
    {
        GameObject panel = Ui.Node("TrackPicker", parent);
        MapSelectionMenu picker = panel.AddComponent<MapSelectionMenu>();
        Ui.Set(picker, "mainMenu", mainMenu);

        Ui.Set(picker, "trackText", Ui.Text(panel.transform, "TrackText"));
        Image trackImage = Ui.Image(panel.transform, "TrackImage");
        // Tapping the track image calls SelectTrack with true. The RACE and BUY ALL buttons below
        // pass the SelectTrack method group instead.
        trackImage.gameObject.AddComponent<Button>().onClick.AddListener(() => picker.SelectTrack(true));
        Ui.Set(picker, "trackImage", trackImage);
        Ui.Set(picker, "trackImages", new List<Sprite>
        {
            Ui.Sprite("Desert1"), Ui.Sprite("Desert2"), Ui.Sprite("Desert3"), Ui.Sprite("Harbour1"), Ui.Sprite("Canyon1"),
        });
        // The mirror icon and its MIRRORED label form one object, so the picker can show or hide
        // both at once through flippedSymbol.
        GameObject flipped = Ui.Image(panel.transform, "FlippedSymbol", Ui.Sprite("mirror")).gameObject;
        Ui.Text(flipped.transform, "FlippedText", "MIRRORED");
        Ui.Set(picker, "flippedSymbol", flipped);
        Ui.Set(picker, "leftArrow", Ui.Button(panel.transform, "LeftArrow", "<", picker.PreviousTrack));
        Ui.Set(picker, "rightArrow", Ui.Button(panel.transform, "RightArrow", ">", picker.NextTrack));

        // The lock texts and the lock star are children of the lock symbol, so hiding it hides
        // them too.
        GameObject lockSymbol = Ui.Image(panel.transform, "LockSymbol", Ui.Sprite("lock")).gameObject;
        Ui.Set(picker, "lockSymbol", lockSymbol);
        Ui.Set(picker, "trackLockText", Ui.Text(lockSymbol.transform, "TrackLockText"));
        Ui.Set(picker, "starLockText", Ui.Text(lockSymbol.transform, "StarLockText"));
        Ui.Set(picker, "lockStarSymbol", Ui.Image(lockSymbol.transform, "LockStarSymbol", Ui.Sprite("star")).gameObject);

        Ui.Set(picker, "starsPanel", StarsPanel(panel.transform));

        // The RACE button and the BUY ALL button sit under separate parents, unlockedButtons and
        // lockedButtons, so the picker can switch between the two groups as a whole.
        GameObject unlocked = Ui.Node("UnlockedButtons", panel.transform);
        Ui.Set(picker, "unlockedButtons", unlocked);
        Ui.Set(picker, "selectTrackButton", Ui.Button(unlocked.transform, "SelectTrackButton", "RACE", picker.SelectTrack));
        GameObject locked = Ui.Node("LockedButtons", panel.transform);
        Ui.Set(picker, "lockedButtons", locked);
        // The button gets no label of its own; its text is a separate child stored as buyAllText
        // so the picker can rewrite it.
        Button buyAll = Ui.Button(locked.transform, "BuyAllButton", null, picker.SelectTrack);
        Ui.Set(picker, "buyAllText", Ui.Text(buyAll.transform, "BuyAllText", "BUY ALL"));

        // The leaderboard button is stored as its GameObject, not as a Button.
        Ui.Set(picker, "leaderboardButton", Ui.Button(panel.transform, "LeaderboardButton", "LEADERBOARD", picker.GetTrackLeaderBoard).gameObject);
        Ui.Button(panel.transform, "WatchAdButton", "FREE STAR", picker.PlayAd);
    }

    // Best lap and the three star times (TrackStarsPanel's private Star records).
    public static TrackStarsPanel StarsPanel(Transform parent)
    {
        // This method is public because ResultsScene builds the same panel inside EndPanel.
        GameObject go = Ui.Node("TrackStarsPanel", parent);
        TrackStarsPanel panel = go.AddComponent<TrackStarsPanel>();
        Ui.Set(panel, "bestLapText", Ui.Text(go.transform, "BestLapText"));
        // Star is a private nested type, so it is found with NonPublic binding.
        // Activator.CreateInstance with true also accepts a non-public constructor.
        Type starType = typeof(TrackStarsPanel).GetNestedType("Star", BindingFlags.NonPublic);
        foreach (string star in new[] { "singleStar", "doubleStar", "tripleStar" })
        {
            // The field name is turned into an object name by capitalising its first letter. For
            // example, "singleStar" gives a SingleStar holder with SingleStarText and
            // SingleStarImage children.
            string name = char.ToUpperInvariant(star[0]) + star.Substring(1);
            object record = Activator.CreateInstance(starType, true);
            GameObject holder = Ui.Node(name, go.transform);
            Ui.Set(record, "starText", Ui.Text(holder.transform, name + "Text"));
            Ui.Set(record, "starImage", Ui.Image(holder.transform, name + "Image", Ui.Sprite("star")));
            // Each record gets its text and image first and is only then stored into the panel
            // field of the same name.
            Ui.Set(panel, star, record);
        }
        return panel;
    }

    // The top bar (title, star count, settings and back) and its settings panel.
    static void TopBar(GameObject canvas)
    {
        // The settings panel is a sibling on the canvas, not a child of the bar. It starts hidden
        // and is reached through topBar's settingsPanel field.
        GameObject bar = Ui.Panel(canvas.transform, "TopBar");
        TopBarMainMenu topBar = bar.AddComponent<TopBarMainMenu>();
        Ui.Set(topBar, "topTitle", Ui.Text(bar.transform, "TopTitle", "HOME"));
        Ui.Image(bar.transform, "StarIcon", Ui.Sprite("star"));
        // The star count text has no starting text; StarCountUpdate sits on the same object.
        Ui.Text(bar.transform, "StarCount").gameObject.AddComponent<StarCountUpdate>();
        Ui.Button(bar.transform, "SettingsButton", "SETTINGS", topBar.OpenSettings);
        Ui.Button(bar.transform, "BackButton", "BACK", topBar.Back);

        GameObject settings = Ui.Panel(canvas.transform, "SettingsPanel", false);
        Ui.Set(topBar, "settingsPanel", settings);
        SettingsMenu menu = settings.AddComponent<SettingsMenu>();
        Ui.Set(menu, "versionText", Ui.Text(settings.transform, "VersionText"));
        MuteToggle(settings, "MusicButton", true);
        MuteToggle(settings, "SFXButton", false);
        Ui.Button(settings.transform, "MuteAllButton", "MUTE", menu.Mute);
        Ui.Button(settings.transform, "ContactButton", "CONTACT US", menu.ContactUs);
        Ui.Button(settings.transform, "MoreGamesButton", "MORE GAMES", menu.OpenGumDropGames);
        Ui.Button(settings.transform, "TermsButton", "TERMS", menu.TermsAndConditions);
        Ui.Button(settings.transform, "PrivacyButton", "PRIVACY", menu.PrivacyPolicy);
        Ui.Button(settings.transform, "RestoreButton", "RESTORE PURCHASES", menu.RestorePurchases);
        Ui.Button(settings.transform, "GDPRButton", "PRIVACY SETTINGS", menu.GDPR);
    }

    /// <summary>
    /// The kind string drives every name. With music false it gives SFXText, SFXImage and the
    /// sprites sfx_mute and sfx_unmute. The button is created without a label or listener, and its
    /// click is wired to mute.Mute afterwards.
    /// </summary>
    static void MuteToggle(GameObject settings, string name, bool music)
    {
        Button button = Ui.Button(settings.transform, name, null, null);
        MuteButton mute = button.gameObject.AddComponent<MuteButton>();
        string kind = music ? "Music" : "SFX";
        Ui.Set(mute, "title", Ui.Text(button.transform, kind + "Text"));
        Ui.Set(mute, "muteImage", Ui.Image(button.transform, kind + "Image"));
        Ui.Set(mute, "mute", Ui.Sprite(kind.ToLowerInvariant() + "_mute"));
        Ui.Set(mute, "unmute", Ui.Sprite(kind.ToLowerInvariant() + "_unmute"));
        Ui.Set(mute, "music", music);
        button.onClick.AddListener(mute.Mute);
    }
}
