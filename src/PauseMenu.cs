/*
 * Pauses gameplay by setting Time.timeScale to 0 and showing the pause panel, and restores the
 * previous time scale on resume. It also offers restart and return-to-menu actions. The paused
 * flag is static, so other code can read PauseMenu.Paused without holding a reference.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {

    [SerializeField] private static bool paused = false;

    public static bool Paused { get { return paused; } }
    private GameDataController dataController { get { return GameDataController.Instance; } }
    private TrackProgressPlayer progressPlayer { get{ return FindObjectOfType<TrackProgressPlayer>();}}
    private UIAudio uiAudio { get { return UIAudio.Instance; } }

    private float lastTimeScale = 1f;

    [Header("panel's involved in pausing")]
    [SerializeField]
    private GameObject PausePanel;

    [Header("TopBar Items")]
    [SerializeField]
    private Text starCount;

    //Changes the text on the displayed star
    private void UpdateStars()
    {
        starCount.text = dataController.Stars.ToString();
    }

    void Awake()
    {
        Debug.Log("changing paused to false");
        // Reset in Awake because a static value outlives scene reloads, including the one Restart
        // triggers.
        paused = false;
        PausePanel.SetActive(false);
    }

    void OnEnable()
    {
        UpdateStars();
    }

    public void Pause(bool pause)
    {
        // Does nothing once the race has finished or when the requested state already holds, so a
        // repeated pause cannot overwrite lastTimeScale with 0.
        if (!progressPlayer.Finished && paused != pause)
        {
            PausePanel.SetActive(pause);

            if (pause)
            {
                uiAudio.PlayBackwardAudio();
                lastTimeScale = Time.timeScale;
                Time.timeScale = 0f;
            }
            else
            {
                uiAudio.PlayForwardAudio();
                Time.timeScale = lastTimeScale;
            }

                
            paused = pause;
        }
    }
    public void Restart()
    {
        // Time scale survives scene loads, so it is reset first; otherwise a restart from the
        // pause menu would load the scene frozen.
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void Home()
    {

        LevelController.Instance.LoadMainMenu(MainMenuPanel.tracks);
    }
}
