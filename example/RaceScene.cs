// ModularRaceTrack as the editor holds it: ground and walls, the track progress manager, the time
// scale controller, the camera rig with its timelines, the race canvas (HUD, touch zones, tutorials,
// pause menu) and the scenery (power lines, a scrolling sign). LevelController adds the map and car.
using System.Collections.Generic;
using Cinemachine;
using ControlFreak2;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

static class RaceScene
{
    public static void Build()
    {
        Ui.SceneRoots.Clear();

        GameObject ground = Box("Ground", "Ground", new Vector3(0f, -0.5f, 0f), new Vector3(300f, 1f, 300f));
        List<GameObject> roots = new List<GameObject> { ground };
        // Outer walls around the loops and a block in the middle of them.
        roots.Add(Box("WallNorth", "Wall", new Vector3(0f, 1.5f, 105f), new Vector3(210f, 3f, 2f)));
        roots.Add(Box("WallSouth", "Wall", new Vector3(0f, 1.5f, -105f), new Vector3(210f, 3f, 2f)));
        roots.Add(Box("WallEast", "Wall", new Vector3(105f, 1.5f, 0f), new Vector3(2f, 3f, 210f)));
        roots.Add(Box("WallWest", "Wall", new Vector3(-105f, 1.5f, 0f), new Vector3(2f, 3f, 210f)));
        roots.Add(Box("Infield", "Wall", new Vector3(0f, 1.5f, 0f), new Vector3(50f, 3f, 50f)));

        GameObject timeScale = Ui.Root("TimeScaleController");
        TimeScaleController timeScaleController = timeScale.AddComponent<TimeScaleController>();
        roots.Add(timeScale);

        Material signMat = Ui.Material("SignMat");

        // Camera rig: the camera (CarCamera, Cinemachine brain), the start and playing timelines,
        // and the virtual camera container.
        GameObject rig = Ui.Root("CarCameraRig");
        GameObject camObject = Ui.Node("Main Camera", rig.transform, new Vector3(0f, 5f, -10f));
        camObject.tag = "MainCamera";
        camObject.AddComponent<Camera>();
        camObject.AddComponent<AudioListener>();
        camObject.AddComponent<CinemachineBrain>();
        CarCamera carCamera = camObject.AddComponent<CarCamera>();
        PlayableDirector start = Ui.Node("StartTimeline", rig.transform).AddComponent<PlayableDirector>();
        start.playOnAwake = true;
        start.duration = 3;
        PlayableDirector playing = Ui.Node("PlayingTimeline", rig.transform).AddComponent<PlayableDirector>();
        playing.playOnAwake = false;
        // CarCamera scrubs this one with the car's speed.
        playing.timeUpdateMode = DirectorUpdateMode.Manual;
        playing.duration = 2;
        GameObject container = Ui.Node("VirtualCameraContainer", rig.transform);
        CinemachineVirtualCamera vcam = Ui.Node("CM vcam", container.transform).AddComponent<CinemachineVirtualCamera>();
        Ui.Set(carCamera, "startDirector", start);
        Ui.Set(carCamera, "playingDirector", playing);
        Ui.Set(carCamera, "cineCam", vcam);
        Ui.Set(carCamera, "VirtualCameraContainer", container);
        roots.Add(rig);

        GameObject canvas = RaceCanvas(carCamera, timeScaleController);

        GameObject manager = Ui.Root("TrackProgressManager");
        TrackProgressManager progress = manager.AddComponent<TrackProgressManager>();
        LineRenderer mapLine = Ui.Node("MapLine", manager.transform).AddComponent<LineRenderer>();
        Ui.Set(progress, "signMat", signMat);
        Ui.Set(progress, "canvas", canvas);
        Ui.Set(progress, "carCamera", rig);
        Ui.Set(progress, "mapLineRenderer", mapLine);
        roots.Add(manager);
        roots.Add(canvas);

        roots.Add(PowerLines());

        GameObject sign = Ui.Root("Sign");
        sign.transform.position = new Vector3(0f, 4f, 40f);
        MeshRenderer signRenderer = sign.AddComponent<MeshRenderer>();
        signRenderer.material = signMat;
        sign.AddComponent<MeshFilter>();
        ShaderScroll scroll = sign.AddComponent<ShaderScroll>();
        scroll.scrollSpeed = new Vector2(0.5f, 0f);
        scroll.rend = signRenderer;
        roots.Add(sign);

        Ui.Activate(roots.ToArray());
    }

