/*
 * A popup whose yes button closes it and then plays another rewarded Stars ad; SetActive lets
 * other code show or hide it directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchedAdPopUp : MsgBoxPopUp
{
    protected override void OnYes()
    {
        base.OnYes();

        var AdManager = Singleton<VideoAdManager>.Instance;

        AdManager.ShowRewardedAd(VideoAdManager.AdType.Stars);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

     
}
