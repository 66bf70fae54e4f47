using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The title scene's panels: main, garage and tracks, one shown at a time, plus the load screen
/// shown while a race loads. Going back returns to the panels opened before, newest first.
/// </summary>
public class MainMenu : MonoBehaviour
{
    private static MainMenu instance;

    [SerializeField] GameObject mainPanel, garagePanel, tracksPanel, loadScreen;

    private MainMenuPanel currentPanel = MainMenuPanel.main;
    private List<MainMenuPanel> previousPanels = new List<MainMenuPanel>();

    /// <summary>
    /// The title scene's menu while that scene is up, else null.
    /// </summary>
    public static MainMenu Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MainMenu>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        // The scene opens on the main panel; LevelController may open another right after.
        ShowPanel(MainMenuPanel.main);
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// For buttons: the panel's MainMenuPanel number.
    /// </summary>
    public void OpenPanel(int panel)
    {
        UIAudio.Instance.PlayForwardAudio();
        OpenPanel((MainMenuPanel)panel);
    }

    public void OpenPanel(MainMenuPanel panel)
    {
        if (panel == currentPanel)
        {
            return;
        }
        previousPanels.Add(currentPanel);
        ShowPanel(panel);
    }

    /// <summary>
    /// Back to the panel before; with none left, to the main panel.
    /// </summary>
    public void GoToPreviousMenu()
    {
        UIAudio.Instance.PlayBackwardAudio();
        if (previousPanels.Count > 0)
        {
            MainMenuPanel panel = previousPanels[previousPanels.Count - 1];
            previousPanels.RemoveAt(previousPanels.Count - 1);
            ShowPanel(panel);
        }
        else if (currentPanel != MainMenuPanel.main)
        {
            ShowPanel(MainMenuPanel.main);
        }
    }

    public void SwitchToLoadScreen()
    {
        mainPanel.SetActive(false);
        garagePanel.SetActive(false);
        tracksPanel.SetActive(false);
        loadScreen.SetActive(true);
    }

    private void ShowPanel(MainMenuPanel panel)
    {
        currentPanel = panel;
        loadScreen.SetActive(false);
        mainPanel.SetActive(panel == MainMenuPanel.main);
        garagePanel.SetActive(panel == MainMenuPanel.garage);
        tracksPanel.SetActive(panel == MainMenuPanel.tracks);
    }
}
