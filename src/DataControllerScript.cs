/*
 * Keeps one GameDataController alive across scenes. On Awake it loads the JSON game definition
 * from Resources and the binary player save from the persistent data folder, then loads map and
 * car prefabs and builds lookup tables from them. Other scripts reach it through the static
 * Instance, read or change the save through its properties and methods, and call SaveData to write
 * the save back to disk. One whole ID, made of map ID, track number and flipped flag, ties
 * together game data tracks, saved track times and the star limits taken from prefabs. The editor
 * helpers rebuild game data from the prefab folders, and JsonHelper wraps arrays so JsonUtility
 * can handle them.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSerialization;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;


public class GameDataController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance that runs Awake; any later copy destroys its own GameObject, so
    /// Instance keeps pointing at the first one.
    /// </summary>
    static GameDataController instance;

    /// <summary>
    /// Name of the TextAsset under Resources/GameData that LoadJsonData reads, and the file name
    /// that SaveGameData writes under the persistent data path; an empty name makes SaveGameData
    /// return without writing.
    /// </summary>
    [SerializeField] string gameDataFileName = "gameData";

    /// <summary>
    /// File name under the persistent data path for the binary player save, used by both SaveData
    /// and LoadJsonData.
    /// </summary>
    [SerializeField] string saveDataFileName = "saveData";

    /// <summary>
    /// Player progress; ResetPlayerData replaces it with a fresh SaveData on first launch or when
    /// loading returns null.
    /// </summary>
    [SerializeField] SaveData saveData;

    [SerializeField] GameData gameData;
    /// <summary>
    /// Joined to the folder names below by plain concatenation, so it needs its trailing slash:
    /// "Prefabs/Car/" + "Cars" gives "Prefabs/Car/Cars".
    /// </summary>
    [Header("Resource paths for car prefabs")]
    [SerializeField] string carResourcePath = "Prefabs/Car/";
    [SerializeField] string carPrefabFolder = "Cars";
    [SerializeField] string carModelFolder = "CarModels";
    [Header("Resource paths for maps")]
    [SerializeField] string mapResourcePath = "Prefabs/Maps";

    public const string VideoId = "rewardedVideoZone";

    //loaded prefabs
    private Object[] loadedMaps;
    /// <summary>
    /// GetEitherCar uses an index from carIndexes, built from loadedCars, to read carModels as
    /// well, so both folders must hold matching cars in the same order.
    /// </summary>
    private Object[] loadedCars;
    private Object[] loadedCarModels;
    /// <summary>
    /// Keyed by whole ID, mapID + trackID + flipped, e.g. map "Desert", track 2, not flipped gives
    /// "Desert2False"; filled once by LoadTrackTimes.
    /// </summary>
    Dictionary<string, Track> tracks = new Dictionary<string, Track>();
    /// <summary>
    /// Prefab name to index in loadedCars; Dictionary.Add throws if two car prefabs share a name.
    /// </summary>
    Dictionary<string, int> carIndexes = new Dictionary<string, int>();

    /// <summary>
    /// Returned by GetTrackTime when the save has no entry for the last track.
    /// </summary>
    float defaultBestLap = 300;

    #region random unity fuckery
    public static GameDataController Instance
    {
        get
        {
            return instance;
        }
    }

    public SaveData save
    {
        get
        {
            return saveData;
        }
    }

    public GameData game
    {
        get
        {
            return gameData;
        }
    }

    public Object[] maps
    {
        get
        {
            return loadedMaps;
        }
    }

    public Object[] cars
    {
        get
        {
            return loadedCars;
        }
    }

    public Object[] carModels
    {
        get
        {
            return loadedCarModels;
        }
    }

    // Googleplay data
    public int Stars
    {
        get
        {
            // Recomputed on every read: the star total from LoadTrackTimes plus stars earned from
            // adverts.
            return LoadTrackTimes() + save.pData.advertStars;
        }
    }

    public int TracksComplete
    {
        get
        {
            // Counts tracks with a best lap above zero; unplayed tracks are seeded with -1, so
            // they are not counted.
            int num = 0;
            foreach (var item in from o in TrackTimes select o.Value)
            {
                if (item.bestLap > 0)
                {
                    num++;
                }
            }
            return num;
        }
    }
    

    public Dictionary<string, Track> Tracks
    {
        get
        {
            return tracks;
        }
    }

    public Dictionary<string, TrackTime> TrackTimes
    {
        get
        {
            // Returns the save's own dictionary, so changes made through it go straight into the
            // save.
            return save.pData.trackTimes;
        }
    }

    public Dictionary<string, int> CarIndexes
    {
        get
        {
            return carIndexes;
        }
    }

    #endregion
    #region linker properties

    LevelController lController
    {
        get
        {
            return LevelController.Instance;
        }
    }

    #endregion

    private void Awake()
    {
        if (instance != null)
        {
            //destroy duplicates
            Destroy(gameObject);
            return;
        }
        // The order below matters: LoadJsonData must set gameData and saveData before
        // HandleLoadedData reads both to build the track and car tables.
        instance = this;
        //prevent phone locking (bad habit)
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //keep object alive
        DontDestroyOnLoad(gameObject);
        //set framerate
        Application.targetFrameRate = 60;
        //load data files
        LoadJsonData();
        //handle loaded data
        HandleLoadedData();
        //graphics settings
        SetGraphicsSettings();
        //fuck unity automatic linking bullshit
        LinkerSetups();

        PluginInterface.GameServicesInstance.Create();
    }

    private void Update()
    {
        // timePlayed keeps growing across launches, while sessionTimePlayed is set back to zero by
        // HandleLoadedData on each launch.
        save.stats.timePlayed += Time.deltaTime;
        save.stats.sessionTimePlayed += Time.deltaTime;
    }

    private void SetGraphicsSettings()
    {
        QualitySettings.shadows = ShadowQuality.Disable;
    }

    private void LinkerSetups()
    {
        PluginInterface.AdmobConsentInstance.Create();
        PluginInterface.MobileAdsInstance.Create();
        PluginInterface.HouseAdInstance.Create();
        PluginInterface.GameServicesInstance.SignIn();
        PluginInterface.GoogleAnalyticsInstance.Create();
        PluginInterface.NativeInstance.RequestNotificationPermission();
    }

    private void Start()
    {
        AVAchievementManager achievementManager = AVAchievementManager.Instance;
        // Start runs after Awake has loaded saveData, so the stored mute flags are applied to the
        // sound groups here.
        SoundGrouper.Instance.MuteSFX(saveData.muteSFX);
        SoundGrouper.Instance.MuteMusic(saveData.muteMusic);
        AnalyticsLogger.Instance.LogAnalytics(AnalyticsLog.GameOpen, 0);
    }

    /// <summary>
    /// Kept only in memory for ShowInterstitial, so the ad pattern starts again on each launch.
    /// </summary>
    int houseInterstitialCount = 0, interstitialCount = 0;

    [SerializeField] GameObject houseAdCanvas;

    public void AddToAdvertStars()
    {
        saveData.pData.advertStars++;
    }

    public void ShowLeaderBoard(int index)
    {
        var list = PluginInterface.GameServicesInstance.leaderBoardList;
        // An out-of-range index is ignored without any message.
        if (index >= 0 && index < list.Count)
        {
            PluginInterface.GameServicesInstance.ShowLeaderboard(list[index]);
        }
    }

    public void UpdateLeaderboard(int index, float _score)
    {
        // The score is converted from seconds to a long of milliseconds before it is submitted;
        // out-of-range indexes are dropped.
        long score = Utilities.SecondsToMilliseconds(_score);
        var list = PluginInterface.GameServicesInstance.leaderBoardList;
        if (index >= 0 && index < list.Count)
        {
            PluginInterface.GameServicesInstance.UpdateLeaderboard(list[index], score);
        }

    }

    public bool ShowInterstitial()
    {
        // Traced from 0,0: floor(0/2)=0 shows an external ad; floor(1/2)=0 shows another;
        // floor(2/2)=1 > 0 shows the house ad; then two external ads again, and so on. Only the
        // house branch returns true.
        if (Mathf.FloorToInt((float)interstitialCount / 2f) > houseInterstitialCount)
        {
            Debug.Log("showing house interstitial");
            houseInterstitialCount++;
            ShowHouseAdInterstitial();
            return true;
        }
        else
        {
            Debug.Log("showing external interstitial");
            interstitialCount++;
            PluginInterface.MobileAdsInstance.ShowIntersitial();
        }
        return false;
    }

    public bool IsHouseInterstitialActive
    {
        get
        {
            // Reads the canvas state directly; ShowHouseAdInterstitial only turns it on.
            return houseAdCanvas.activeSelf;
        }
    }

    public void ShowHouseAdInterstitial()
    {
        houseAdCanvas.SetActive(true);
    }

    private void OnApplicationQuit()
    {
        // The save is written when the app quits, on top of the writes made after each change.
        SaveData();
    }

    /// <summary>
    /// Number of race attempts that must be passed before the end-of-race popups below can appear.
    /// </summary>
    [SerializeField] int rateMeAttempts = 4;
    [SerializeField] int iapAttempts = 8;

    private void OnLevelWasLoaded(int level)
    {
        // After a scene loads with more than rateMeAttempts races on the FinishedTrack scene,
        // Enjoy shows until askedRate is set, and after that BuyTracks shows on every 8th attempt,
        // e.g. 16 attempts.
        if (save.stats.raceAttempts > rateMeAttempts)
        {
            if(SceneManager.GetActiveScene().name == "FinishedTrack")
            {
                if(save.askedRate == false)
                {
                    PopUpManager.Instance.ShowPopUp(PopUp.Enjoy);
                }
                else if(save.stats.raceAttempts % 8 == 0 && save.stats.raceAttempts > 0)
                {
                    PopUpManager.Instance.ShowPopUp(PopUp.BuyTracks);
                }
                
            }
        }
    }

    public void UpdateMusicMute()
    {
        // The flag is flipped, saved at once, and then applied to the sound group.
        saveData.muteMusic = !saveData.muteMusic;
        SaveData();
        SoundGrouper.Instance.MuteMusic(saveData.muteMusic);
    }

    public void UpdateSFXMute()
    {
        saveData.muteSFX = !saveData.muteSFX;
        SaveData();
        SoundGrouper.Instance.MuteSFX(saveData.muteSFX);
    }

   
    #region selected track management

    AVAchievementManager achievementManager
    {
        get
        {
            return AVAchievementManager.Instance;
        }
    }

    /// <summary>
    /// Gets the track start time.
    /// </summary>
    /// <returns>The track start time.</returns>
    public float GetTrackStartTime()
    {
        // Uses the start time of the last selected track, or 20 when lastTrackID has no entry in
        // tracks.
        if (tracks.ContainsKey(save.lastTrackID))
        {
            return tracks[save.lastTrackID].startTime;
        }
        return 20;
    }
    /// <summary>
    /// Gets the track time.
    /// </summary>
    /// <returns>The track time.</returns>
    public float GetTrackTime()
    {
        // Returns the stored best lap, which is -1 for an unplayed track, or defaultBestLap when
        // there is no entry.
        if (TrackTimes.ContainsKey(save.lastTrackID))
        {
            return TrackTimes[save.lastTrackID].bestLap;
        }
        return defaultBestLap;
    }
    /// <summary>
    /// Updates the best lap.
    /// </summary>
    /// <param name="wholeID">string.</param>
    /// <param name="time">Time.</param>
    public void UpdateBestLap(string wholeID, float time)
    {
        // The indexer throws if wholeID is not in the save. The leaderboard index comes from
        // LevelController's current track index, not from wholeID, so call this while that index
        // still matches the track.
        save.pData.trackTimes[wholeID].bestLap = time;
        UpdateLeaderboard(lController.TrackIndex, time);
        SaveData();
    }
    /// <summary>
    /// Gets the track best lap time.
    /// </summary>
    /// <returns>The track best lap.</returns>
    /// <param name="wholeID">Whole identifier.</param>
    public float GetBestLap(string wholeID)
    {
        // Throws KeyNotFoundException for an ID that LoadTrackTimes has not seeded.
        return save.pData.trackTimes[wholeID].bestLap;
    }
    /// <summary>
    /// Updates the race attempts
    /// </summary>
    /// <param name="win">If set to <c>true</c> win.</param>
    public void RaceAttempt(bool win)
    {
        if (win)
        {
            save.stats.raceWins++;
        }
        // Only updates counts in memory; they reach disk on the next SaveData call.
        save.stats.raceAttempts++;
    }

    #endregion

    #region data load and unload

    private int LoadTrackTimes()
    {
        // Builds tracks only while it is empty, so it runs once unless ResetPlayerData clears it.
        // Any track missing from the save gets a -1 entry, and tracks.Add throws on a duplicate
        // whole ID.
        if (tracks.Count < 1)
        {
            foreach (var item in game.maps)
            {
                foreach (var track in item.tracks)
                {
                    string name = item.mapID + track.trackID.ToString() + track.flipped.ToString();
                    tracks.Add(name, track);
                    if (!save.pData.trackTimes.ContainsKey(name))
                    {
                        TrackTime newTrack = new TrackTime();
                        newTrack.bestLap = -1;
                        save.pData.trackTimes.Add(name, newTrack);
                    }
                }
            }
        }
        int stars = 0;
        foreach (var pair in tracks)
        {
            // Every key in tracks got a save entry when the table was built, so this lookup finds
            // one.
            var time = save.pData.trackTimes[pair.Key].bestLap;
            if (time < 0)
            {
                continue;
            }
            // Checked from best to worst: with tripleStar 30, doubleStar 40 and singleStar 50, a
            // lap of 35 adds 2 stars, a lap of 55 adds none, and -1 was skipped above.
            if (time <= pair.Value.tripleStar)
            {
                stars += 3;
            }
            else if (time <= pair.Value.doubleStar)
            {
                stars += 2;
            }
            else if (time <= pair.Value.singleStar)
            {
                stars += 1;
            }
        }
        return stars;
    }

    private int FindFreeCar()
    {
        // Returns the first car with an empty iapID, or index 0 when every car has one.
        for (int i = 0; i < game.cars.Length; i++)
        {
            var item = game.cars[i];
            if (item.iapID.Length < 1)
            {
                return i;
            }
        }
        return 0;
    }

    public int SetDefaultCar()
    {
        string carName = save.lastCarID;
        int carFree = FindFreeCar();
        int curIndex = 0;
        // Keeps the saved car only if it is found by name and IsPurchased returns true for its
        // iapID. Otherwise it falls back to the first free car and writes that name back into the
        // save.
        foreach (var item in game.cars)
        {
            if (item.carName == carName)
            {
                if (IAPContainer.Instance.IsPurchased(item.iapID))
                {
                    carFree = curIndex;
                }
                // Stops at the first car whose name matches.
                break;
            }
            curIndex++;
        }
        save.lastCarID = game.cars[carFree].carName;
        return carFree;
    }

    public GameObject GetCarModelByName(string name)
    {
        return GetEitherCar(name);
    }

    public GameObject GetCarByName(string name)
    {
        return GetEitherCar(name, false);
    }

    public GameObject GetCarModelByIapKey(string key)
    {
        return GetKeyCar(key);
    }

    public GameObject GetCarByIapKey(string key)
    {
        return GetKeyCar(key, false);
    }

    /// <summary>
    /// Maps an IAP key to a car name through game data and then looks that name up; returns null
    /// when no car has the key.
    /// </summary>
    private GameObject GetKeyCar(string key, bool model = true)
    {
        foreach (var item in game.cars)
        {
            if (item.iapID == key)
            {
                return GetEitherCar(item.carName, model);
            }
        }
        return null;
    }

    private GameObject GetEitherCar(string name, bool model = true)
    {
        if (carIndexes.ContainsKey(name))
        {
            // The index from carIndexes selects from carModels or loadedCars; an unknown name
            // gives null.
            int i = carIndexes[name];
            if (i >= 0 && i < loadedCars.Length)
            {
                return (GameObject)(model ? carModels[i] : loadedCars[i]);
            }
        }

        return null;
    }

    private void HandleLoadedData()
    {
        //grab resources
        loadedMaps = Resources.LoadAll(mapResourcePath);
        loadedCars = Resources.LoadAll(carResourcePath + carPrefabFolder);
        loadedCarModels = Resources.LoadAll(carResourcePath + carModelFolder);
        //read car indexes
        for (int i = 0; i < loadedCars.Length; i++)
        {
            Object car = loadedCars[i];
            // Keys are asset names, so GetEitherCar's name lookups must use the prefab names in
            // the Cars folder.
            carIndexes.Add(car.name, i);
        }
        //load track times
        LoadTrackTimes();
        //set default car and check singlestars
        SetDefaultCar();
        // CorrectSingleStars indexes tracks, so it must run after LoadTrackTimes has filled that
        // table.
        CorrectSingleStars();
        //reset sessiontime
        save.stats.sessionTimePlayed = 0;
    }

    private void CorrectSingleStars()
    {
        foreach (var item in loadedMaps)
        {
            // Overwrites each track's singleStar with the sum of its checkpoint add times plus its
            // start time. For example, start 20 with checkpoints adding 10 and 15 gives 45; the
            // mirrored track uses reverseAddTime. The key uses the prefab name, so it must equal
            // the mapID in game data.
            GameObject map = (GameObject)item;
            var tMaps = map.GetComponentsInChildren<TrackMap>();
            foreach (var track in tMaps)
            {
                float time = 0;
                float reverse = 0;
                foreach (var check in track.GetComponentsInChildren<Checkpoint>())
                {
                    reverse += check.reverseAddTime;
                    time += check.addTime;
                }
                string forwardName = item.name + track.TrackNum + false.ToString();
                string reverseName = item.name + track.TrackNum + true.ToString();
                tracks[forwardName].singleStar = time + tracks[forwardName].startTime;
                tracks[reverseName].singleStar = reverse + tracks[reverseName].startTime;
            }
        }
    }

    #endregion


    #region editor data functions
    /// <summary>
    /// Cuts the resource prefab path.
    /// </summary>
    /// <returns>The resource prefab path.</returns>
    /// <param name="prefabPath">Prefab path.</param>
    private string CutPrefabPath(string prefabPath)
    {
        //change resource path to name
        string start = "Assets/Resources/";
        // Example: "Assets/Resources/Prefabs/Car/Cars/Red.prefab" becomes "Prefabs/Car/Cars/Red",
        // the form Resources.Load expects.
        int startIndex = prefabPath.IndexOf(start) + start.Length;
        prefabPath = prefabPath.Substring(startIndex);
        //cut .prefab off path
        int end = prefabPath.IndexOf(".prefab");
        // The path must contain ".prefab" for this cut.
        prefabPath = prefabPath.Substring(0, end);

        return prefabPath;
    }

    private void SaveMapsFromPath()
    {
        Object[] maps = Resources.LoadAll(mapResourcePath);
        Map[] mapStruct = new Map[maps.Length];
        for (int i = 0; i < mapStruct.Length; i++)
        {
            mapStruct[i] = new Map();
            mapStruct[i].mapID = maps[i].name;
            GameObject map = (GameObject)maps[i];
            var components = map.GetComponentsInChildren<TrackMap>();
            // Each TrackMap yields two entries: with 3 TrackMaps, indexes 0, 2 and 4 are forward
            // and 1, 3 and 5 are mirrored, and both share the TrackNum.
            mapStruct[i].tracks = new Track[components.Length * 2]; //x2 for all mirrored tracks
            for (int k = 0; k < components.Length; k++)
            {
                //normal version (trackID * 2 grabs every even index)
                int index = k * 2;
                mapStruct[i].tracks[index] = new Track();
                mapStruct[i].tracks[index].flipped = false;
                mapStruct[i].tracks[index].trackID = components[k].TrackNum;
                mapStruct[i].tracks[index].trackName = components[k].name;
                //mirrored version (trackID * 2 + 1 grabs every odd index)
                mapStruct[i].tracks[index + 1] = new Track();
                mapStruct[i].tracks[index + 1].flipped = true;
                mapStruct[i].tracks[index + 1].trackID = components[k].TrackNum;
                mapStruct[i].tracks[index + 1].trackName = components[k].name + " Mirrored";
            }
        }
        gameData.maps = mapStruct;
        //track order
        TrackOrder[] tOrders = new TrackOrder[0];
        // trackOrder lists every track map by map, in slot order, so each forward track comes just
        // before its mirror.
        foreach (var item in mapStruct)
        {
            foreach (var track in item.tracks)
            {
                TrackOrder trackOrder = new TrackOrder();
                trackOrder.flipped = track.flipped;
                trackOrder.mapID = item.mapID;
                trackOrder.trackID = track.trackID;
                tOrders = Utilities.AddToArray(tOrders, trackOrder);
            }
        }
        gameData.trackOrder = tOrders;
    }

    private void SaveCarsFromPath()
    {
        Object[] cars = Resources.LoadAll(carResourcePath + carPrefabFolder);
        GameSerialization.Car[] carStruct = new GameSerialization.Car[cars.Length];
        for (int i = 0; i < carStruct.Length; i++)
        {
            carStruct[i] = new GameSerialization.Car();
            // Only carName is set; the other fields, such as iapID, keep their defaults.
            carStruct[i].carName = cars[i].name;
        }
        gameData.cars = carStruct;
    }

    public string GetWholeIdByIndex(int index)
    {
        // Returns an empty string for an out-of-range index; EndPanel checks the result against
        // Tracks before using it.
        if (index >= 0 && index < game.trackOrder.Length)
        {
            return game.trackOrder[index].wholeID;
        }
        return string.Empty;
    }

    #endregion

    #region player data reset and save

    /// <summary>
    /// Resets the player data.
    /// </summary>
    public void ResetPlayerData()
    {
        // Clears all PlayerPrefs and then sets firstLaunch again, so LoadJsonData does not reset
        // on the next launch.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("firstLaunch", 1);
        saveData = new SaveData();
        // The tracks table is rebuilt so the new save gets its track times seeded.
        tracks.Clear();
        LoadTrackTimes();
        save.lastCarID = game.cars[FindFreeCar()].carName;
        // Built with the same concatenation as the tracks keys, so it names the first track in
        // trackOrder.
        save.lastTrackID = game.trackOrder[0].mapID + game.trackOrder[0].trackID + game.trackOrder[0].flipped;
        SaveData();
        AnalyticsLogger.Instance.LogAnalytics(AnalyticsLog.FirstLaunch, 1);
    }

    /// <summary>
    /// Resets the game data.
    /// </summary>
    public void ResetGameData()
    {
        // Rebuilds game data from the prefab folders, cars first and then maps, and writes it as
        // JSON under persistentDataPath.
        gameData = new GameData();
        SaveCarsFromPath();
        SaveMapsFromPath();
        SaveGameData();
    }

    /// <summary>
    /// Saves the game data to a file.
    /// </summary>
    public void SaveGameData()
    {
        // Skips the write when there is no file name or no data.
        if (gameDataFileName.Length < 1 || gameData == null)
        {
            return;
        }
        //tell everyone whats happening
        Debug.Log("saving level data with filename: " + gameDataFileName);
        //make json
        string data = JsonUtility.ToJson(gameData, true);
        //save json as a string to a file
        string path = Path.Combine(Application.persistentDataPath, gameDataFileName);
        SaveJson(data, path);
    }

    /// <summary>
    /// Saves the save data to a file.
    /// </summary>
    public void SaveData()
    {
        //check for null data
        if (saveData == null)
        {
            // ResetPlayerData calls SaveData itself; by then saveData is set, so that inner call
            // writes, and the write below runs again.
            ResetPlayerData();
        }
        if (saveData != null)
        {
            string path = Path.Combine(Application.persistentDataPath, saveDataFileName);
            BinarySerializeSave.Save(save, path);
        }
    }

    /// <summary>
    ///  Save json data from a string to a path and file name
    /// </summary>
    /// <param name="data"></param>
    /// <param name="path"></param>
    public void SaveJson(string data, string path)
    {
        Debug.Log("path: " + path);
        // An existing file is deleted before the new text is written.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        File.WriteAllText(path, data);
        Debug.Log("saving json data");
    }

    /// <summary>
    /// Loads the game data from the Resources folder and the save data from the persistant application data folder.
    /// </summary>
    public void LoadJsonData()
    {
        string savePath = Path.Combine(Application.persistentDataPath, saveDataFileName);

        TextAsset jFile = Resources.Load("GameData/" + gameDataFileName) as TextAsset;
        // Game data comes from a TextAsset bundled in Resources, while the save comes from the
        // device's persistent folder.
        gameData = JsonUtility.FromJson<GameData>(jFile.ToString());

        string saveLocation = Path.Combine(Application.persistentDataPath, saveDataFileName);

        saveData = BinarySerializeSave.Load<SaveData>(saveLocation);

        // A reset happens on first launch, when the firstLaunch key is absent, or when the save
        // cannot be loaded. It runs after gameData is set because ResetPlayerData reads game.cars
        // and trackOrder.
        if (!PlayerPrefs.HasKey("firstLaunch"))
        {
            ResetPlayerData();
        }
        else if(saveData == null)
        {
            ResetPlayerData();
        }

    }

    #endregion


}

/// <summary>
/// JsonUtility cannot serialize a bare array, so these helpers place it in the Items field; the
/// JSON must look like {"Items":[...]}.
/// </summary>
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
