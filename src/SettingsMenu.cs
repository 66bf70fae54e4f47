/*
 * Backs the settings screen buttons, most of which play the forward UI sound before acting. Mute
 * toggles AudioListener.pause, contact builds an email with version and device details, and
 * several actions open external pages. Restore reruns purchase setup, and GDPR shows the consent
 * form.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{

    [SerializeField] private Text versionText;

    public void Mute()
    {
        UIAudio.Instance.PlayForwardAudio();

        // This is the global audio pause, separate from the per-channel saved settings that
        // MuteButton changes.
        AudioListener.pause = !AudioListener.pause;
    }

    void OnEnable()
    {
        versionText.text = "V: " + Application.version;
    }

    public void ContactUs()
    {
        UIAudio.Instance.PlayForwardAudio();
        string toEmail = "support@racingstudio.example";

        // The subject carries the product name and version.
        string subject = Application.productName + " V:" + Application.version;
        // The body holds the OS, device model, GPU vendor and GPU name, one bracketed line each.
        string device = "[OS: " + SystemInfo.operatingSystem + "]" + "\n" +
                        "[Model: " + SystemInfo.deviceModel + "]" + "\n" +
                        "[System: " + SystemInfo.graphicsDeviceVendor + "]" + "\n" +
                        "[GPU: " + SystemInfo.graphicsDeviceName + "]\n\n";
        Utilities.SendEmail(toEmail, subject, device);
    }

    public void OpenGumDropGames()
    {
        UIAudio.Instance.PlayForwardAudio();
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Racing+Studio");
    }

    public void TermsAndConditions()
    {
        UIAudio.Instance.PlayForwardAudio();
        Application.OpenURL("https://racingstudio.example/terms.html");
    }

    public void PrivacyPolicy()
    {
        UIAudio.Instance.PlayForwardAudio();
        Application.OpenURL("https://racingstudio.example/privacy.html");
    }

    public void RestorePurchases()
    {
        UIAudio.Instance.PlayForwardAudio();
        // Restoring is done by running IAPContainer's purchase setup again.
        IAPContainer.Instance.SetUpPurchases();
    }

    public void GDPR()
    {
        PluginInterface.AdmobConsentInstance.ShowConsentForm();
    }
}
