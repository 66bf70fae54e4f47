using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded videos. A finished Stars video gives the player one advert star and offers another.
/// </summary>
public class VideoAdManager : Singleton<VideoAdManager>
{
    public enum AdType
    {
        Stars
    }

    [SerializeField] bool testMode = false;

    private GameDataController dataController { get { return GameDataController.Instance; } }

    private void Awake()
    {
        // Kept from the start: consent can reach this object before its first frame.
        DontDestroyOnLoad(gameObject);
    }

    public override void Create()
    {
        if (created)
        {
            return;
        }

        base.Create();

        SetConsent();
        Advertisement.Initialize(PluginInterface.GetKey("UnityAds/AndroidGameId"), testMode);
    }

    public void ShowRewardedAd(AdType type)
    {
        // A button can ask before Start has run, so the network is set up here at the latest.
        Create();

        if (Advertisement.IsReady(GameDataController.VideoId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = result => HandleShowResult(result, type);
            Advertisement.Show(GameDataController.VideoId, options);
        }
        else
        {
            ShowPopUp(PopUp.NoAd);
        }
    }

    private void HandleShowResult(ShowResult result, AdType type)
    {
        Debug.Log("rewarded video result: " + result);
        // Skipped or failed videos give nothing.
        if (result != ShowResult.Finished)
        {
            return;
        }

        switch (type)
        {
            case AdType.Stars:
                dataController.AddToAdvertStars();
                dataController.SaveData();
                ShowPopUp(PopUp.WatchedAd);
                break;
        }
    }

    private void ShowPopUp(PopUp popUp)
    {
        if (PopUpManager.Instance != null)
        {
            PopUpManager.Instance.ShowPopUp(popUp);
        }
    }

    /// <summary>
    /// Passes the player's ad consent on to the video network.
    /// </summary>
    public void SetConsent()
    {
        MetaData gdprMetaData = new MetaData("gdpr");
        gdprMetaData.Set("consent", PluginInterface.AdMobConsent.Consent ? "true" : "false");
        Advertisement.SetMetaData(gdprMetaData);
    }
}
