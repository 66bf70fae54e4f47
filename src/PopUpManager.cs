/*
 * Keeps one persistent instance that maps each popup GameObject to the PopUp value parsed from the
 * object's name. ShowPopUp allows only one popup at a time: it returns null while any registered
 * popup is active, and otherwise enables the requested one and returns its MsgBoxPopUp. The canvas
 * camera is set to Camera.main after level loads and on every show, so the canvas follows the
 * current scene's main camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Manages easy access and activation of popups within the game
/// </summary>
public class PopUpManager : MonoBehaviour
{
    private static PopUpManager instance;
    private Canvas _canvas;

    [SerializeField]
    private List<GameObject> popUps = new List<GameObject>();

    private Dictionary<PopUp, GameObject> popUpDictionary = new Dictionary<PopUp, GameObject>();

    public static PopUpManager Instance
    {
        get { return instance; }
    }


    private void Awake()
    {
        // A second copy, for example from reloading the scene that contains it, destroys itself so
        // that Instance keeps pointing at the first.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        DontDestroyOnLoad(gameObject);

        _canvas = GetComponent<Canvas>();

        SetUpPopUps();
    }

    private void SetUpPopUps()
    {
        foreach (GameObject popUp in popUps)
        {
            // A placeholder: the value is replaced by the parse, or the entry is skipped.
            PopUp pu = PopUp.BuyTracks;

            try
            {
                // Names that match no PopUp member make Enum.Parse throw and are left out of the
                // dictionary; with duplicate names only the first is kept. DisableAll still
                // deactivates unregistered objects, because it walks the list.
                pu = (PopUp)Enum.Parse(typeof(PopUp), popUp.name);
            }
            catch (Exception)
            {
                continue;
            }


            if (!popUpDictionary.ContainsKey(pu))
                popUpDictionary.Add(pu, popUp);
        }

        
    }

    private void OnLevelWasLoaded(int level)
    {
        if (instance == this)
            _canvas.worldCamera = Camera.main;
    }

    public void DisableAll()
    {
        foreach (GameObject popUp in popUps)
        {
            popUp.SetActive(false);
        }
    }

    private void Start()
    {
        // All popups start hidden.
        DisableAll();
    }

    public int IsPopUpShowing()
    {
        foreach(KeyValuePair<PopUp, GameObject> p in popUpDictionary)
        {
            // Returns the enum value of the first active popup found, or -1 when none is showing;
            // if several are active, dictionary order decides which is returned.
            if (p.Value.activeSelf)
                return (int)p.Key;
        }

        return -1;
    }

    /// <summary>
    /// Show a popup, will not show if another popup is showing
    /// </summary>
    public MsgBoxPopUp ShowPopUp(PopUp p)
    {
        Debug.Log("showing pop up: " + p.ToString());
        _canvas.worldCamera = Camera.main;

        if (popUpDictionary.ContainsKey(p))
        {
            Debug.Log("pop up exists: " + p.ToString());
            //if a popup is open
            foreach (KeyValuePair<PopUp, GameObject> kv in popUpDictionary)
            {   
                if (kv.Value.activeSelf)
                {
                    Debug.Log("a pop up was active, returning");
                    return null;
                }
            }

            Debug.Log("setting pop up: "+ p.ToString() +" to active");
            popUpDictionary[p].SetActive(true);

             // Gives null if the object has no MsgBoxPopUp component.
             return popUpDictionary[p].GetComponent<MsgBoxPopUp>();
        }

        return null;
    }
}
