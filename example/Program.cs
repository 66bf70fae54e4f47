// The example host: registers the prefabs and the three scenes, loads TitleScene, then turns typed
// commands (one a line on standard input) into taps, touches, keys and frames of the engine stand-in.
using System;
using System.Globalization;
using ControlFreak2;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const string Help = "commands: screen | tap NAME | press NAME | release NAME | axis NAME VALUE | key Escape | "
        + "wait SECONDS | drive SECONDS | online on|off | background on|off | quit";

    static int Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Command(line);
            Console.Out.Flush();
        }
        EngineHost.Quit();
        Console.WriteLine("quit");
        return 0;
    }

    // Registers the prefabs and scenes, loads TitleScene and runs its first frame.
    public static void Start()
    {
        Prefabs.Register();
        EngineHost.RegisterScene("TitleScene", TitleScene.Build);
        EngineHost.RegisterScene("ModularRaceTrack", RaceScene.Build);
        EngineHost.RegisterScene("FinishedTrack", ResultsScene.Build);
        EngineHost.LoadFirstScene();
        // The first frame: Start runs (PopUpManager hides its pop-ups) before anything is shown.
        EngineHost.RunFrame();
    }

    // Runs one typed command line (all but quit).
    public static void Command(string line)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        try
        {
            Run(words, line.Trim());
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
            Console.Error.WriteLine(e);
        }
    }

    static void Run(string[] words, string line)
    {
        string arg = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : null;
        switch (words[0])
        {
            case "screen":
                PrintScreen();
                return;
            case "tap" when arg != null:
                Tap(arg);
                return;
            case "press" when arg != null:
                CF2Input.SetButton(arg, true);
                Console.WriteLine("pressed " + arg);
                return;
            case "release" when arg != null:
                CF2Input.SetButton(arg, false);
                Console.WriteLine("released " + arg);
                return;
            case "axis" when words.Length == 3 && TryNumber(words[2], out float value):
                CF2Input.SetAxis(words[1], value);
                Console.WriteLine("axis " + words[1] + " = " + value.ToString(CultureInfo.InvariantCulture));
                return;
            case "key" when arg == "Escape":
                CF2Input.PressKey(KeyCode.Escape);
                EngineHost.RunFrame();
                Console.WriteLine("key Escape");
                return;
            case "wait" when arg != null && TryNumber(arg, out float seconds):
                EngineHost.RunSeconds(seconds);
                Console.WriteLine("waited " + arg + " s, scene " + SceneManager.GetActiveScene().name);
                return;
            case "drive" when arg != null && TryNumber(arg, out float driveSeconds):
                Drive(driveSeconds);
                Console.WriteLine("drove " + arg + " s, scene " + SceneManager.GetActiveScene().name);
                return;
            case "online" when arg == "on" || arg == "off":
                EngineHost.Online = arg == "on";
                Console.WriteLine("online " + arg);
                return;
            case "background" when arg == "on" || arg == "off":
                EngineHost.ApplicationPause(arg == "on");
                Console.WriteLine("background " + arg);
                return;
        }
        Console.WriteLine(Help);
    }

    static bool TryNumber(string s, out float value)
    {
        return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    // The active scene, then every active Text and Button in hierarchy order.
    static void PrintScreen()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        Ui.Walk(go =>
        {
            Text text = go.GetComponent<Text>();
            if (text != null)
                Console.WriteLine("text " + go.name + ": " + (text.text ?? "").Replace("\n", "\\n"));
            Button button = go.GetComponent<Button>();
            if (button != null)
                Console.WriteLine("button " + go.name + " " + (button.interactable ? "tappable" : "disabled"));
        });
    }

    // Taps the first active button with that object name, then runs a frame.
    static void Tap(string name)
    {
        Button found = null;
        Ui.Walk(go =>
        {
            if (found == null && go.name == name)
                found = go.GetComponent<Button>();
        });
        if (found == null)
        {
            Console.WriteLine("no active button " + name);
            return;
        }
        if (!found.interactable)
        {
            Console.WriteLine("button " + name + " is disabled");
            return;
        }
        found.onClick.Invoke();
        EngineHost.RunFrame();
        Console.WriteLine("tapped " + name);
    }

    // The driver: each frame steers toward the car's next checkpoint (throttle is the game's own,
    // full unless braking). Frames run without a car too, so the time passes either way.
    static void Drive(float seconds)
    {
        int frames = (int)Math.Round(seconds * 60f);
        for (int i = 0; i < frames; i++)
        {
            TrackProgressPlayer player = UnityEngine.Object.FindObjectOfType<TrackProgressPlayer>();
            Transform next = player != null ? player.GetCheckPointAt(player.LatestCheckPoint + 1) : null;
            if (next != null)
            {
                Vector3 local = player.transform.InverseTransformPoint(next.position);
                float degrees = (float)(Math.Atan2(local.x, local.z) * 180.0 / Math.PI);
                CF2Input.SetAxis("Horizontal", Math.Clamp(degrees / 20f, -1f, 1f));
            }
            EngineHost.RunFrame();
        }
        CF2Input.SetAxis("Horizontal", 0f);
    }
}
