/*
 * Fills the end-of-race panel for the track whose whole ID is in the save's lastTrackID, using the
 * GameDataController and LevelController singletons. UpdateWin records the result, checks
 * achievements, and writes the title and message. It then hands the old best lap to the stars
 * panel and, on a win with a better time, stores the new best lap before saving. The button
 * handlers return to the track menu, moving on to the next track after a win, retry the level, or
 * open the garage.
 */
using UnityEngine;
using UnityEngine.UI;
using ControlFreak2;

public class EndPanel : MonoBehaviour {
	
	[SerializeField] Text topBarText, trackText;

    [SerializeField] TrackStarsPanel tPanel;

	[SerializeField] bool won;

    string loseText = " FAILED!";
    string winText = " COMPLETE!";

    float newRecord;
    #region linker properties

    LevelController lController
    {
        get
        {
            return LevelController.Instance;
        }
    }

    GameDataController dataController
    {
        get
        {
            return GameDataController.Instance;
        }
    }

    AVAchievementManager achievementManager
    {
        get
        {
            return AVAchievementManager.Instance;
        }
    }

    #endregion

    public bool Won
    {
        get
        {
            return won;
        }
    }

    public void UpdateWin(bool _win, float newLap)
    {
        won = _win;
        // newRecord must be set before AchievementCheck reads it.
        UpdateNewRecord(newLap);
		AchievementCheck();
        // Read before UpdateBestLap can overwrite it, so the message, stars panel and animation
        // all compare against the previous best; -1 means the track was never finished.
        float lastTime = dataController.GetBestLap(dataController.save.lastTrackID);
        string status = won ? winText : loseText;
        topBarText.text = dataController.Tracks[dataController.save.lastTrackID].trackName + status;
        // A loss shows the consolation text; a win that beats the old time, or is the first
        // finish, shows NEW RECORD; any other win shows the finishing time.
        trackText.text = !won ? "BETTER LUCK NEXT TIME" : 
            newRecord < lastTime || lastTime < 0 ? "NEW RECORD!" : "FINISHED IN " + Utilities.floatToTimeString(newRecord);
        var track = dataController.Tracks[dataController.save.lastTrackID];
        tPanel.UpdateTrackData(lastTime, track);
        if (won)
        {
            if (newRecord < lastTime || lastTime < 0)
            {
                dataController.UpdateBestLap(dataController.save.lastTrackID, newRecord);
            }
            tPanel.AnimateStarChange(lastTime);
        }
        // These totals are recomputed after the best lap may have changed.
        achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.Stars, dataController.Stars);
        achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.WinGames, dataController.TracksComplete);
        achievementManager.ResetOneRunAchievements();
        dataController.SaveData();
    }

    void AchievementCheck()
    {
        var track = dataController.Tracks[dataController.save.lastTrackID];
        var lastTime = dataController.GetBestLap(dataController.save.lastTrackID);
        if (won)
        {
            // Compares this race's time, not the stored best, with the track's triple-star limit.
            if(newRecord <= track.tripleStar)
            {
                achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.TripleStar, 3);
            }

            for (int i = 5; i <= 15; i+=5)
            {
                // Only track indexes 4, 9 and 14 (the 5th, 10th and 15th tracks) reach the switch.
                if(lController.TrackIndex + 1 != i)
                {
                    continue;
                }
                switch (i)
                {
                    case 5:
                        achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.RaceFive, i);
                        break;
                    case 10:
                        achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.RaceTen, i);
                        break;
                    case 15:
                        achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.RaceFifteen, i);
                        break;
                    default:
                        break;
                }

            }
        }
    }

    public void UpdateNewRecord(float record)
    {
        newRecord = record;
    }

    /// <summary>
    /// Selects the next track after a win, then loads tracks menu
    /// </summary>
    public void LoadTracks()
    {
        // Advances only after a win that is not on the last track in trackOrder, and only if the
        // next whole ID exists in Tracks.
        if(won && lController.TrackIndex < dataController.game.trackOrder.Length - 1)
        {
            int nextIndex = lController.TrackIndex + 1;
            string idToTest = dataController.GetWholeIdByIndex(nextIndex);
            if (dataController.Tracks.ContainsKey(idToTest))
            {
                dataController.save.lastTrackID = idToTest;
                lController.SetTrackIndex(nextIndex);
            }
        }
        lController.LoadMainMenu(MainMenuPanel.tracks);
    }

    public void Retry()
    {
        LevelController.Instance.LoadLastLevel();
    }

    public void LoadGarage()
    {
        lController.LoadMainMenu(MainMenuPanel.garage);
    }
		
}
