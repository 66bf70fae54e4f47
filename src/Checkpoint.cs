/*
 * Marks one node of a track's checkpoint chain. TrackProgressManager.SetTrack fills in its order
 * and distances, and whether the level runs flipped decides which time bonus it uses. When that
 * bonus is positive, Awake spawns a time point and a time icon under the parent, and ReachedPoint
 * later plays the checkpoint sound and removes the icon.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    MeshRenderer meshRenderer;
    public int orderVal;
    [SerializeField] float distanceFromLastNode;
    [SerializeField] float distanceFromStart;
    public float DistanceFromLastNode { get { return distanceFromLastNode; } }
    public float DistanceFromStart { get { return distanceFromStart; } }

    public void SetDistanceFromStart(float val) { distanceFromStart = val; }
    public void SetDistanceFromLastNode(float val) { distanceFromLastNode = val; }

    bool flipped;
    [SerializeField] float timeToAdd;
    [SerializeField] float timeToAddFlipped;

    Transform timepoint;
    Transform timeSprite;

    LevelController lController { get { return LevelController.Instance; } }

    bool enabled;

    string timeTrialPrefab = "Prefabs/Tracking System/TimePoint";
    string timeSpritePrefab = "Prefabs/Tracking System/TimeIcon";

    public float reverseAddTime { get { return timeToAddFlipped; } }
    public float addTime { get { return timeToAdd; } }

    /// <summary>
    /// With timeToAdd 5 and timeToAddFlipped 0, a flipped run gets no bonus here, and Awake spawns
    /// neither prefab.
    /// </summary>
    public float TimeToAdd { get { return flipped ? timeToAddFlipped : timeToAdd; } }

    void GetNullFields() {
        flipped = lController.Flipped;
    }
    void Awake() {
        
        //Destroy these as im using them to address the level holders
        Destroy(transform.parent.GetComponent<MeshRenderer>());
        Destroy(transform.parent.GetComponent<MeshFilter>());
        
        // Has to come before the TimeToAdd test below, because that property reads flipped.
        GetNullFields();

        if (TimeToAdd > 0) {
            timepoint = ((GameObject)Instantiate(Resources.Load(timeTrialPrefab), transform.parent)).transform;
            timeSprite = ((GameObject)Instantiate(Resources.Load(timeSpritePrefab), transform.parent)).transform;
        }
    }
    public void ReachedPoint()
    {
        // Only checkpoints that spawned an icon play audio here.
        if (timeSprite != null)
        {
            //play audio for time checkpoints
            UIAudio.Instance.PlayerCheckpointAudio();
            Destroy(timeSprite.gameObject);
        }
    }
}
