/*
 * Records the player's ad consent choice through PluginInterface.AdmobConsentInstance. It exposes
 * whether the popup is enabled through the static OPEN, and it closes itself when the scene named
 * ModularRaceTrack loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GDPRPopUp : MsgBoxPopUp
{
    public static bool OPEN
    {
        get { return Open; }
    }

    static bool Open = false;    

    protected override void Awake()
    {
        base.Awake();

        SceneManager.sceneLoaded += SceneLoaded;
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if(scene.name == "ModularRaceTrack")
        {
            OnExit();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Open is static, so it reflects whichever instance was most recently enabled or disabled.
        Open = true;
    }

    protected void OnDisable()
    {
        Open = false;
    }

    protected override void OnNo()
    {
        PluginInterface.AdmobConsentInstance.SetConsent(false);

        base.OnNo();
    }

    protected override void OnYes()
    {
        PluginInterface.AdmobConsentInstance.SetConsent(true);

        base.OnYes();
    }
}
