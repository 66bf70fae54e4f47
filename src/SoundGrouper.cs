using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mutes the music and SFX groups of AudioSources. The object sits in the title scene and is kept
/// across scenes; a copy arriving with a later load removes itself.
/// </summary>
public class SoundGrouper : MonoBehaviour
{
    private static SoundGrouper instance;

    [SerializeField] List<AudioSource> musicSources = new List<AudioSource>();
    [SerializeField] List<AudioSource> sfxSources = new List<AudioSource>();

    public static SoundGrouper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundGrouper>();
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

    public void MuteMusic(bool mute)
    {
        SetMute(musicSources, mute);
    }

    public void MuteSFX(bool mute)
    {
        SetMute(sfxSources, mute);
    }

    private void SetMute(List<AudioSource> sources, bool mute)
    {
        foreach (AudioSource source in sources)
        {
            if (source != null)
            {
                source.mute = mute;
            }
        }
    }
}
