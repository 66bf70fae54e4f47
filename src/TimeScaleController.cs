using System.Collections;
using UnityEngine;

/// <summary>
/// Eases Time.timeScale for slow-motion moments of the race (tutorial hints, the finish). One sits
/// in each race scene; a new request replaces the one running.
/// </summary>
public class TimeScaleController : MonoBehaviour
{
    private static TimeScaleController instance;

    [SerializeField] float slowTimeScale = 0.2f;

    public static TimeScaleController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TimeScaleController>();
            }
            if (instance == null)
            {
                instance = new GameObject("TimeScaleController").AddComponent<TimeScaleController>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        // The newest race scene's controller is the live one.
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Eases down to the slow time scale over that many real seconds.
    /// </summary>
    public void BeginSpeedDownSeconds(float seconds)
    {
        BeginChange(slowTimeScale, seconds);
    }

    /// <summary>
    /// Eases back to normal speed over that many real seconds.
    /// </summary>
    public void BeginSpeedUpSeconds(float seconds)
    {
        BeginChange(1f, seconds);
    }

    private void BeginChange(float target, float seconds)
    {
        StopAllCoroutines();
        StartCoroutine(EaseTimeScale(target, seconds));
    }

    private IEnumerator EaseTimeScale(float target, float seconds)
    {
        float from = Time.timeScale;
        float passed = 0f;
        while (passed < seconds)
        {
            yield return null;
            // The pause menu owns the time scale while it is open; the ease waits.
            if (PauseMenu.Paused)
            {
                continue;
            }
            passed += Time.unscaledDeltaTime;
            Time.timeScale = Utilities.SmootherStep(from, target, passed / seconds);
        }
        Time.timeScale = target;
    }
}
