/*
 * A toggle for either music or sound effects, chosen by the serialized music flag. Mute asks
 * GameDataController to flip the matching setting, then UpdateTitle rereads the saved flag to set
 * the label and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour {

    [SerializeField]
    private Text title;
    [SerializeField]
    private Image muteImage;
    [Header("Sprite sources")]
    [SerializeField]
    private Sprite mute;
    [SerializeField]
    private Sprite unmute;
    [SerializeField]
    private bool music;    

    private GameDataController dataController { get { return GameDataController.Instance; } }


	// Use this for initialization
	public void OnEnable () 
    {
        // Refreshed on each enable so that changes made elsewhere show up.
        UpdateTitle();
	}

    private void UpdateTitle()
    {
        if (music == true)
        {
            
            title.text = dataController.save.muteMusic ? "MUSIC OFF" : "MUSIC ON";
            // While the setting is muted the icon uses the unmute sprite, and the other way round.
            muteImage.sprite = dataController.save.muteMusic ? unmute : mute;
        }
        else
        {
            title.text = dataController.save.muteSFX ? "SFX OFF" : "SFX ON";
            muteImage.sprite = dataController.save.muteSFX ? unmute : mute;
        }


    }

    public void Mute()
    {
        if (music == true)
        {
            dataController.UpdateMusicMute();
        }
        else
        {
            dataController.UpdateSFXMute();
        }

        UpdateTitle();
    }


}
