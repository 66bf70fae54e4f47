// Stand-in for part of the Unity engine: the host-facing side of the engine (not Unity API). The host
// (example/ or a test) registers scenes and assets, builds prefab templates, and runs the frame loop.
using System;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static bool? s_Online;
        // Scaled time not yet covered by FixedUpdate steps.
        static double s_FixedAccumulator;

        /// <summary>Registers a scene's builder; the build index is the registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.Register(name, build);
        }

        /// <summary>Registers an asset for Resources.Load under its path without extension.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        /// <summary>
        /// A prefab template root: in no scene, never awakes, never found by FindObjectOfType, survives scene
        /// loads. Parent its children to it before adding their components. Instantiate copies are normal
        /// scene objects (activeSelf as the template's).
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.kind = SceneKind.Template;
            Engine.Refresh(go);
            return go;
        }

        /// <summary>Loads build index 0 at once, as at application start.</summary>
        public static void LoadFirstScene()
        {
            SceneManager.LoadNow(0);
        }

        /// <summary>
        /// One frame of 1/60 s unscaled: Start for new behaviours, FixedUpdate steps (each followed by the
        /// physics step), Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, destroys, a pending
        /// scene load, then the EndOfFrame event.
        /// </summary>
        public static void RunFrame()
        {
            Engine.frameCount++;
            Time.BeginFrame();

            Engine.RunStarts();

            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6 && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Engine.Broadcast("FixedUpdate");
                    PhysicsWorld.Step(Time.fixedDeltaTime);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            Engine.Broadcast("Update");
            CoroutineRunner.Step(false);
            Engine.Broadcast("LateUpdate");
            Engine.Broadcast("OnGUI");
            CoroutineRunner.Step(true);
            Engine.ProcessDestroys();
            SceneManager.ProcessPendingLoad();
            EndOfFrame?.Invoke();
        }

        /// <summary>Runs frames until that much unscaled time has passed.</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameLength - 1e-4);
            for (int i = 0; i < frames; i++)
                RunFrame();
        }

        /// <summary>Application.internetReachability; default: environment variable GAME_ONLINE == "1".</summary>
        public static bool Online
        {
            get
            {
                if (s_Online == null)
                    s_Online = Environment.GetEnvironmentVariable("GAME_ONLINE") == "1";
                return s_Online.Value;
            }
            set { s_Online = value; }
        }

        /// <summary>OnApplicationPause(paused) to every live behaviour.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in Engine.behaviours.ToArray())
            {
                if (b.enableCalled && !b.destroyed)
                    Engine.Send(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>OnApplicationQuit to every live behaviour, then PlayerPrefs.Save().</summary>
        public static void Quit()
        {
            foreach (Behaviour b in Engine.behaviours.ToArray())
            {
                if (b.enableCalled && !b.destroyed)
                    Engine.Send(b, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// For tests: destroys every object (kept ones and templates too), forgets scenes, assets and sceneLoaded
        /// handlers, resets Time, and has PlayerPrefs read again from the current persistentDataPath.
        /// EndOfFrame handlers stay.
        /// </summary>
        public static void Reset()
        {
            Engine.DestroyAll();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            s_FixedAccumulator = 0;
            PlayerPrefs.Unload();
        }

        /// <summary>Sets a field by name (private and base-class fields included).</summary>
        public static void SetField(object target, string name, object value)
        {
            FieldInfo field = FindField(target, name);
            if (value != null && !field.FieldType.IsInstanceOfType(value) && value is IConvertible)
            {
                Type type = field.FieldType;
                value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            field.SetValue(target, value);
        }

        public static T GetField<T>(object target, string name)
        {
            return (T)FindField(target, name).GetValue(target);
        }

        static FieldInfo FindField(object target, string name)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(target.GetType().FullName, name);
        }

        /// <summary>Raised at the very end of each frame.</summary>
        public static event Action EndOfFrame;
    }
}
