// The console program that plays the engine's part: it lays the scenes, reads commands from standard input
// (click, wait, show, key, drag, sdk, quit; see README), runs frames and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Command loop where each input line runs one command and then one frame, so the game only moves
/// on as commands come in or as wait runs it.
/// </summary>
public static class Program
{
    const float Frame = 1 / 30f;

    /// <summary>Scene 0: StartGame and its start button; scene 1: the game's start object.</summary>
    public static void BuildScene(int index)
    {
        // Index 0 is the start scene, and any other index builds the game scene, whose GameStart
        // sets up the managers.
        if (index == 0)
        {
            StartGame start = new GameObject("StartGame").AddComponent<StartGame>();
            Button button = new GameObject("Btn_Start").AddComponent<Button>();
            button.transform.SetParent(start.transform);
            // The button sits under StartGame, so its path is StartGame/Btn_Start, which is what
            // the prompt below tells the user to click.
            button.onClick.AddListener(start.Game);
        }
        else new GameObject("GameStart").AddComponent<GameStart>();
    }

    /// <summary>Optional argument: the PlayerPrefs file (default: beside the program).</summary>
    public static int Main(string[] args)
    {
        if (args.Length > 0) PlayerPrefs.FilePath = args[0];
        Debug.Sink = s => Console.WriteLine("  log| " + s);
        // The builder is set before the first LoadScene so that the load can use it.
        SceneManager.SceneBuilder = BuildScene;
        SceneManager.LoadScene(0);
        // One frame runs before any input is read, so the start scene is stepped once before the
        // first command.
        Engine.Step(Frame);
        Console.WriteLine("scene 0: click StartGame/Btn_Start to start");
        string line;
        // Input stops at the end of the stream or once the game asks to quit, whichever comes
        // first.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines are skipped with no echo and no frame.
            if (w.Length == 0) continue;
            Console.WriteLine("> " + line);
            // quit leaves the loop before another frame runs.
            if (w[0] == "quit") break;
            // A failing command prints its message and the loop goes on, and the frame below still
            // runs.
            try { Run(w); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Engine.Step(Frame);
        }
        // The quit message is sent only if the game has not already asked to quit, and the prefs
        // are saved either way.
        if (!Application.QuitRequested) Engine.SendApplicationQuit();
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] w)
    {
        // For example "click Main Window/Btn" becomes { "click", "Main Window/Btn" }, so a drag
        // path cannot hold spaces but a click path can.
        if (w[0] == "click") w = new[] { w[0], string.Join(" ", w[1..]) }; // a name may hold spaces
        GameObject go = w[0] == "click" || w[0] == "drag" ? Find(w[1]) : null;
        if ((w[0] == "click" || w[0] == "drag") && go == null)
            Console.WriteLine("no active object " + w[1]);
        else if (w[0] == "click")
        {
            // With no Button the object gets OnMouseDown, as a tap on a model would; otherwise
            // Click reports whether the button took the click.
            Button button = go.GetComponents<Button>().FirstOrDefault();
            if (button == null) go.SendMessage("OnMouseDown"); // a tap on a model
            Console.WriteLine(button == null ? "tapped" : button.Click() ? "clicked" : "not clickable");
        }
        else if (w[0] == "wait") Engine.Run(F(w[1]));
        else if (w[0] == "show") Show();
        else if (w[0] == "key") Input.PressKey(Enum.Parse<KeyCode>(w[1], true));
        else if (w[0] == "drag")
        {
            // First throws when the object has no EventTrigger, and Main prints that as an error.
            EventTrigger trigger = go.GetComponents<EventTrigger>().First();
            PointerEventData to = new PointerEventData { position = new Vector2(F(w[2]), F(w[3])) };
            // Down, drag and up are one frame apart, and both the drag and the release carry the
            // dx dy position.
            trigger.OnPointerDown(new PointerEventData());
            Engine.Step(Frame);
            trigger.OnDrag(to);
            Engine.Step(Frame);
            trigger.OnPointerUp(to);
        }
        else if (w[0] == "sdk") GameObject.Find("SDKManager").SendMessage(w[1], w.Length > 2 ? w[2] : null);
        else Console.WriteLine("commands: click <path>, wait <s>, show, key <KeyCode>, drag <path> <dx> <dy>, sdk <method> [arg], quit");
    }

    /// <summary>The active object at that path; "path#2" is the second of several at the same path.</summary>
    static GameObject Find(string path)
    {
        // For "Canvas/Btn#2", p is { "Canvas/Btn", "2" } and one match is skipped; "#1" or no
        // suffix skips none.
        string[] p = path.Split('#');
        // Prefixing "/" makes "Btn" match ".../Btn" but not ".../MyBtn"; matches come in root
        // order, then in each root's hierarchy order.
        return Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>())
            .Where(t => ("/" + Path(t, null)).EndsWith("/" + p[0])).Select(t => t.gameObject)
            .Skip(p.Length > 1 ? int.Parse(p[1]) - 1 : 0).FirstOrDefault();
    }

    /// <summary>Each open window with its shown texts and the paths of its active buttons.</summary>
    static void Show()
    {
        foreach (BaseWindow win in Engine.Roots.SelectMany(r => r.GetComponentsInChildren<BaseWindow>()))
        {
            Console.WriteLine("[" + win.name + "]");
            Console.WriteLine("  texts: " + string.Join(" | ", win.GetComponentsInChildren<Text>()
                .Where(t => t.enabled && t.text != "").Select(t => Path(t.transform, win.transform) + "=" + t.text.Replace("\n", " "))));
            // Button paths start below the window's parent, so they begin with the window's own
            // name and can be passed to click.
            Console.WriteLine("  buttons: " + string.Join(" ", win.GetComponentsInChildren<Button>()
                .Where(b => b.enabled && b.interactable).Select(b => Path(b.transform, win.transform.parent))));
        }
        foreach (GameObject canvas in Engine.Roots.Where(r => r.name.StartsWith("SceneCanvas")))
        {
            // Each txtPower TextMesh is labelled with its grandparent's name, and this line is
            // printed once for each matching canvas.
            Console.WriteLine("[castles] power/HP: " + string.Join(" ", Engine.Roots.SelectMany(r => r.GetComponentsInChildren<TextMesh>())
                .Where(t => t.name == "txtPower").Select(t => t.transform.parent.parent.name + "=" + t.text)));
            Console.WriteLine("  texts: " + string.Join(" | ", canvas.GetComponentsInChildren<Text>()
                .Where(t => t.enabled && t.text != "").Select(t => Path(t.transform, canvas.transform) + "=" + t.text.Replace("\n", " "))));
            Console.WriteLine("  buttons: " + string.Join(" ", canvas.GetComponentsInChildren<Button>()
                .Where(b => b.enabled && b.interactable).Select(b => Path(b.transform, null))));
        }
    }

    /// <summary>The path from below top to t.</summary>
    static string Path(Transform t, Transform top)
    {
        string path = t.name;
        // The walk stops on reaching top, which is not included; with top null it keeps going
        // through the root's name.
        for (Transform p = t.parent; p != top; p = p.parent) path = p.name + "/" + path;
        return path;
    }
}
