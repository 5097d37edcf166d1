// The start: builds the scene, then runs frames and reads commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        int seed;
        var shell = new Shell(Scene.Build(int.TryParse(Environment.GetEnvironmentVariable("RANDOM_SEED"), out seed) ? seed : (int?)null));
        shell.paced = true;
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            System.Console.WriteLine("> " + line);
            if (!shell.Execute(line)) break;
        }
    }
}

/// <summary>The typed commands: wait, key, swipe, tap, click, center, send, state, quit.</summary>
public class Shell
{
    public readonly Scene scene;
    /// <summary>Frames take real time (1/60 s each), as on a phone; tests leave it off.</summary>
    public bool paced;
    readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
    int soundsShown;

    public Shell(Scene scene) { this.scene = scene; }

    void Frame()
    {
        if (paced)
        {
            var due = TimeSpan.FromSeconds(Time.realtimeSinceStartup + Time.step) - clock.Elapsed;
            if (due > TimeSpan.Zero) System.Threading.Thread.Sleep(due);
        }
        EngineHost.Frame();
    }

    void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Time.step); i > 0; i--) Frame();
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Runs one command; false when the program should end.</summary>
    public bool Execute(string line)
    {
        var args = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0 || args[0].StartsWith("#")) return true;
        try
        {
            switch (args[0])
            {
                case "quit": return false;
                case "wait": Run(F(args[1])); break;
                case "key": Input.PressKey(Key(args[1])); Frame(); break;
                case "swipe": Swipe(F(args[1]), F(args[2])); break;
                case "tap": Tap(args[1]); break;
                case "click": Click(F(args[1]), F(args[2])); break;
                case "center": Center(int.Parse(args[1])); break;
                case "send": Send(args[1], args[2], args.Skip(3).ToArray()); break;
                case "state": System.Console.Write(State()); break;
                default: System.Console.WriteLine("unknown command: " + args[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException
            || e is InvalidCastException || e is TargetParameterCountException)
        {
            System.Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        return true;
    }

    static KeyCode Key(string name)
    {
        switch (name.ToLower())
        {
            case "up": return KeyCode.UpArrow;
            case "down": return KeyCode.DownArrow;
            case "left": return KeyCode.LeftArrow;
            case "right": return KeyCode.RightArrow;
            case "esc": return KeyCode.Escape;
        }
        if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>Press at the screen's centre, drag by (dx, dy) pixels (y up), release: three frames.</summary>
    void Swipe(float dx, float dy)
    {
        var start = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.SetMouse(start, true, true);
        Frame();
        Input.SetMouse(start + new Vector3(dx, dy, 0), true, false);
        Frame();
        Input.SetMouse(start + new Vector3(dx, dy, 0), false, false);
        Frame();
    }

    /// <summary>A mouse click at (x, y) from the top left: OnGUI buttons under it and "Fire1" see it.</summary>
    void Click(float x, float y)
    {
        GUI.Click(x, y);
        Input.SetMouse(new Vector3(x, Screen.height - y, 0), true, true);
        Frame();
        Input.SetMouse(new Vector3(x, Screen.height - y, 0), false, false);
    }

    void Tap(string name)
    {
        System.Collections.Generic.KeyValuePair<GameObject, Action> button;
        if (!scene.buttons.TryGetValue(name, out button)) System.Console.WriteLine("tap: no button " + name);
        else if (!button.Key.activeInHierarchy) System.Console.WriteLine("tap: " + name + " is not shown");
        else button.Value();
        Frame();
    }

    void Center(int index)
    {
        if (!scene.shopGrid.gameObject.activeInHierarchy) System.Console.WriteLine("center: the shop is not shown");
        else scene.shopGrid.CenterOn(scene.shopGrid.transform.GetChild(index));
        Frame();
    }

    /// <summary>What Unity's SendMessage does, for handlers no button reaches; a returned value is printed.</summary>
    void Send(string objectName, string method, string[] args)
    {
        var target = EngineHost.allObjects.FirstOrDefault(o => o.name == objectName);
        if (target == null) { System.Console.WriteLine("send: no object " + objectName); return; }
        bool found = false;
        foreach (var c in target.GetComponents<MonoBehaviour>())
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) continue;
            found = true;
            var ps = m.GetParameters();
            if (args.Length > ps.Length) throw new TargetParameterCountException(method + " takes " + ps.Length + " argument(s)");
            object[] values = ps.Select((p, i) => i >= args.Length ? null : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i], true)
                : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            var result = m.Invoke(c, values);
            if (m.ReturnType != typeof(void)) System.Console.WriteLine(method + " returned " + result);
        }
        if (!found) { System.Console.WriteLine("send: no method " + method + " on " + objectName); return; }
        Frame();
    }

    /// <summary>App state, shown panels, shown labels, the current floor, positions and the sounds since the last call.</summary>
    public string State()
    {
        var game = scene.game;
        var sb = new StringBuilder();
        sb.AppendFormat(CultureInfo.InvariantCulture, "== {0:F2} s  state {1}  timeScale {2}\n", Time.time, scene.app.appState, Time.timeScale);
        sb.Append("panels: ").Append(string.Join(", ", scene.panels.Where(p => p.activeInHierarchy).Select(p => p.name))).Append('\n');
        var labels = EngineHost.allObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<UILabel>());
        sb.Append("labels: ").Append(string.Join(", ", labels.Select(l => l.name + "=\"" + l.text + "\""))).Append('\n');
        if (game.centerObj != null)
            sb.AppendFormat("floor: {0} open {1}, next {2}; dead {3}\n", game.centerObj.name, game.centerObj._openWay, game.nextObj == null ? "-" : game.nextObj.name, game.isDead);
        sb.AppendFormat("player {0}{1}  magma {2}\n", scene.player.transform.position, scene.player.gameObject.activeSelf ? "" : " (hidden)", game.magma.position);
        var played = AudioSource.played;
        sb.Append("sounds: ").Append(string.Join(", ", played.Skip(soundsShown))).Append('\n');
        soundsShown = played.Count;
        return sb.ToString();
    }
}
