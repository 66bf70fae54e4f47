/*
 * Holds one player's race state: latest and highest checkpoint, lap timer, time-trial countdown,
 * the first-launch tutorial and the finish. TrackProgressManager calls SetTrackData once, which
 * fetches the Car that Update needs, and then sends progress and checkpoint changes. The highest
 * checkpoint climbs only one step at a time, collecting that checkpoint's time bonus, and stepping
 * from the last checkpoint onto 0 finishes the race. FinishedRace can be reached by that lap, by
 * the countdown running out or by CheatFinish. It slows time and reports to LevelController two
 * real seconds later.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Cinemachine;
public class TrackProgressPlayer : MonoBehaviour
{
    Car car;

    int checkpoints; // amount of checkpoints for the track
    [SerializeField] TrackProgressManager trackProgress;
    [SerializeField] float currentProgress;
    [SerializeField] int highestCheckPointValue = 0;
    [SerializeField] int latestCheckPointValue = 0;

    [Header("lap time variables")]
    [SerializeField] int lap;
    [SerializeField] float lapTime;
    [SerializeField] float bestLapTime;
    [Header("time trial variables")]
    [SerializeField] float timeLeft;
    [SerializeField] float startTime;
    [SerializeField] bool enabledTimeTrial;

    bool finished = false;
    bool win;

    TimeScaleController timeController { get { return TimeScaleController.Instance; } }

    public float LapTime { get { return lapTime; } }
    public float BestLapTime { get { return bestLapTime; } }
    public float TimeLeft { get { return timeLeft; } }
    public bool EnabledTimeTrial { get { return enabledTimeTrial; } }

    public float CurrentProgress { get { return currentProgress; } }
    public int HighestCheckPoint { get { return highestCheckPointValue; } }
    public int LatestCheckPoint { get { return latestCheckPointValue; } }

    GameDataController dataController { get { return GameDataController.Instance; } }
    LevelController lController { get { return LevelController.Instance; } }

    public void SetCurrentProgress(float value) { currentProgress = value; }

    public bool Win { get { return win; } }
    public bool Finished { get { return finished; } }

    AVAchievementManager achievementManager { get { return AVAchievementManager.Instance; } }

    #region tutorial 
    public enum TutorialState { none, slowdown, speedup, finished }
    TutorialState tutorial = TutorialState.none;
    [SerializeField] bool crash;
    bool steerSlowdownStarted;
    #endregion
    private void Start() {
        AnalyticsLogger.Instance.LogAnalytics("Level", "Attempt", (lController.TrackIndex + 1).ToString());

        // ResetProgress restores timeLeft from this same start time.
        startTime = dataController.GetTrackStartTime();
        timeLeft = startTime;

        if (trackProgress == null)
            trackProgress = FindObjectOfType<TrackProgressManager>();
        if (lController != null)
            enabledTimeTrial = lController.IsTimeTrial;

        if (trackProgress != null)
            checkpoints = trackProgress.checkpointCount;

        lapTime = 0;
        bestLapTime = dataController.GetBestLap(dataController.save.lastTrackID);
        singleStarTime = dataController.Tracks[dataController.save.lastTrackID].singleStar;
        tutorialInteract = FindObjectOfType<UIManager>();
    }
    private float singleStarTime = -1f;

    UIManager tutorialInteract;
    private void Update() {
        // The clocks run only once the car's CarInput reports Ready and the race is not finished.
        // lapTime follows scaled time, so tutorial slowdowns slow it too.
        if (!finished && car.GetComponent<CarInput>().Ready) {
            if (dataController.save.firstLaunch) {
                TutorialCheck();
            }

            if (enabledTimeTrial)
                timeLeft -= Time.deltaTime;

            Mathf.Clamp(TimeLeft, 0, float.MaxValue);
            lapTime += Time.deltaTime;
        }

        // Outside a time trial, timeLeft is never decremented here. The finished flag keeps this
        // branch from firing twice.
        if (timeLeft < 0 && !finished) {
            Debug.Log("finish");
            AnalyticsLogger.Instance.LogAnalytics("Level", "Failed", (lController.TrackIndex + 1).ToString());
            FinishedRace(false);
        }
    }
    private void OnCollisionStay(Collision collision) {

        // Once firstCrash is set, the crash tutorial never runs again for this save.
        if (dataController.save.firstCrash) { return; }

        if (collision.gameObject.layer == LayerMask.NameToLayer("Wall")
        && !crash && Time.timeScale == 1) {
            
            //dont let crash tutorial happen, only after first launch
            
            if (dataController.save.firstLaunch) {
                return;
            }

            // Requires less than a tenth of top speed and a contact normal within 60 degrees of
            // -forward (dot above 0.5), meaning the wall is ahead of the car.
            if (car.Speed < car.TopSpeed / 10 &&
            Vector3.Dot(collision.contacts[0].normal, -transform.forward) > 0.5f) // ensures they are facing forwards
            {
                Debug.Log("crash has happened, begin slowdown");
                crash = true;
                timeController.BeginSpeedDownSeconds(2f);
                tutorialInteract.DisplayReverseTutorial();
                dataController.save.firstCrash = true;
            }
        }
    }
    void TutorialCheck() {
        // This state machine runs each frame during first launch. none waits for highest
        // checkpoint 1. slowdown shows the steer prompt, slows time and schedules speedup. speedup
        // waits for any non-zero steer input, then restores speed. finished clears firstLaunch,
        // which stops Update from calling here, so the achievement is counted once.
        switch(tutorial) {
            case TutorialState.none:
                if (highestCheckPointValue == 1)
                    tutorial = TutorialState.slowdown;
                break;
            case TutorialState.slowdown:
                // Shown and slowed once; the state waits here for the coroutine.
                if (steerSlowdownStarted)
                    break;
                steerSlowdownStarted = true;
                tutorialInteract.DisplaySteerTutorial();
                timeController.BeginSpeedDownSeconds(1f);
                StartCoroutine("SetTutorialAfterSeconds", TutorialState.speedup);
                break;
            case TutorialState.speedup:
                if (car.input.Steer != 0f) {
                    tutorial = TutorialState.finished;
                    timeController.BeginSpeedUpSeconds(2f);
                }
                break;
            case TutorialState.finished:
                dataController.save.firstLaunch = false;
                achievementManager.ChangeProgressAchievement(AVAchievementID.AchievementType.Tutorial, 1);
                break;
        }
    }
    IEnumerator SetTutorialAfterSeconds(TutorialState s) {
        // A real-time wait, so it still lasts one second while time is slowed.
        yield return new WaitForSecondsRealtime(1f);
        tutorial = s;
    }

    /// <summary>
    /// Outside a time trial this returns the next index. In a time trial it returns the first
    /// checkpoint ahead with a positive bonus, unwrapped: with 10 checkpoints, current 8 and a
    /// bonus at 1, it returns 11. If there is none ahead, it stays at currentIndex.
    /// </summary>
    int GetNextTimeGate(int currentIndex) {
        if (!enabledTimeTrial) {
            return currentIndex + 1;
        }
        else {
            for (int j = 1; j < checkpoints; j++) {
                Checkpoint c = GetCheckPointAt(currentIndex + j).GetComponent<Checkpoint>();
                if (c.TimeToAdd > 0) {
                    return (currentIndex + j);
                }
            }
            return (currentIndex);// Don't progress
        }
    }
    public TutorialState Tutorial { get { return tutorial; } }
    void FinishedRace(bool won)
    {
        // Set first, so SetLatestCheckPoint, the clocks in Update and the time-out test all ignore
        // anything afterward.
        finished = true;
        win = won;
        dataController.RaceAttempt(win);
        timeController.BeginSpeedDownSeconds(2f);
        StartCoroutine("FinishWait");
    }


    //-------CHECKPOINT LOGIC-------
    //USED TO SET THE HIGHEST CHECKPOINT
    public void SetLatestCheckPoint(int value)
    {
        if (finished) { return; }
        
        latestCheckPointValue = value;
        //DIFFERENCE CHECK
        if ((HighestCheckPoint - latestCheckPointValue) == -1) {
            // Reached only when latest is exactly highest + 1. For example, highest 3 and latest 4
            // raises highest to 4 and adds checkpoint 4's bonus. A latest of 2, or a skip to 6,
            // changes only latest.
            highestCheckPointValue = latestCheckPointValue;
            float progress = trackProgress.GetCheckPointTime(HighestCheckPoint);
            timeLeft += progress;
            if (progress > 0)
            {
                //play audio for time checkpoints
                trackProgress.ReachedCheckpoint(highestCheckPointValue);
            }
            
        }
        //LAP CHECK
        else if ((highestCheckPointValue == checkpoints - 1) && (latestCheckPointValue == 0 || (highestCheckPointValue == checkpoints - 1 && latestCheckPointValue == 0))) {
            lap += 1;
            // A bestLapTime below zero means none has been recorded, so the first lap always
            // replaces it.
            if (lapTime < bestLapTime || bestLapTime < 0) {
                bestLapTime = lapTime;
            }
            FinishedRace(true);
            AnalyticsLogger.Instance.LogAnalytics("Level", "Complete", (lController.TrackIndex + 1).ToString());

            highestCheckPointValue = latestCheckPointValue;
            float progress = trackProgress.GetCheckPointTime(HighestCheckPoint);
            timeLeft += progress;
            if (progress > 0)
            {
                //play audio for time checkpoints
                trackProgress.ReachedCheckpoint(highestCheckPointValue);
            }
        }
    }

    public void CheatFinish(int starIndex)
    {
        // Sets lapTime to the chosen star threshold; any index other than 2 or 3 uses the
        // single-star time.
        switch(starIndex)
        {
            case 1:
                lapTime = dataController.Tracks[dataController.save.lastTrackID].singleStar;
                break;
            case 2:
                lapTime = dataController.Tracks[dataController.save.lastTrackID].doubleStar;
                break;
            case 3:
                lapTime = dataController.Tracks[dataController.save.lastTrackID].tripleStar;
                break;
            default:
                lapTime = dataController.Tracks[dataController.save.lastTrackID].singleStar;
                break;
        }

        if (lapTime < bestLapTime || bestLapTime < 0) {
            bestLapTime = lapTime;
        }
        FinishedRace(true);
    }

    /// <summary>
    /// Same squared-distance ratio as TrackProgressManager.CheckProgress, but without clamping.
    /// Returns 0 when there are no checkpoints.
    /// </summary>
    public float GetRatioFromNextPoint()
    {
        
        Checkpoint current;
        Checkpoint next;
        if (trackProgress.GetCheckpointAt(latestCheckPointValue, out current) && trackProgress.GetCheckpointAt(latestCheckPointValue + 1, out next))
        {
            Vector3 c = current.transform.position;
            Vector3 n = next.transform.position;

            float a = (transform.position - c).sqrMagnitude;
            float b = (transform.position - n).sqrMagnitude;

            float h = b + a;
            
            return a / h;
        }
        
        return 0;
    }

    /// <summary>
    /// Called from TrackProgressManager.SetTrack. Update dereferences car, which is only assigned
    /// here.
    /// </summary>
    public void SetTrackData(Transform startPoint, int _checkpointCount) {
        checkpoints = _checkpointCount;

        if (trackProgress == null)
            trackProgress = FindObjectOfType<TrackProgressManager>();

        // Resets latest to 0. With highest at 0, neither branch of SetLatestCheckPoint adds a
        // bonus when there are at least two checkpoints.
        SetLatestCheckPoint(0);
        car = GetComponent<Car>();
        car.ResetProgress();
    }

    IEnumerator FinishWait() {
        trackProgress.FinishUI();
        // A real-time wait, so the slowed time scale from FinishedRace does not stretch it.
        // LevelController then receives !win and the lap time.
        yield return new WaitForSecondsRealtime(2f);
        Debug.Log("finishing track");
        lController.FinishedTrack(!win, lapTime);
    }
    public Transform GetCheckPointTransform() {
        Checkpoint c;
        if (trackProgress.GetCheckpointAt(latestCheckPointValue, out c))
            return c.transform;
        else
            return null;
    }
    /// <summary>
    /// Does not clear lap, lapTime or finished.
    /// </summary>
    public void ResetProgress() {
        latestCheckPointValue = 0;
        highestCheckPointValue = 0;
        timeLeft = startTime;
        Time.timeScale = 1f;
    }
    /// <summary>
    /// The index wraps through TrackProgressManager.GetCheckpointAt. Returns null when there is no
    /// manager or no checkpoints.
    /// </summary>
    public Transform GetCheckPointAt(int val) {
        if (trackProgress == null)
            return null;

        Checkpoint c;
        if (trackProgress.GetCheckpointAt(val, out c))
            return c.transform;

        return null;
    }

    /// <summary>
    /// Unit vector from checkpoint index to the next one, wrapping from the last checkpoint to the
    /// first.
    /// </summary>
    public Vector3 GetDirectionToNextPoint(int index) {
        if (checkpoints < 1)
            return Vector3.zero;

        return (GetCheckPointAt(index + 1).position - GetCheckPointAt(index).position).normalized;
    }
}
