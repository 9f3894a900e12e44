// The host: makes the scene's root object with ApplicationController, runs the player loop on simulated time and
// plays the user's input from a script (a file or standard input), one command a line:
//   wait SECONDS | click PATH | drag FROM TO | type PATH TEXT | key NAME | swipe left|right|up|down | tree [PATH] | quit
using System;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Options are read before Boot so reachability, platform, save folder, seed and server data
    /// are in place when the root object is made; any argument that is not an option becomes the
    /// script path, and the last one wins.
    /// </summary>
    static int Main(string[] args)
    {
        string script = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--online": Application.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork); break;
                // A value option takes the next argument through ++i, so one given last throws
                // IndexOutOfRangeException before anything runs; Enum.Parse throws on a name that
                // is not a RuntimePlatform member.
                case "--platform": Application.SetPlatform((RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[++i])); break;
                case "--data": Application.SetPersistentDataPath(Path.GetFullPath(args[++i])); break;
                // A fixed seed makes UnityEngine.Random picks, such as the random floor tiles in
                // the boss states, repeat from run to run.
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                case "--server": PlayFab.PlayFabClientAPI.SetDataFile(Path.GetFullPath(args[++i])); break;
                default: script = args[i]; break;
            }
        }
        Debug.Log("Save folder: " + Application.persistentDataPath);
        bool quit = false;
        // The flag is checked before each line is read, so once the game quits no further command
        // runs.
        Application.quitting += () => quit = true;
        Boot();

        TextReader input = script == null ? Console.In : new StreamReader(script);
        string line;
        while (!quit && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // Any exception except OutOfMemoryException becomes a "cannot" line and the script
            // goes on with the next line.
            try { Console.Write(Execute(line)); }
            catch (Exception e) when (!(e is OutOfMemoryException)) { Console.WriteLine("cannot " + line + ": " + e.Message); }
        }
        // The exit code is 0 whether or not commands failed; failures show only in the output.
        return 0;
    }

    // The scene's root object, as the scene holds it, and its first frame.
    public static ApplicationController Boot()
    {
        // The Step right after AddComponent runs a first frame, so the controller's start-up work
        // is done before the first command.
        var app = new GameObject("ApplicationController").AddComponent<ApplicationController>();
        EngineLoop.Step();
        return app;
    }

    // One command of the script; what it shows (tree) is returned.
    public static string Execute(string line)
    {
        // The split keeps at most three parts and the last keeps its inner spaces, so "type
        // Panel/Name hello world" sets the text "hello world".
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            // Invariant culture makes "wait 0.5" mean half a second whatever the machine's locale.
            case "wait": EngineLoop.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "click": Click(arg); break;
            // A drag without a second path throws IndexOutOfRangeException, which Main reports
            // like any failed command.
            case "drag": Drag(arg, words[2]); break;
            case "type": Type(arg, words.Length > 2 ? words[2] : ""); break;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg)); EngineLoop.Step(); break;
            case "swipe": Swipe(arg); break;
            case "tree": return Tree(arg);
            default: throw new ArgumentException("unknown command " + words[0]);
        }
        return "";
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    // The active object whose path is PATH or ends with "/PATH", holding a T if one is asked for.
    static GameObject Find<T>(string path) where T : Component
    {
        // Matching the whole path or a suffix after "/" means "Menu/Play" finds Canvas/Menu/Play
        // but not Canvas/Menu/Replay; of several matches the first in FindObjectsOfType order is
        // taken, and Transform as T accepts any object.
        var found = UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.gameObject.activeInHierarchy && (PathOf(t) == path || PathOf(t).EndsWith("/" + path)))
            .Select(t => t.gameObject)
            .FirstOrDefault(g => typeof(T) == typeof(Transform) || g.GetComponent<T>() != null);
        if (found == null) throw new ArgumentException("no active " + typeof(T).Name + " at " + path);
        return found;
    }

    static void Click(string path)
    {
        GameObject target;
        // An object with a Selectable at the path is preferred; failing that, any active object
        // there gets the tap.
        try { target = Find<Selectable>(path); } catch (ArgumentException) { target = Find<Transform>(path); }
        // the EventSystem's raycast passes through a CanvasGroup that blocks none; a Selectable not interactable ignores it
        var selectable = target.GetComponent<Selectable>();
        bool refused = selectable != null && !selectable.IsInteractable();
        // Every CanvasGroup from the target up to its root is checked, so a non-blocking group on
        // any ancestor refuses the tap.
        for (var t = target.transform; t != null; t = t.parent)
            refused |= t.GetComponents<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts);
        if (refused) throw new ArgumentException(path + " takes no tap now");
        var e = new PointerEventData(EventSystem.current);
        // ExecuteHierarchy sends each event up from the target to the first handler and returns
        // the object that handled it, or null.
        var down = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerDownHandler);
        var up = ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerUpHandler);
        // The tap counts as taken when any of the three events found a handler, so a target with
        // only a pointer-down handler still passes.
        if (ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerClickHandler) == null && down == null && up == null)
            throw new ArgumentException(path + " took no tap");
        EngineLoop.Step();
    }

    static void Drag(string fromPath, string toPath)
    {
        GameObject from = Find<Transform>(fromPath);
        Vector2 start = from.transform.position;
        var e = new PointerEventData(EventSystem.current) { position = start };
        Input.SetMouse(start, true);
        ExecuteEvents.Execute(from, e, ExecuteEvents.beginDragHandler);
        EngineLoop.Step();
        // the drop target is looked for once the drag has begun: a drop area may show only while something is dragged
        GameObject to = Find<Transform>(toPath);
        Vector2 end = to.transform.position;
        // Five even steps along the line: from (0,0) to (100,0) the pointer visits x 20, 40, 60,
        // 80 and 100 with a delta of 20 each time, and a frame runs after every move.
        for (int i = 1; i <= 5; i++)
        {
            Vector2 next = Vector2.Lerp(start, end, i / 5f);
            e.delta = next - e.position;
            e.position = next;
            Input.SetMouse(next, true);
            ExecuteEvents.Execute(from, e, ExecuteEvents.dragHandler);
            EngineLoop.Step();
        }
        // The drop goes up the hierarchy from the target before the source gets its end-drag, and
        // only then is the mouse released.
        ExecuteEvents.ExecuteHierarchy(to, e, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(from, e, ExecuteEvents.endDragHandler);
        Input.SetMouse(end, false);
        EngineLoop.Step();
    }

    static void Type(string path, string text)
    {
        Find<TMP_InputField>(path).GetComponent<TMP_InputField>().text = text;
        EngineLoop.Step();
    }

    static void Swipe(string direction)
    {
        // The swipe runs from the screen centre for a quarter of the screen width whatever the
        // direction; on an 800 by 600 screen "left" goes from (400,300) to (200,300), with a frame
        // at the press, the move and the release.
        Vector3 centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        Vector3 delta = direction == "left" ? Vector2.left : direction == "right" ? Vector2.right
            : direction == "up" ? Vector2.up : direction == "down" ? Vector2.down : throw new ArgumentException(direction);
        Input.SetMouse(centre, true);
        EngineLoop.Step();
        Input.SetMouse(centre + delta * (Screen.width / 4f), true);
        EngineLoop.Step();
        Input.SetMouse(centre + delta * (Screen.width / 4f), false);
        EngineLoop.Step();
    }

    // The active objects below PATH (all roots without one), with their components and shown texts.
    public static string Tree(string path)
    {
        var text = new StringBuilder();
        // Without PATH every active root is printed; with one, Find throws when no active object
        // matches it.
        var roots = path == null
            ? UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy)
            : new[] { Find<Transform>(path).transform };
        foreach (var root in roots) Print(root, 0, text);
        return text.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy) return;
        // RectTransform derives from Transform, so it is left out of the component list too.
        var parts = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
        var shown = t.GetComponent<TMP_Text>()?.text;
        text.Append(new string(' ', depth * 2)).Append(t.name);
        if (parts.Count > 0) text.Append(" [").Append(string.Join(", ", parts)).Append(']');
        // Newlines in shown text are escaped so each object stays on one output line.
        if (!string.IsNullOrEmpty(shown)) text.Append(" \"").Append(shown.Replace("\n", "\\n")).Append('"');
        text.AppendLine();
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1, text);
    }
}
