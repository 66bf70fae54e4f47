/*
 * Asks whether the player enjoys the game. Yes chains into the rate popup, no records that rating
 * was asked, and once that flag is set the popup closes itself whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnjoyPopUp : MsgBoxPopUp
{
    protected override void OnEnable()
    {
        if(dataController.save.askedRate)
        {
            gameObject.SetActive(false);

            return;
        }

        base.OnEnable();

        if (title != null)
        {
            title.text = "Are you enjoying "+ Application.productName + "?";
        }

        Debug.Log("enjoy pop up enabled");
    }

    protected override void OnYes()
    {
        Debug.Log("enjoy on yes");

        base.OnYes();

        // This runs after base.OnYes has deactivated this popup, which matters because ShowPopUp
        // refuses while any popup is active.
        msgBoxManager.ShowPopUp(PopUp.Rate);
    }

    protected override void OnNo()
    {
        Debug.Log("enjoy on no");

        base.OnNo();

        dataController.save.askedRate = true;

        dataController.SaveData();
    }
}
