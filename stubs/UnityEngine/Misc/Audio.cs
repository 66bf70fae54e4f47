// Stand-in for UnityEngine audio: AudioSource, AudioClip and AudioListener. Nothing is heard;
// a source counts what it was asked to play.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        /// <summary>Host/test hook: how many PlayOneShot calls this source had, and the last clip.</summary>
        public int PlayOneShotCount { get; private set; }
        public AudioClip LastOneShot { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            PlayOneShotCount++;
            LastOneShot = clip;
        }

        private void OnEnable() { if (playOnAwake) Play(); }
        private void OnDisable() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }
}
