/*
 * Two display helpers. TimeSpriteBob keeps a sprite turned toward the Cinemachine camera while a
 * coroutine moves it up and down around its start height. TimeToAddText lifts a label upward while
 * fading every child graphic, and destroys itself after one second of unscaled time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TimeSpriteBob : MonoBehaviour
{
    Vector3 startPos;
    Transform mainCam;

    [SerializeField] float bobSeconds = 2f;
    [SerializeField] float distance = 2f;

    /// <summary>
    /// Starting at 0.5 puts the bob mid-sweep. Each frame moves t by deltaTime / bobSeconds, so
    /// with bobSeconds 2 one sweep from 0 to 1 takes 2 seconds.
    /// </summary>
    float t = 0.5f;

    void Start() {
        startPos = transform.position;
        mainCam = FindObjectOfType<Cinemachine.CinemachineBrain>().transform;
        StartCoroutine("Bob");
    }

    void Update() {
        transform.LookAt(mainCam);
    }
    IEnumerator Bob() {
        bool bobDirection = false;
        while (true) {
            float timeToAdd = Time.deltaTime / bobSeconds;

            Vector3 position = startPos;

            t += bobDirection ? timeToAdd : -timeToAdd;

            // Overshooting either end reverses the direction, and the clamp below pulls t back
            // inside 0..1.
            if (t > 1f || t < 0f) {
                bobDirection = !bobDirection;
            }
            t = Mathf.Clamp01(t);
            position.y += Utilities.SmootherStep(-distance, distance, t);
            transform.position = position;

            yield return new WaitForEndOfFrame();
        }
    }
}
public class TimeToAddText : MonoBehaviour
{
    float t = 0f;

    MaskableGraphic[] graphics;
    Text text;
    Vector3 startPos;

    [SerializeField] float distanceToFloat = 3f;
    [SerializeField] float timeTillDestroy = 3f;
    void Awake() {
        text = GetComponentInChildren<Text>();
    }
    void Start() {
        graphics = GetComponentsInChildren<MaskableGraphic>();
        startPos = transform.position;
    }

    void Update() {
        // Unscaled time keeps the fade at normal pace while Time.timeScale is lowered.
        if (t < 1)
            t += Time.unscaledDeltaTime;
        else {
            Destroy(gameObject);
            return;
        }

        t = Mathf.Clamp01(t);
        foreach (MaskableGraphic mg in graphics) {
            Color c = mg.color;
            c.a = 1 - t;
            mg.color = c;
        }

        // At t 0.5 with distanceToFloat 3, the label sits 1.5 units above its start at alpha 0.5.
        transform.position = startPos + (Vector3.up * distanceToFloat) * t;
    }
    public void TimeText(string txt) {
        text.text = txt;
    }
}
