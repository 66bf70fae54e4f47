/*
 * Shows a track's best lap and three star thresholds, lighting each star whose time the best lap
 * meets or beats. UpdateTrackData sets this immediately, while AnimateStarChange runs a coroutine
 * that fades in, one after another, each star newly earned between the old and new best lap.
 * Update drives a shared 0 to 1 pulse value that each PulseStar coroutine reads to scale its star
 * between 0.9 and 1.1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TrackStarsPanel : MonoBehaviour
{
    [SerializeField] private Star tripleStar;
    [SerializeField] private Star doubleStar;
    [SerializeField] private Star singleStar;
    [SerializeField] private Text bestLapText;
    private bool pulseUp;
    private float tPulse;
    
    Color disableColor = new Color(.5f, .5f, .5f);
    Color enableColor = new Color(1, 1, 1);

    private GameDataController dataController { get { return GameDataController.Instance; } }
    private LevelController lController { get { return LevelController.Instance; } }

	// Use this for initialization
	public void OnEnable () 
    {        
        // Only in the scene named TitleScene, and only once a map is selected, does the panel fill
        // itself from the saved last track; elsewhere callers such as MapSelectionMenu supply the
        // data.
        if (lController.SelectedMap != null)
        {
            Scene scene = SceneManager.GetActiveScene();

            if (scene.name == "TitleScene")
            {
                UpdateTrackData(dataController.GetBestLap(dataController.save.lastTrackID), dataController.Tracks[dataController.save.lastTrackID]);
            }
        }
	}

    void Update()
    {
        // tPulse moves one unit per real second, clamped to 0..1, and reverses at each end, so a
        // full cycle takes about two seconds. It keeps running while Time.timeScale is 0.
        tPulse = Mathf.Clamp01(tPulse + (pulseUp ? -1 : 1) * Time.unscaledDeltaTime);
        
        if(tPulse == 1 || tPulse == 0)
        {
            pulseUp = !pulseUp;
        }
    }

    public void UpdateTrackData(float bestLap, GameSerialization.Track t)
    {
        UpdateBestLapText(bestLap);
        UpdateStar(bestLap, t.singleStar, singleStar);
        UpdateStar(bestLap, t.doubleStar, doubleStar);
        UpdateStar(bestLap, t.tripleStar, tripleStar);
    }

    private void UpdateBestLapText(float bestLap)
    {
        // A negative best lap means none is recorded and shows N/A.
        bestLapText.text = "BEST LAP: " + (bestLap < 0 ? "N/A" : Utilities.floatToTimeString(bestLap));
    }

    private void UpdateStar(float bestLap, float starTime, Star star)
    {
        star.starTime = starTime;
        star.starText.text = Utilities.floatToTimeString(starTime);

        // A star is lit when the best lap is non-negative and at most its threshold. For example,
        // a best lap of 62.0 stays grey against a 60.0 threshold but lights against 65.0.
        Color newTxtCol = bestLap < 0 || bestLap > starTime ? disableColor : enableColor;
        star.starText.color = newTxtCol;
        // The alpha is chosen from the text colour just set, so the image is transparent exactly
        // when the text is grey.
        star.starImage.color = new Color(1, 1, 1, star.starText.color == disableColor ? 0 : 1);
    }

    public void AnimateStarChange(float _oldLap)
    {  
        // The new best is read from save.lastTrackID, so that must already name the track just
        // raced.
        float newLap = dataController.GetBestLap(dataController.save.lastTrackID);

        AnimateStarData aData = new AnimateStarData()
        {
            stars = new Star[3],
            newLap = newLap,
            oldLap = _oldLap 
        };

        aData.stars[0] = singleStar;
        aData.stars[1] = doubleStar;
        aData.stars[2] = tripleStar;

        StartCoroutine("AnimateUnlockStar", aData);

        // A negative old lap means none was recorded, and swapping in float.MaxValue lets
        // Mathf.Min pick the new lap (old -1, new 58.3 shows 58.3). aData already holds the
        // original value, so this only affects the text.
        if (_oldLap < 0)
        {
            _oldLap = float.MaxValue;
        }

        UpdateBestLapText( Mathf.Min(newLap, _oldLap));
    }

    IEnumerator PulseStar(Image star)
    {
        float lowScale = .9f;
        float highScale = 1.1f;

        // Loops until Unity stops this component's coroutines, for example when the object is
        // deactivated.
        while (true)
        {
            // Reading the shared tPulse keeps all pulsing stars in step.
            float lerpVal = Utilities.SmootherStep(lowScale, highScale, tPulse);

            star.transform.localScale = new Vector3(lerpVal, lerpVal, lerpVal);


            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Inspector-set label and image for one star; UpdateStar overwrites starTime.
    /// </summary>
    [System.Serializable]
    private class Star
    {
        public float starTime;
        public Text starText;
        public Image starImage;
    }

    private class AnimateStarData
    {
        public float oldLap;
        public float newLap;
        public Star[] stars;
    }

    IEnumerator AnimateUnlockStar(AnimateStarData animData)
    { 
        foreach (Star star in animData.stars)
        {
            // Skips a star the old lap already earned (positive and within threshold) or one the
            // new lap misses. With thresholds 70, 60 and 50, an old lap of 65 and a new one of 55
            // animate only the 60 star.
            if ((animData.oldLap <= star.starTime && animData.oldLap > 0) || animData.newLap > star.starTime)
            {
                continue;
            }
            StartCoroutine("PulseStar", star.starImage);

            // The fade starts from the unlit look that UpdateStar gives: grey text and a
            // transparent image.
            Color starInitColor = new Color(.5f, .5f, .5f, 1);
            Color startInitImg = new Color(1, 1, 1, 0);

            Color OriginalText = starInitColor;
            float OriginalStar = startInitImg.a;

            float tPassed = 0;

            UIAudio.Instance.PlayStarSound();
            while (tPassed < 1)
            {
                // The factor 3 makes each fade last about a third of a real second, independent of
                // the time scale.
                tPassed += Time.unscaledDeltaTime * 3;
                float newAlpha = Utilities.SmootherStep(OriginalText.r, 1, tPassed);
                starInitColor = new Color(newAlpha, newAlpha, newAlpha, 1);

                newAlpha = Utilities.SmootherStep(OriginalStar, 1, tPassed);
                startInitImg = new Color(startInitImg.r, startInitImg.g, startInitImg.b, newAlpha);

                star.starText.color = starInitColor;
                star.starImage.color = startInitImg;


                yield return new WaitForEndOfFrame();
            }

            // A half-second real-time gap separates successive star unlocks.
            yield return new WaitForSecondsRealtime(.5f);
        }
    }
}
