/*
 * Prompts for a store rating once. Either answer sets askedRate and saves, and yes also opens the
 * store rating page; after that the popup closes itself whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePopUp : MsgBoxPopUp
{
    protected override void OnEnable()
    {
        if (dataController.save.askedRate)
        {
            gameObject.SetActive(false);

            return;
        }

        base.OnEnable();
    }

    protected override void OnYes()
    {
        base.OnYes();

        dataController.save.askedRate = true;

        dataController.SaveData();

        PluginInterface.NativeInstance.OpenStoreToRate();
    }

    protected override void OnNo()
    {
        base.OnNo();

        dataController.save.askedRate = true;

        dataController.SaveData();
    }
}
