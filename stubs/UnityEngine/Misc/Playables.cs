// Stand-in for UnityEngine.Playables: a PlayableDirector that only keeps time. Nothing is animated.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    public class PlayableDirector : Behaviour
    {
        public bool playOnAwake = true;
        /// <summary>Manual: only a script moves the clock (setting time).</summary>
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;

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
            if (state == PlayState.Playing && timeUpdateMode != DirectorUpdateMode.Manual)
                time = System.Math.Min(time + (timeUpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime), duration);
        }

        public void Play() { state = PlayState.Playing; }

        public void Stop()
        {
            state = PlayState.Paused;
            time = 0;
        }
    }
}
