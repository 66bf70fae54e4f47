// Stand-in for part of the Unity engine: UnityEngine.Application and NetworkReachability.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>Environment variable GAME_PERSISTENT_DATA_PATH, else ~/.local/share/RacingGame; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", "RacingGame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string productName { get { return "Racing Game"; } }

        public static string version { get { return "1.0.0"; } }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>From EngineHost.Online (offline by default).</summary>
        public static NetworkReachability internetReachability
        {
            get { return EngineHost.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>The operating system would open the address; here it is printed.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }
}
