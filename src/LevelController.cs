using UnityEngine;
using UnityEngine.SceneManagement;
using GameSerialization;

/// <summary>
/// The scene flow between the title scene, the race and the results. One instance sits in the
/// title scene and is kept across scenes; copies arriving with later loads remove themselves.
/// The race is set up on every load of the race scene (also a restart's reload), and the results
/// on the results scene's load.
/// </summary>
public class LevelController : MonoBehaviour
{
    private static LevelController instance;

    [SerializeField] LevelSetting levelSetting = LevelSetting.TimeTrial;

    const string titleScene = "TitleScene";
    const string raceScene = "ModularRaceTrack";
    const string resultsScene = "FinishedTrack";

    int trackIndex = 0;
    bool flipped = false;
    GameObject selectedMap;

    // What the next scene load has to finish.
    bool panelPending = false;
    MainMenuPanel panelToOpen = MainMenuPanel.main;
    bool resultPending = false;
    bool lostRace = false;
    float raceLapTime = 0f;

    public static LevelController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<LevelController>();
            }
            return instance;
        }
    }

    GameDataController dataController { get { return GameDataController.Instance; } }

    /// <summary>
    /// Position of the current track in game.trackOrder.
    /// </summary>
    public int TrackIndex { get { return trackIndex; } }

    /// <summary>
    /// Whether the current track runs mirrored (checkpoints in reverse order).
    /// </summary>
    public bool Flipped { get { return flipped; } }

    /// <summary>
    /// The map prefab of the current track, or null before one is chosen.
    /// </summary>
    public GameObject SelectedMap { get { return selectedMap; } }

    /// <summary>
    /// The car prefab of the save's last car.
    /// </summary>
    public GameObject SelectedCar { get { return dataController.GetCarByName(dataController.save.lastCarID); } }

    public bool IsTimeTrial { get { return levelSetting == LevelSetting.TimeTrial; } }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            //destroy duplicates
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Start()
    {
        if (instance != this)
        {
            return;
        }
        // Start on the save's last track, so retry, leaderboards and the next-track step agree
        // with lastTrackID before any race is picked.
        if (dataController != null)
        {
            SetTrackIndex(FindTrackIndex(dataController.save.lastTrackID));
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            instance = null;
        }
    }

    private int FindTrackIndex(string wholeID)
    {
        TrackOrder[] order = dataController.game.trackOrder;
        for (int i = 0; i < order.Length; i++)
        {
            if (order[i].wholeID == wholeID)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Makes trackOrder[index] the current track: its index, mirror flag and map prefab. An index
    /// outside trackOrder is ignored.
    /// </summary>
    public void SetTrackIndex(int index)
    {
        TrackOrder[] order = dataController.game.trackOrder;
        if (index < 0 || index >= order.Length)
        {
            Debug.LogError("no track at index " + index);
            return;
        }

        trackIndex = index;
        flipped = order[index].flipped;
        selectedMap = FindMap(order[index].mapID);
    }

    private GameObject FindMap(string mapID)
    {
        if (dataController.maps == null)
        {
            return null;
        }
        foreach (Object map in dataController.maps)
        {
            if (map.name == mapID)
            {
                return map as GameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Starts the race on trackOrder[index].
    /// </summary>
    public void LoadTrack(int index)
    {
        SetTrackIndex(index);
        // The race and its results read the current track through lastTrackID.
        dataController.save.lastTrackID = dataController.game.trackOrder[trackIndex].wholeID;
        LoadScene(raceScene);
    }

    public void LoadLastLevel()
    {
        LoadTrack(trackIndex);
    }

    /// <summary>
    /// Loads the results scene, which shows this outcome when it is up.
    /// </summary>
    public void FinishedTrack(bool lose, float lapTime)
    {
        lostRace = lose;
        raceLapTime = lapTime;
        resultPending = true;
        LoadScene(resultsScene);
    }

    /// <summary>
    /// Loads the title scene and opens that panel of its menu.
    /// </summary>
    public void LoadMainMenu(MainMenuPanel panel)
    {
        panelToOpen = panel;
        panelPending = true;
        LoadScene(titleScene);
    }

    private void LoadScene(string sceneName)
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(sceneName);
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // A pause or a slow-down must not carry into the new scene.
        Time.timeScale = 1f;

        if (scene.name == raceScene)
        {
            SetUpRace();
        }
        else if (scene.name == resultsScene)
        {
            ShowResult();
        }
        else if (scene.name == titleScene)
        {
            OpenPendingPanel();
        }
    }

    /// <summary>
    /// Copies the current map into the race scene, keeps only the TrackMap of the current track
    /// and hands it to the scene's TrackProgressManager, which places the car.
    /// </summary>
    private void SetUpRace()
    {
        TrackProgressManager manager = FindObjectOfType<TrackProgressManager>();
        if (manager == null)
        {
            Debug.LogError("race scene has no TrackProgressManager");
            return;
        }

        // Refreshed before the copy is made: each Checkpoint reads Flipped as it wakes.
        SetTrackIndex(trackIndex);
        if (selectedMap == null)
        {
            Debug.LogError("no map prefab named " + dataController.game.trackOrder[trackIndex].mapID);
            return;
        }

        int trackID = dataController.game.trackOrder[trackIndex].trackID;
        GameObject map = Instantiate(selectedMap);
        map.name = selectedMap.name;

        TrackMap chosenTrack = null;
        foreach (TrackMap trackMap in map.GetComponentsInChildren<TrackMap>())
        {
            if (chosenTrack == null && trackMap.TrackNum == trackID)
            {
                chosenTrack = trackMap;
            }
            else
            {
                // Hidden at once so that nothing finds it before it is gone.
                trackMap.gameObject.SetActive(false);
                Destroy(trackMap.gameObject);
            }
        }

        if (chosenTrack == null)
        {
            Debug.LogError("map " + map.name + " has no track " + trackID);
            return;
        }

        manager.SetTrack(chosenTrack);
    }

    private void ShowResult()
    {
        if (!resultPending)
        {
            return;
        }
        resultPending = false;

        EndPanel endPanel = FindObjectOfType<EndPanel>();
        if (endPanel != null)
        {
            endPanel.UpdateWin(!lostRace, raceLapTime);
        }
        else
        {
            Debug.LogError("results scene has no EndPanel");
        }
        dataController.ShowInterstitial();
    }

    private void OpenPendingPanel()
    {
        if (!panelPending)
        {
            return;
        }
        panelPending = false;

        if (MainMenu.Instance != null)
        {
            MainMenu.Instance.OpenPanel(panelToOpen);
        }
    }
}
