/*
 * Turns the generic message box into an offer to buy all tracks. It uses the third entry of
 * IAPContainer.Instance.IAPAllTracks for the purchase check, the yes button's price and the SKU it
 * requests on yes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BuyTracksPopUp : MsgBoxPopUp
{
    [SerializeField] private string endPanelBody;
    [SerializeField] private string endPanelTitle;

    protected override void OnEnable()
    {
        // If that entry is already bought, the popup deactivates inside OnEnable and returns
        // before any text is set, so the offer never appears.
        if(IAPContainer.Instance.IAPAllTracks[2].HasBeenPurchased())
        {
            gameObject.SetActive(false);
            return;
        }

        base.OnEnable();

        Scene scene = SceneManager.GetActiveScene();

        // The scene named FinishedTrack gets its own title and body; every other scene uses the
        // base strings again.
        if (scene.name == "FinishedTrack")
        {
            title.text = endPanelTitle;
            body.text = endPanelBody;
        }
        else
        {
            title.text = titleString;
            body.text = bodyString;
        }

        if (yesButton != null)
            yesButton.GetComponentInChildren<Text>().text = "BUY ALL " + IAPContainer.Instance.IAPAllTracks[2].price;

    }

    protected override void OnYes()
    {
        var purchasekey = IAPContainer.Instance.IAPAllTracks[2].androidSKU;


        IAPContainer.Instance.RequestPurchase(purchasekey);
        

        base.OnYes();
    }
}
