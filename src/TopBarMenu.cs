using ControlFreak2;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A top bar with a title, a settings button and a back button. Back (or Escape) closes settings
/// when they are open, else goes back a step.
/// </summary>
public class TopBarMenu : MonoBehaviour
{
    [SerializeField] protected Text topTitle;
    [SerializeField] protected GameObject settingsPanel;

    [SerializeField] protected string settingsTitle = "SETTINGS";

    public void OpenSettings()
    {
        UIAudio.Instance.PlayForwardAudio();
        settingsPanel.SetActive(true);
        ChangeTopTitle(settingsTitle);
    }

    public void Back()
    {
        if (settingsPanel.activeSelf)
        {
            SettingsBack();
        }
        else
        {
            GeneralBack();
        }
    }

    public void ChangeTopTitle(string title)
    {
        topTitle.text = title;
    }

    protected virtual void SettingsBack()
    {
        settingsPanel.SetActive(false);
    }

    /// <summary>
    /// Outside the title scene's menus, going back means going home.
    /// </summary>
    protected virtual void GeneralBack()
    {
        UIAudio.Instance.PlayBackwardAudio();
        LevelController.Instance.LoadMainMenu(MainMenuPanel.main);
    }

    protected virtual void Update()
    {
        if (CF2Input.GetKeyDown(KeyCode.Escape))
        {
            Back();
        }
    }
}
