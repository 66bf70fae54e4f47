/*
 * Handles in-race input and UI: it keeps the touch steering zones usable on first launch, pauses
 * when the app is backgrounded or Escape is pressed, loads scenes with normal time restored, and
 * shows tutorials that hide the touch zones.
 */
using UnityEngine;
using UnityEngine.UI;
using ControlFreak2;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
    [SerializeField] GameObject leftZone, rightZone, reverseTutorial, steerTutorial;
    [SerializeField] PauseMenu pMenu;

    private void Start()
    {
        if (GameDataController.Instance.save.firstLaunch)
        {
            // The chained assignment sets both zones' flags to false, so on first launch they stay
            // enabled even when the touch screen is inactive.
            rightZone.GetComponent<TouchButton>().disablingConditions.disableWhenTouchScreenInactive = leftZone.GetComponent<TouchButton>().disablingConditions.disableWhenTouchScreenInactive = false;
        }
    }

    bool failed;

    //general functions
    public void LoadScene(string sceneName)
    {
        // Time.timeScale is global, so it is restored before loading; otherwise the new scene
        // keeps whatever scale was set.
        Time.timeScale = 1;
        SceneManager.LoadScene(sceneName);
    }

    //when the player puts the app in the background
    void OnApplicationPause(bool pause)
    {
        // This runs on both backgrounding and resuming; only backgrounding pauses.
        if (pause && pMenu != null)
        {
            pMenu.Pause(true);
        }
    }

    void Update()
    {
        if (CF2Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles pause, reading the current state from the static PauseMenu.Paused.
            pMenu.Pause(!PauseMenu.Paused);
        }
    }

    public void TouchZoneActive(bool active)
    {
        rightZone.SetActive(active);
        leftZone.SetActive(active);
    }

    public void DisplaySteerTutorial()
    {
        steerTutorial.SetActive(true);
        // The tutorials hide the touch zones; TouchZoneActive(true) has to be called to bring them
        // back.
        TouchZoneActive(false);
    }

    public void DisplayReverseTutorial()
    {
        reverseTutorial.SetActive(true);
        TouchZoneActive(false);
    }
}
