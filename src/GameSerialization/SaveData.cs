/*
 * Plain serializable data. SaveData is the player's persistent state: last car and track, unlocks,
 * best times, tutorial and prompt flags, audio mutes and statistics. GameData lists the maps, cars
 * and track order that are available.
 */
using System.Collections.Generic;

namespace GameSerialization
{
    [System.Serializable]
    public class SaveData
    {
        public string lastCarID = string.Empty;
        public string lastTrackID = string.Empty;

        public PlayerData pData = new PlayerData();

        /// <summary>
        /// While true, TrackProgressPlayer runs the steering tutorial and skips the crash tutorial;
        /// it is cleared when that tutorial reaches its finished state.
        /// </summary>
        public bool firstLaunch = true;
        /// <summary>
        /// TrackProgressPlayer sets this to true once the crash tutorial has shown, so it shows
        /// only once per save.
        /// </summary>
        public bool firstCrash = false;

        public bool askedRate = false;

        public bool muteSFX = false;
        public bool muteMusic = false;

        public Statistics stats = new Statistics();
    }
    [System.Serializable]
    public class Statistics
    {
        public float timePlayed = 0f;
        public float sessionTimePlayed = 0f;
        public int raceAttempts = 0;
        public int raceWins = 0;
    }
    [System.Serializable]
    public class GameData
    {
        public Map[] maps = new Map[0];
        public Car[] cars = new Car[0];
        public TrackOrder[] trackOrder = new TrackOrder[0];
    }
    [System.Serializable]
    public class TrackOrder
    {
        public int trackID;
        public bool flipped;
        public string mapID = string.Empty;
        /// <summary>
        /// Joins the three parts with no separator: mapID "A", trackID 3 and flipped true give
        /// "A3True". Unflipped, mapID "A1" with trackID 2 and mapID "A" with trackID 12 both give
        /// "A12False".
        /// </summary>
        public string wholeID
        {
            get
            {
                return mapID + trackID.ToString() + flipped.ToString();
            }
        }
    }
    [System.Serializable]
    public class PlayerData
    {
        public int advertStars;
        public List<string> carsUnlocked = new List<string>();
        public Dictionary<string, TrackTime> trackTimes = new Dictionary<string, TrackTime>();
    }
    [System.Serializable]
    public class TrackTime
    {
        public List<float> checkpointBestTimes = new List<float>();
        /// <summary>
        /// Starts below zero, so an untouched entry can be told apart from any real lap time.
        /// </summary>
        public float bestLap = -1f;
    }
    [System.Serializable]
    public class Map
    {
        public string mapID = string.Empty;
        public Track[] tracks = new Track[0];
    }
    [System.Serializable]
    public class Track
    {
        public int trackID;
        public string trackName;
        public bool flipped;
        
        /// <summary>
        /// TrackProgressPlayer.CheatFinish uses these three as the lap times for one, two and three
        /// stars.
        /// </summary>
        public float singleStar;
        public float doubleStar;
        public float tripleStar;

        public float startTime;
        public int cost;
        public string analyticsID;
    }
    [System.Serializable]
    public class Car
    {
        public string carName;
        public string iapID;
    }
}
