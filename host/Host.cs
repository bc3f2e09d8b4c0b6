// The host: starts the game on the engine stand-in, runs its frames and turns typed commands into
// mouse and keyboard input, printing a status line after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const string Usage = "commands: button NAME | click X Z | click NAME | drag DX | key NAME | wait SECONDS";

    public static void Main()
    {
        Console.WriteLine(Usage);
        Start();
        // Reading stops at end of input, or once something has called Application.Quit, which sets
        // quitRequested.
        for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null;) Run(line);
    }

    public static void Start()
    {
        Scenes.Register();
        Engine.Load("Menu");
        // wait 0 still runs one frame (Command takes at least one), so the menu's scripts get
        // Start before the first status line is printed.
        Run("wait 0");
    }

    public static void Run(string line)
    {
        // Room positions are printed only when this command led to a scene load, which
        // Engine.loads counts.
        int loads = Engine.loads;
        try
        {
            // An empty line or a missing argument makes the indexing throw. The catch prints that,
            // like a bad number or an unknown key name, and the status line still follows.
            Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e)
        {
            Console.WriteLine($"'{line}': {e.Message}");
        }
        // Writes out the console line still held back for repeat counting, so engine output comes
        // before the room list and the status.
        Engine.Flush();
        var rooms = GameObject.FindGameObjectsWithTag("Room");
        if (Engine.loads != loads && rooms.Length > 0)
            Console.WriteLine("Rooms: " + string.Join(", ", rooms.Select(r => $"{r.name} {r.transform.position}")));
        Console.WriteLine(Status());
    }

    private static void Command(string[] words)
    {
        switch (words[0])
        {
            case "button":
                // A button counts only while its owner is active. For example, Resume and Menu
                // work only while the pause panel is shown.
                if (!Scenes.buttons.TryGetValue(words[1], out var button) || !button.owner.activeInHierarchy) throw new ArgumentException($"no button {words[1]} shows");
                button.press();
                Step();
                break;
            case "click":
                Camera camera = Camera.main ?? throw new InvalidOperationException("no camera");
                // click X Z aims at a floor-level point (y = 0), and click NAME at an active
                // object's position. Either point is projected to screen pixels and becomes the
                // mouse position.
                Input.mousePosition = camera.WorldToScreenPoint(words.Length > 2 ? new Vector3(Number(words[1]), 0, Number(words[2]))
                    : (GameObject.Find(words[1]) ?? throw new ArgumentException($"no active object {words[1]}")).transform.position);
                // pressed lasts one frame, because Engine.Frame clears it in Input.EndFrame. held
                // is cleared here after the step, which runs two frames if a scene loads.
                Input.held[0] = Input.pressed[0] = true;
                Step();
                Input.held[0] = false;
                break;
            case "drag":
                // Mouse button 1 is held with a Mouse X value for one step. EndFrame resets mouseX
                // to 0 after the first frame.
                Input.held[1] = true;
                Input.mouseX = Number(words[1]);
                Step();
                Input.held[1] = false;
                break;
            case "key":
                Input.keys.Add(Enum.Parse<KeyCode>(words[1]));
                Step();
                break;
            case "wait":
                // The frame count is seconds / Engine.step, rounded, and at least one. With step
                // 0.02, wait 1 runs 50 frames and wait 0 runs 1. Each frame adds step × timeScale
                // to Time.time, so with timeScale 0 the frames run but game time stays put.
                for (int i = (int)Math.Max(1, Math.Round(Number(words[1]) / Engine.step)); i > 0; i--) Step();
                break;
            default:
                throw new ArgumentException(Usage);
        }
    }

    // A frame; after a scene load one more, so that the new scene has started.
    private static void Step()
    {
        int loads = Engine.loads;
        Engine.Frame();
        if (Engine.loads != loads) Step();
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static string Status()
    {
        string status = FormattableString.Invariant($"{Engine.scene} t={Time.time:0.00}");
        GameObject boris = GameObject.FindGameObjectWithTag("Player");
        // The game part of the status is added only while an active Player-tagged object exists.
        if (boris)
        {
            var game = UnityEngine.Object.FindObjectOfType<GameManager>();
            GameObject item = GameObject.FindGameObjectWithTag("Item"), rig = UnityEngine.Object.FindObjectOfType<CameraManager>().currentCamera;
            // Child 0 is the pivot that Scenes.Rig builds. Yaw is its forward direction as degrees
            // about y, so forward (1, 0, 0) gives atan2(1, 0) = 90.
            Vector3 view = rig ? rig.transform.GetChild(0).forward : Vector3.zero;
            // The pause panel is looked up with GameObject.Find, which sees only active objects,
            // so an inactive panel reads as hidden.
            status += $" | Boris {boris.transform.position} {(boris.GetComponent<Animator>().GetBool("Walking") ? "walking" : "standing")}"
                + $" | item {(boris.GetComponent<Character_Controller>().gotItem ? "touched" : "not touched")} at {(item ? item.transform.position.ToString() : "none")}"
                + FormattableString.Invariant($" | timer {game.timer:0.0} | level {game.currentLevel}")
                + (rig ? FormattableString.Invariant($" | camera {rig.transform.position} yaw {MathF.Atan2(view.x, view.z) / Mathf.Deg2Rad:0.0}") : "")
                + $" | win panel {(game.winPanel.activeSelf ? "shown" : "hidden")} | pause panel {(GameObject.Find("PausePanel") ? "shown" : "hidden")}";
        }
        GameObject text = GameObject.Find("LevelText");
        // Line breaks in the level text become / so the status stays on one line.
        if (text) status += $" | \"{text.GetComponent<Text>().text.Replace("\n", "/")}\"";
        return status + $" | timeScale {Time.timeScale} | cursor {(Cursor.texture ? Cursor.texture.name : "default")}";
    }
}
