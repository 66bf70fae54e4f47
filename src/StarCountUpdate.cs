/*
 * Mirrors the current star total into the Text on the same object. It updates once in Awake and
 * again on every OnGUI call, of which Unity makes one or more per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCountUpdate : MonoBehaviour {

    private Text text;
    private GameDataController dataController { get { return GameDataController.Instance; } }

	// Use this for initialization
	void Awake () 
    {
        text = GetComponent<Text>();

        RefreshUI();
	}

    void OnGUI()
    {
        RefreshUI();
    }

    private void RefreshUI()
    {
        text.text = dataController.Stars.ToString();
    }
}
