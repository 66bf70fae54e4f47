/*
 * Adapts the shared top bar to the main menu. Settings back plays a sound and retitles the bar
 * HOME, general back steps to the previous menu, and the base Update runs only while
 * MainMenu.Instance exists.
 */
using UnityEngine;

public class TopBarMainMenu : TopBarMenu
{
    private MainMenu mainMenu { get { return MainMenu.Instance; } }
    private UIAudio uiAudio { get { return UIAudio.Instance; } }

    protected override void SettingsBack()
    {
        uiAudio.PlayBackwardAudio();

        base.SettingsBack();

        ChangeTopTitle("HOME");
    }

    protected override void GeneralBack()
    {
        mainMenu.GoToPreviousMenu();
    }

    protected override void Update()
    {
        if (mainMenu != null)
            base.Update();
    }

}
