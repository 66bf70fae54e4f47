/*
 * Drives the track carousel, which steps currentIndex through dataController.game.trackOrder. On
 * enable it restores the saved last track, or else the first free one, and NextTrack and
 * PreviousTrack move one step at a time. Each SetTrack refreshes the arrows, lock display, image,
 * flipped marker, star panel and name for that index. SelectTrack either records and loads the
 * track, or opens the buy-tracks popup if it is locked. A track is locked when the player's stars
 * are below its cost or the previous track has no best lap, unless the car_3 purchase is owned.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapSelectionMenu : MonoBehaviour
{


    [SerializeField] protected MainMenu mainMenu;
    [Header("Lock Symbol")]
    [SerializeField] private GameObject lockSymbol;
    [SerializeField] private Text trackLockText, starLockText;
    [SerializeField] private GameObject lockStarSymbol;
    [Header("Buttons")]
    [SerializeField] private Button selectTrackButton;
    [SerializeField] private Button leftArrow, rightArrow;
    [SerializeField] private Text trackText;
    [SerializeField] private Image trackImage;
    [SerializeField] private TrackStarsPanel starsPanel;
    [SerializeField] private GameObject flippedSymbol;
    [SerializeField] private GameObject leaderboardButton;
    [SerializeField] private GameObject lockedButtons, unlockedButtons;
    [SerializeField] private Text buyAllText;
    /// <summary>
    /// Each sprite's asset name must equal a track order's mapID followed by its trackID, or
    /// LoadTrackImage will not find it.
    /// </summary>
    [SerializeField] private List<Sprite> trackImages = new List<Sprite>();
    private Dictionary<string, Sprite> trackImageDictionary = new Dictionary<string, Sprite>();
    /// <summary>
    /// Position in dataController.game.trackOrder of the track on display; it is also passed to
    /// LevelController.LoadTrack and ShowLeaderBoard.
    /// </summary>
    private int currentIndex = 0;

    private GameDataController dataController { get { return GameDataController.Instance; } }
    private LevelController lController { get { return LevelController.Instance; } }

    private bool IsTrackValid(GameSerialization.Track track)
    {
        return track.cost <= dataController.Stars || IAPContainer.Instance.IAPAllTracks[2].HasBeenPurchased();
    }   

    /// <summary>
    /// Matches a track order entry against a saved wholeID; FindLastTrack uses this.
    /// </summary>
    private bool IsTrackValid(GameSerialization.TrackOrder track, string name)
    {
        return track.wholeID == name;
    }

    private void Awake()
    {
        trackImageDictionary.Clear();

        foreach(Sprite sp in trackImages)
        {
            // Dictionary.Add throws on a duplicate key, so two sprites with the same name in
            // trackImages would stop Awake at that point.
            trackImageDictionary.Add(sp.name, sp);
        }
    }       

    private void OnEnable()
    { 
        // Runs each time the menu is shown, so the selection goes back to the last selected track
        // rather than where the player last scrolled.
        FindLastTrack();
    }

    //FIND THE first FREE track
    private int FindFreeTrack()
    {
        // Returns the first trackOrder index whose wholeID exists in Tracks with cost 0, and falls
        // back to 0 when there is none.
        for(int i = 0; i < dataController.game.trackOrder.Length; i++)
        {
            GameSerialization.TrackOrder trackOrder = dataController.game.trackOrder[i];            

            if(dataController.Tracks.ContainsKey(trackOrder.wholeID))
            {                
                if(dataController.Tracks[trackOrder.wholeID].cost == 0)                
                    return i;
            }
        }

        return 0;
    }


    private void FindLastTrack()
    {
        //store the id for later; 
        string lastID = dataController.save.lastTrackID;

        // The free track is the fallback for when the saved id matches no entry below.
        currentIndex = FindFreeTrack();

        int index = 0;
        int matchIndex = -1;

        // Linear search for the first order entry whose wholeID equals the saved id and exists in
        // Tracks. For example, a saved id at position 3 sets matchIndex to 3, overriding the
        // free-track default.
        foreach (GameSerialization.TrackOrder trackOrder in dataController.game.trackOrder)
        {
            if (IsTrackValid(trackOrder, lastID) && dataController.Tracks.ContainsKey(trackOrder.wholeID))
            {
                GameSerialization.Track track = dataController.Tracks[trackOrder.wholeID];

                matchIndex = index;
                break;                
            }
            index++;
        }


        if (matchIndex > -1)
        {
            currentIndex = matchIndex;
        }

        // SetTrack returns early on an out-of-range index; the two calls below still refresh the
        // controls for whatever currentIndex holds.
        SetTrack(currentIndex);
        IsTrackSelectable();


        TrackArrowCheck();
    }    

    public void NextTrack()
    {
        UIAudio.Instance.PlayForwardAudio();

        // SetTrack ignores indexes outside the valid range, so pressing an arrow at either end
        // leaves the selection unchanged.
        SetTrack(currentIndex + 1);
    }

    public void PreviousTrack()
    {
        UIAudio.Instance.PlayBackwardAudio();

        SetTrack(currentIndex - 1);
    }

    public void SelectTrack()
    {
        SelectTrack(false);
    }

    /// <summary>
    /// The image flag only decides whether the popup's title and description are replaced; when it
    /// is true the popup keeps its own wording.
    /// </summary>
    public void SelectTrack(bool image)
    {
        if (currentIndex <= dataController.Tracks.Count && currentIndex >= 0)
        {
            if (!IsTrackLocked(currentIndex))
            {
                // Stored before loading, so FindLastTrack reopens the menu on this track next
                // time.
                dataController.save.lastTrackID = dataController.game.trackOrder[currentIndex].wholeID;
                mainMenu.SwitchToLoadScreen();
                lController.LoadTrack(currentIndex);
            }
            else
            {
                // ShowPopUp returns null while another popup is showing or when BuyTracks is not
                // registered, hence the check. When it succeeds, the popup's OnEnable has already
                // run, so the strings below overwrite its wording.
                MsgBoxPopUp popUp = PopUpManager.Instance.ShowPopUp(PopUp.BuyTracks);

                if (popUp && !image)
                {
                    popUp.SetTitle("BUY ALL TRACKS!");
                    popUp.SetDescription("Unlock all tracks + the Super Truck now!");
                }

                string wholeID = dataController.game.trackOrder[currentIndex].wholeID;
                int cost = dataController.Tracks[wholeID].cost - dataController.Stars;
            }
        }
    }   

    private void TrackArrowCheck()
    {
        // The left arrow is disabled at index 0 and the right at Tracks.Count - 1; with 5 tracks,
        // index 4 disables the right arrow.
        if (currentIndex == 0)
        {
            leftArrow.interactable = false;
        }
        else
        {
            leftArrow.interactable = true;
        }

        if (currentIndex == dataController.Tracks.Count - 1)
        {
            rightArrow.interactable = false;
        }
        else
        {
            rightArrow.interactable = true;
        }
    }

    private bool IsTrackLocked(int index)
    {
        // Owning the car_3 purchase overrides both lock reasons.
        return (IsStarCountTooLow(index) || IsLastTrackNotBeat(index)) && !IAPContainer.Instance.IsPurchased(IAPKey.car_3);
    }

    private bool IsStarCountTooLow(int index)
    {
        return dataController.Stars < dataController.Tracks[dataController.GetWholeIdByIndex(index)].cost;
    }

    private bool IsLastTrackNotBeat(int index)
    {
        // The first track has no predecessor, so this rule never locks it. For index 2, it checks
        // whether track 1's bestLap is below 0.
        return index > 0 ? dataController.TrackTimes[dataController.GetWholeIdByIndex(index-1)].bestLap < 0f : false;
    }

    public void IsTrackSelectable()
    {
        // Does no UI work while the menu is inactive.
        if (!isActiveAndEnabled)
            return;

        // Any exception here, such as a missing key in Tracks or TrackTimes, is logged and ends
        // the update, which can leave the controls partly refreshed.
        try
        {
            string wholeID = dataController.game.trackOrder[currentIndex].wholeID;
            bool isLocked = IsTrackLocked(currentIndex);
            
            leaderboardButton.SetActive(!isLocked);
            
            // Locked tracks are drawn at half brightness.
            trackImage.color = isLocked ? new Color(0.5f, 0.5f, 0.5f) : new Color(1f, 1f, 1f);
            lockedButtons.SetActive(isLocked);
            unlockedButtons.SetActive(!isLocked);
            // This price comes from the last entry of IAPAllTracks.
            buyAllText.text = "BUY ALL " + IAPContainer.Instance.IAPAllTracks[IAPContainer.Instance.IAPAllTracks.Count-1].price;

            lockSymbol.SetActive(isLocked);

        
            Dictionary<string, GameSerialization.Track> trackDictionary = dataController.Tracks;

            if (isLocked)
            {
                bool lastBestLap = IsLastTrackNotBeat(currentIndex);
                bool starCount = IsStarCountTooLow(currentIndex);

                // Each lock reason has its own label, so both can show at once; the star label
                // shows the track's cost.
                trackLockText.gameObject.SetActive(lastBestLap);
                starLockText.gameObject.SetActive(starCount);

                lockStarSymbol.SetActive(starCount);

                starLockText.text = dataController.Tracks[wholeID].cost.ToString();

                if (lastBestLap)
                {
                    GameSerialization.Track lastBestLapTrack = dataController.Tracks[dataController.GetWholeIdByIndex(currentIndex - 1)];

                    trackLockText.text = "COMPLETE PREVIOUS TRACK";
                }
            }

        }
        catch (System.Exception e)
        {
            Debug.Log("exception: " + e);
            Debug.Log(e.Source);
            Debug.Log(e.StackTrace);

            Debug.Log("_\n \n \n \n \n \n \n \n EXCEPTION WARNING!!!! \n \n \n \n \n \n \n");
        }
    }

    private void LoadTrackImage()
    {
        GameSerialization.TrackOrder order = dataController.game.trackOrder[currentIndex];

        // When no sprite matches the key, the image is cleared instead of keeping the previous
        // track's picture.
        string id = order.mapID + order.trackID;

        if (!trackImageDictionary.ContainsKey(id))
        {
            trackImage.sprite = null;

            return;
        }

        Sprite images = trackImageDictionary[id];

        trackImage.sprite = images;
    }

    private void SetTrack(int index)
    {
        // Valid indexes run from 0 to Tracks.Count - 1; anything else leaves the current track
        // untouched.
        if (index >= dataController.Tracks.Count || index < 0)
        {
            return;
        }

        string wholeID = dataController.game.trackOrder[index].wholeID;
        
        // currentIndex must be set before the helpers below, because each one reads it instead of
        // taking an index.
        currentIndex = index;

        TrackArrowCheck();
        IsTrackSelectable();
        LoadTrackImage();

        flippedSymbol.SetActive(dataController.game.trackOrder[index].flipped);

        Debug.Log("whole id: " + wholeID);
        // The star panel treats a negative best lap as no lap recorded.
        starsPanel.UpdateTrackData(dataController.GetBestLap(wholeID), dataController.Tracks[wholeID]);

        DisplayTrackInfo();
    }

    private void DisplayTrackInfo()
    {
        trackText.text = dataController.Tracks[dataController.game.trackOrder[currentIndex].wholeID].trackName;
    }

    public void PlayAd()
    {
        Singleton<VideoAdManager>.Instance.ShowRewardedAd(VideoAdManager.AdType.Stars);
    }

    public void GetTrackLeaderBoard()
    {
        // The leaderboard is chosen by trackOrder position, not by wholeID.
        dataController.ShowLeaderBoard(currentIndex);
    }
}
