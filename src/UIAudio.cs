using UnityEngine;

/// <summary>
/// Menu and race feedback sounds, played on one SFX AudioSource. The object sits in the title
/// scene and is kept across scenes; a copy arriving with a later load removes itself.
/// </summary>
public class UIAudio : MonoBehaviour
{
    private static UIAudio instance;

    [SerializeField] AudioSource source;
    [SerializeField] AudioClip forwardClip, backwardClip, checkpointClip, starClip;

    public static UIAudio Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIAudio>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            //destroy duplicates
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayForwardAudio()
    {
        Play(forwardClip);
    }

    public void PlayBackwardAudio()
    {
        Play(backwardClip);
    }

    public void PlayerCheckpointAudio()
    {
        Play(checkpointClip);
    }

    public void PlayStarSound()
    {
        Play(starClip);
    }

    private void Play(AudioClip clip)
    {
        // A missing source or clip stays silent rather than stopping the caller.
        if (source != null && clip != null)
        {
            source.PlayOneShot(clip);
        }
    }
}
