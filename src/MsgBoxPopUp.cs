/*
 * Base for the game's modal popups. Awake wires whichever buttons are assigned to the overridable
 * OnYes, OnNo and OnExit, each of which plays a UI sound and deactivates the object. OnEnable
 * resets the title and body to the serialized strings each time the popup is shown. Subclasses
 * override these hooks and mostly call the base version, and SetTitle and SetDescription let
 * callers replace the text after enabling.
 */
using UnityEngine;
using UnityEngine.UI;

public class MsgBoxPopUp : MonoBehaviour
{
    [SerializeField]
    protected Button yesButton;
    [SerializeField]
    protected Button noButton;
    [SerializeField]
    protected Button exitButton;
    [SerializeField]
    protected Text body;
    [SerializeField]
    protected Text title;
    [SerializeField]
    protected string bodyString;
    [SerializeField]
    protected string titleString;

    //Getters
    protected PopUpManager msgBoxManager { get { return PopUpManager.Instance; } }
    protected GameDataController dataController { get { return GameDataController.Instance; } }

    protected virtual void Awake()
    {

        // Each button is optional; a null one is left unwired.
        if (yesButton != null)
            yesButton.onClick.AddListener(OnYes);

        if (noButton != null)
            noButton.onClick.AddListener(OnNo);

        if (exitButton != null)
        {
            exitButton.onClick.AddListener(OnExit);
        }
    }

    protected virtual void OnEnable()
    {
        if (body != null)
            body.text = bodyString;

        if (title != null)
        {
            title.text = titleString;
        }
    }

    protected virtual void OnYes()
    {
        UIAudio.Instance.PlayForwardAudio();

        gameObject.SetActive(false);
    }

    protected virtual void OnNo()
    {
        UIAudio.Instance.PlayBackwardAudio();

        gameObject.SetActive(false);
    }

    protected virtual void OnExit()
	{
        UIAudio.Instance.PlayBackwardAudio();
        
		gameObject.SetActive(false);
	}

    public void SetTitle(string txt)
    {
        title.text = txt;
    }

    public void SetDescription(string txt)
    {
        body.text = txt;
    }
}
