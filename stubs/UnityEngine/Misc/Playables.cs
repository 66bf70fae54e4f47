// Stand-in for UnityEngine.Playables: a PlayableDirector that only keeps time. Nothing is animated.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public bool playOnAwake = true;

        /// <summary>Length of the timeline in seconds; set by the host.</summary>
        public double duration { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        /// <summary>Plays from the start when enabled with playOnAwake.</summary>
        private void OnEnable()
        {
            if (playOnAwake)
            {
                time = 0;
                state = PlayState.Playing;
            }
        }

        private void OnDisable() { state = PlayState.Paused; }

        /// <summary>Scaled time advances the clock; it holds at duration and keeps Playing.</summary>
        private void Update()
        {
            if (state == PlayState.Playing)
                time = System.Math.Min(time + Time.deltaTime, duration);
        }

        public void Play() { state = PlayState.Playing; }

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0;
        }
    }
}
