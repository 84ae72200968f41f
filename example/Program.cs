// The start: loads a scene (the first argument, NewTitle by default), then runs the player's typed
// commands, one a line (see README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a loaded scene from text commands: Main registers the scene builders, loads the named
/// scene, draws one frame, then hands each input line to Run until quit or end of input. Run turns
/// commands into keys, pointer, touches and axes, or advances frames. Click and Set reach scene
/// components through Live, which finds them by type name among active objects. Screen prints the
/// visible texts and the world objects with their positions and status.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Load(args.Length > 0 ? args[0] : "NewTitle");
        // The first frame is on the screen before the player can act.
        Host.Frame();
        string line;
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under every machine locale.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static KeyCode Key(string s) => Enum.Parse<KeyCode>(s, true);

    /// <summary>Runs one command.</summary>
    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        switch (w[0])
        {
            // A frame runs between press and release and another after it, so the key reads as
            // down in one frame and up in the next.
            case "press": Host.Press(Key(w[1])); Host.Frame(); Host.Release(Key(w[1])); Host.Frame(); break;
            // hold and release keep a key down across any number of frames.
            case "hold": Host.Press(Key(w[1])); break;
            case "release": Host.Release(Key(w[1])); break;
            case "mouse": Input.mousePosition = new Vector3(Num(w[1]), Num(w[2]), 0); break;
            case "touch":
                // Fewer than four words clears all touches; otherwise one touch at x, y with the
                // named phase replaces them.
                Host.SetTouches(w.Length < 4 ? new Touch[0] : new[] { new Touch { position = new Vector2(Num(w[1]), Num(w[2])), phase = Enum.Parse<TouchPhase>(w[3], true) } });
                break;
            case "overgui": Host.PointerOverGUI = w[1] == "1"; break;
            // Every word between the command and the last is the axis name, so names with spaces
            // work: "axis Mouse ScrollWheel 0.5" sets Mouse ScrollWheel to 0.5.
            case "axis": Host.SetAxis(string.Join(" ", w[1..^1]), Num(w[^1])); break;
            case "click": Click(w[1], w.Length > 2 ? w[2] : null); break;
            case "set": Set(w[1], w[2]); break;
            case "frames": Host.Frames(int.Parse(w[1])); break;
            case "screen": Console.Write(Screen()); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    /// <summary>The live component of a type; Type#2 is the third one.</summary>
    static Component Live(string typeName)
    {
        int index = 0;
        if (typeName.Contains('#')) { index = int.Parse(typeName.Split('#')[1]); typeName = typeName.Split('#')[0]; }
        // A full name is looked up in the game's assembly first; otherwise the first type in
        // Host's assembly with that simple name is taken.
        Type type = typeof(FreeModeManager).Assembly.GetType(typeName) ?? typeof(Host).Assembly.GetTypes().First(t => t.Name == typeName);
        // Only components on active objects under active roots are counted, in the order
        // Host.Objects lists the roots and then down each hierarchy, so RiumEnemy#2 is the third
        // active one found that way.
        return Host.Objects().Where(o => o.transform.parent == null && o.activeInHierarchy).SelectMany(o => o.GetComponentsInChildren<Component>())
            .Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).ElementAt(index);
    }

    /// <summary>A button as a player clicks it: Component.Method with its argument, if any.</summary>
    static void Click(string target, string arg)
    {
        string[] p = target.Split('.');
        Component c = Live(p[0]);
        MethodInfo m = c.GetType().GetMethod(p[1]);
        // Every parameter gets the same word, converted to its type; a method with no parameters
        // ignores it.
        object[] args = m.GetParameters().Select(x => Convert.ChangeType(arg, x.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        m.Invoke(c, args);
    }

    /// <summary>A slider or toggle that a component's field holds, moved by the player.</summary>
    static void Set(string target, string value)
    {
        string[] p = target.Split('.');
        Component c = Live(p[0]);
        object widget = c.GetType().GetField(p[1]).GetValue(c);
        if (widget is Slider s) s.value = Num(value);
        if (widget is Toggle t) t.isOn = value == "1" || value == "true";
        // Then runs the handler that Scenes.OnChanged maps to this widget, as the inspector's
        // change event would.
        if (Scenes.OnChanged.TryGetValue((UnityEngine.Object)widget, out var changed)) changed();
    }

    /// <summary>
    /// Builds a slash path from the root down, such as Canvas/ItemSelectGUI/text_score.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

    /// <summary>The active UI texts, then the world objects with their screen positions.</summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder("== frame " + Host.FrameCount + " " + Host.CurrentScene + " ==\n");
        foreach (var text in Host.FindAll<Text>().Where(t => t.enabled && t.text != ""))
            sb.Append("  " + Path(text.transform) + ": " + text.text + "\n");
        Camera cam = Camera.main;
        // Only active root objects with a collider are listed, skipping the ground and
        // ignore-raycast layers, so floor and walls stay out of the output.
        foreach (var go in Host.Objects().Where(o => o.activeInHierarchy && o.transform.parent == null && o.layer != Build.LayerGround && o.layer != Build.LayerIgnoreRaycast && o.GetComponent<Collider>() != null))
        {
            sb.Append("  [" + go.name + "] " + go.transform.position);
            // The screen position is rounded to whole pixels and shown only when a main camera
            // exists.
            if (cam != null) { Vector3 s = cam.WorldToScreenPoint(go.transform.position); sb.Append(" screen (" + Math.Round(s.x) + ", " + Math.Round(s.y) + ")"); }
            var character = go.GetComponent<RiumCharacter>();
            if (character != null) sb.Append(" " + character.movement);
            var status = go.GetComponent<RiumStatus>();
            // Food appears only for a positive foodMax, so objects built with foodMax -1 show life
            // alone.
            if (status != null) sb.Append(" life " + status.life + (status.foodMax > 0 ? " food " + status.food : "") + (status.isDead ? " dead" : ""));
            sb.Append("\n");
        }
        return sb.ToString();
    }
}
