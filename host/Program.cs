// The start, in place of the engine's player: builds the scene, sends Awake, then steps frames and
// reads commands from standard input. See README.md for the commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Commands pick objects by the numbers in the last printed screen, so a command's #N refers to
/// what the player last saw.
/// </summary>
public static class Program
{
    /// <summary>
    /// The seconds handed to Frame.Step for each frame that the `step` command runs.
    /// </summary>
    public const float FrameTime = 0.1f;
    /// <summary>
    /// Filled by Screen in print order, so #N in a command is shown[N-1]; Screen clears it first,
    /// and Main reprints the screen after every command that returns no error.
    /// </summary>
    static readonly List<GameObject> shown = new List<GameObject>();

    public static void Main(string[] args)
    {
        // The scene's labels are Chinese text, so output is UTF-8.
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // The first argument chooses the folder that holds the account file; without one, the
        // program's own directory is used.
        Application.persistentDataPath = args.Length > 0 ? args[0] : AppContext.BaseDirectory;
        Directory.CreateDirectory(Application.persistentDataPath);
        var start = SceneBuilder.Build();
        // The start panel sits directly under the UI root, so its parent is the top of everything
        // printed.
        var root = start.transform.parent;
        // Only the start panel gets Awake here; if it throws, the exception text is printed
        // instead of the first screen.
        Console.Write(Run(start.Awake) ?? Screen(root));
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // An empty line gives "" rather than null, so only a newline is printed and the screen
            // is not redrawn.
            string error = Command(root, line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
            Console.Write(error != null ? error + "\n" : Screen(root));
        }
    }

    /// <summary>Runs one command; returns what went wrong, or null.</summary>
    public static string Command(Transform root, string[] words)
    {
        if (words.Length == 0) return "";
        // Accepts "#3" or "3" as the third shown object; a missing word, a non-number, zero or a
        // number past the list gives null.
        GameObject At(int i) => words.Length > i && int.TryParse(words[i].TrimStart('#'), out int n) && n > 0 && n <= shown.Count ? shown[n - 1] : null;
        switch (words[0])
        {
            case "step":
                // A missing or non-numeric count means one frame; zero or a negative count runs
                // none.
                if (words.Length < 2 || !int.TryParse(words[1], out int frames)) frames = 1;
                // Each frame runs in its own Run, so later frames still run after one throws, and
                // their exception texts are not returned.
                for (int i = 0; i < frames; i++) Run(() => Frame.Step(FrameTime));
                return null;
            case "call":
                var type = words.Length > 2 ? typeof(MainPanel).Assembly.GetType(words[1]) : null;
                // All includes inactive objects, so a script on a hidden panel can be called;
                // active ones are preferred, and the stable OrderBy keeps tree order among equals.
                var target = type == null ? null : All(root).Select(g => Get(g, type)).Where(c => c != null).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
                // Only instance methods with no parameters match, public or not.
                var method = target?.GetType().GetMethod(words[2], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (method == null) return "usage: call TYPE METHOD, with a script of the scene and one of its handlers";
                return Run(() => method.Invoke(target, null));
            case "click":
                if (At(1) == null) return "usage: click #N, with a number from the screen";
                return Run(() => At(1).SendMessage("OnClick"));
            case "drag":
                var item = At(1)?.GetComponent<UIDragDropItem>();
                // The target is optional, but a second word must be a valid number; with no second
                // word, DragOnto gets null.
                if (item == null || (words.Length > 2 && At(2) == null)) return "usage: drag #CARD [#TARGET], a card or the dismiss item onto a hero card, or onto nothing";
                return Run(() => item.DragOnto(At(2)));
            case "name":
                var input = UnityEngine.Object.FindObjectOfType<UIInput>();
                if (input == null) return "the name field is not open";
                // With no words after "name" the field is set to an empty string.
                input.value = string.Join(" ", words.Skip(1));
                return null;
            case "show":
                // Returning null makes Main print the screen again.
                return null;
            default:
                return "commands: step [N], call TYPE METHOD, click #N, drag #N [#M], name TEXT, show, quit";
        }
    }

    /// <summary>The engine logs what a script throws and goes on; so does the host.</summary>
    static string Run(Action action)
    {
        try
        {
            action();
            return null;
        }
        catch (Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Unwraps any TargetInvocationException from reflective calls, so the message is the
            // handler's own.
            return "exception: " + e.Message;
        }
    }

    /// <summary>
    /// Depth-first, parent before children, including inactive objects.
    /// </summary>
    static IEnumerable<GameObject> All(Transform t)
    {
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            foreach (var g in All(t.GetChild(i))) yield return g;
    }

    static Component Get(GameObject gameObject, Type type)
    {
        // Calls GetComponent<T> with a type known only at run time.
        return (Component)typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(gameObject, null);
    }

    /// <summary>The active objects on screen with their scripts, labels, sprites and sliders, numbered for the commands.</summary>
    public static string Screen(Transform root)
    {
        shown.Clear();
        var text = new System.Text.StringBuilder();
        Print(root, 0, text);
        return text.ToString();
    }

    static void Print(Transform t, int depth, System.Text.StringBuilder text)
    {
        var g = t.gameObject;
        // An inactive object hides its whole subtree, and so does one parked far to the right, as
        // the scroll panel does with pooled cards.
        if (!g.activeSelf || t.position.x >= 5000) return;
        var parts = new List<string>();
        var script = g.GetComponent<MonoBehaviour>();
        // Only the first MonoBehaviour is checked, and it is named only when it comes from the
        // game's own scripts.
        if (script != null && script.GetType().Assembly == typeof(MainPanel).Assembly) parts.Add("<" + script.GetType().Name + ">");
        if (g.GetComponent<UILabel>() is UILabel label && label.text != "") parts.Add("\"" + label.text.Replace("\n", " / ") + "\"");
        if (g.GetComponent<UISprite>() is UISprite sprite && sprite.spriteName != "") parts.Add("[" + sprite.spriteName + "]");
        if (g.GetComponent<UISlider>() is UISlider slider) parts.Add("slider " + slider.value.ToString("0.00"));
        if (g.GetComponent<UIInput>() is UIInput input) parts.Add("input \"" + input.value + "\"");
        // Only objects with something to show get a number and indent their children; children of
        // a silent object print at that object's depth.
        if (parts.Count > 0)
        {
            shown.Add(g);
            text.Append(new string(' ', depth * 2)).Append('#').Append(shown.Count).Append(' ').Append(g.name).Append(' ').AppendLine(string.Join(" ", parts));
            depth++;
        }
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth, text);
    }
}
