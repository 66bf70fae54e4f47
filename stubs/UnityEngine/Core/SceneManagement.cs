// Stand-in for part of the Unity engine: UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode).
// Scenes are built by builders that the host registers (EngineHost.RegisterScene); the build index is
// the registration order.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name { get { return m_Name ?? ""; } }

        /// <summary>-1 before any scene is loaded.</summary>
        public int buildIndex { get { return m_Name == null ? -1 : m_BuildIndex; } }
    }

    public static class SceneManager
    {
        static readonly List<string> sceneNames = new List<string>();
        static readonly List<Action> builders = new List<Action>();
        static Scene activeScene;
        static string pendingLoad;

        /// <summary>Raised after a scene is built (the delegate type stands in for UnityAction&lt;Scene, LoadSceneMode&gt;).</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return activeScene;
        }

        /// <summary>Loads the scene at the end of the frame, replacing the current one.</summary>
        public static void LoadScene(string sceneName)
        {
            if (sceneNames.IndexOf(sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingLoad = sceneName;
        }

        internal static void Register(string name, Action build)
        {
            int index = sceneNames.IndexOf(name);
            if (index >= 0)
            {
                builders[index] = build;
                return;
            }
            sceneNames.Add(name);
            builders.Add(build);
        }

        internal static void ProcessPendingLoad()
        {
            if (pendingLoad == null)
                return;
            string name = pendingLoad;
            pendingLoad = null;
            LoadNow(sceneNames.IndexOf(name));
        }

        /// <summary>
        /// Destroys the roots not kept by DontDestroyOnLoad, makes the scene active, builds it,
        /// carries out the destroys asked meanwhile, then raises sceneLoaded and sends OnLevelWasLoaded(buildIndex).
        /// </summary>
        internal static void LoadNow(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= sceneNames.Count)
            {
                Debug.LogError("No scene with build index " + buildIndex);
                return;
            }
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.m_Parent, null) && go.kind == SceneKind.Scene)
                    Engine.DestroyNow(go);
            }

            activeScene = new Scene(sceneNames[buildIndex], buildIndex);
            builders[buildIndex]?.Invoke();
            // Objects that destroyed themselves while loading (e.g. duplicates of kept singletons) go now,
            // before they get a Start or a load message.
            Engine.ProcessDestroys();

            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
            foreach (Behaviour b in Engine.behaviours.ToArray())
            {
                if (b.enableCalled && !b.destroyed)
                    Engine.Send(b, "OnLevelWasLoaded", buildIndex);
            }
        }

        internal static void Reset()
        {
            sceneNames.Clear();
            builders.Clear();
            activeScene = default(Scene);
            pendingLoad = null;
            sceneLoaded = null;
        }
    }
}