    static GameObject Box(string name, string layer, Vector3 position, Vector3 size)
    {
        GameObject go = Ui.Root(name);
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    // HUD (time, start and finish texts, pause button), touch zones, tutorials and the pause menu.
    static GameObject RaceCanvas(CarCamera carCamera, TimeScaleController timeScale)
    {
        GameObject canvas = Ui.Root("RaceCanvas");
        canvas.AddComponent<Canvas>();

        CarUI carUI = canvas.AddComponent<CarUI>();
        GameObject hud = Ui.Node("HUD", canvas.transform);
        Ui.Set(carUI, "hud", hud);
        Ui.Set(carUI, "timeText", Ui.Text(hud.transform, "TimeText"));
        Ui.Set(carUI, "startText", Ui.Text(canvas.transform, "StartText", "", false));
        Ui.Set(carUI, "finishText", Ui.Text(canvas.transform, "FinishText", "", false));
        Ui.Set(carCamera, "carUI", carUI);

        GameObject pauseObject = Ui.Node("PauseMenu", canvas.transform);
        PauseMenu pause = pauseObject.AddComponent<PauseMenu>();
        GameObject panel = Ui.Panel(pauseObject.transform, "PausePanel");
        Ui.Text(panel.transform, "PauseTitle", "PAUSED");
        Ui.Image(panel.transform, "PauseStarIcon", Ui.Sprite("star"));
        Ui.Set(pause, "starCount", Ui.Text(panel.transform, "PauseStarCount"));
        Ui.Button(panel.transform, "ResumeButton", "RESUME", () => pause.Pause(false));
        Ui.Button(panel.transform, "RestartButton", "RESTART", pause.Restart);
        Ui.Button(panel.transform, "HomeButton", "HOME", pause.Home);
        Ui.Set(pause, "PausePanel", panel);
        Ui.Button(hud.transform, "PauseButton", "II", () => pause.Pause(true));

        GameObject uiObject = Ui.Node("UIManager", canvas.transform);
        UIManager ui = uiObject.AddComponent<UIManager>();
        GameObject left = TouchZone(hud, "LeftZone");
        GameObject right = TouchZone(hud, "RightZone");
        Ui.Set(ui, "leftZone", left);
        Ui.Set(ui, "rightZone", right);
        Ui.Set(ui, "steerTutorial", Tutorial(canvas, ui, "SteerTutorial", "TOUCH LEFT OR RIGHT TO STEER"));
        GameObject reverse = Tutorial(canvas, ui, "ReverseTutorial", "HOLD BOTH SIDES TO REVERSE");
        // The crash hint slowed time and nothing in the game speeds it up again: its tap does.
        reverse.GetComponent<Button>().onClick.AddListener(() => timeScale.BeginSpeedUpSeconds(1f));
        Ui.Set(ui, "reverseTutorial", reverse);
        Ui.Set(ui, "pMenu", pause);
        return canvas;
    }

    static GameObject TouchZone(GameObject hud, string name)
    {
        GameObject zone = Ui.Node(name, hud.transform);
        zone.AddComponent<TouchButton>();
        return zone;
    }

    // A hint over the screen; touching it hides it and gives the touch zones back. (The steer hint
    // leaves time to the game: steering speeds it up.)
    static GameObject Tutorial(GameObject canvas, UIManager ui, string name, string hint)
    {
        Button button = Ui.Button(canvas.transform, name, null, null, false);
        Ui.Text(button.transform, name + "Text", hint);
        GameObject go = button.gameObject;
        button.onClick.AddListener(() => { go.SetActive(false); ui.TouchZoneActive(true); });
        return go;
    }

    // Two sagging power lines strung between poles along the west side.
    static GameObject PowerLines()
    {
        GameObject root = Ui.Root("PowerLines");
        LineGen gen = root.AddComponent<LineGen>();
        List<Transform> left = new List<Transform>();
        List<Transform> right = new List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            GameObject pole = Ui.Node("Pole " + i, root.transform, new Vector3(-95f, 0f, -60f + 40f * i));
            left.Add(Ui.Node("TopL", pole.transform, new Vector3(-1f, 8f, 0f)).transform);
            right.Add(Ui.Node("TopR", pole.transform, new Vector3(1f, 8f, 0f)).transform);
        }
        Ui.Set(gen, "lineRendererL", Ui.Node("LineL", root.transform).AddComponent<LineRenderer>());
        Ui.Set(gen, "lineRendererR", Ui.Node("LineR", root.transform).AddComponent<LineRenderer>());
        Ui.Set(gen, "lineReffsL", left);
        Ui.Set(gen, "lineReffsR", right);
        Ui.Set(gen, "curveAccuracy", 10);
        Ui.Set(gen, "sagVal", 2f);
        return root;
    }
}
