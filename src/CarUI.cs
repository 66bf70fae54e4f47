using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD: the clock while racing, a start text when the car becomes ready and a finish or
/// time-up text at the end.
/// </summary>
public class CarUI : MonoBehaviour
{
    [SerializeField] GameObject hud;
    [SerializeField] Text timeText, startText, finishText;
    [SerializeField] string startString = "GO!", winString = "FINISH!", loseString = "TIME UP!";
    [SerializeField] float startTextSeconds = 1.5f;
    [SerializeField] float finishPopSeconds = 0.3f;

    /// <summary>
    /// The car is made after this scene's objects wake, so the player is looked up when needed.
    /// </summary>
    TrackProgressPlayer player;

    private void Awake()
    {
        startText.gameObject.SetActive(false);
        finishText.gameObject.SetActive(false);
    }

    private TrackProgressPlayer Player
    {
        get
        {
            if (player == null)
            {
                player = FindObjectOfType<TrackProgressPlayer>();
            }
            return player;
        }
    }

    private void Update()
    {
        if (Player == null)
        {
            return;
        }

        // Time left in a time trial (never shown below zero), else the running lap time.
        float time = Player.EnabledTimeTrial ? Mathf.Clamp(Player.TimeLeft, 0, float.MaxValue) : Player.LapTime;
        timeText.text = Utilities.floatToTimeString(time);
    }

    /// <summary>
    /// Started by name from CarCamera when the start sequence ends. Real seconds, so a slowed race
    /// does not stretch it.
    /// </summary>
    IEnumerator StartTextCoroutine()
    {
        startText.text = startString;
        startText.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(startTextSeconds);
        startText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Started by name from TrackProgressManager when the race ends. Hides the HUD and pops the
    /// finish or time-up text in.
    /// </summary>
    IEnumerator ChangeUI()
    {
        hud.SetActive(false);
        startText.gameObject.SetActive(false);

        bool won = Player != null && Player.Win;
        finishText.text = won ? winString : loseString;
        finishText.gameObject.SetActive(true);

        Transform textTransform = finishText.transform;
        float passed = 0f;
        while (passed < finishPopSeconds)
        {
            float scale = Utilities.SmootherStep(0f, 1f, passed / finishPopSeconds);
            textTransform.localScale = new Vector3(scale, scale, scale);
            yield return null;
            passed += Time.unscaledDeltaTime;
        }
        textTransform.localScale = new Vector3(1f, 1f, 1f);
    }
}
