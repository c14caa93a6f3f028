// The host's part, in place of the Unity player: builds the named scene, then runs the engine loop
// on typed commands read from standard input, one a line, in place of clicks and keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // With no scene name there is nothing to build, so it prints usage and returns exit code
        // 2.
        if (args.Length == 0)
        {
            Console.WriteLine("usage: dotnet run --project example -- <Scene> [--participant]");
            return 2;
        }
        // Register must run before LoadScene: it registers the scene builders by name and sets the
        // participant flag that the Menu scene reads.
        Scenes.Register(participant: args.Contains("--participant"));
        Engine.LoadScene(args[0]);
        string line;
        // Runs one command per line until standard input ends, which returns 0 just as quit does.
        while ((line = Console.ReadLine()) != null)
        {
            // Only argument, missing-key, format and invalid-operation errors are printed with a
            // "!" prefix and let the loop go on; any other exception leaves Main.
            try
            {
                if (!Commands.Run(line)) break;
            }
            catch (Exception e) when (e is ArgumentException || e is KeyNotFoundException || e is FormatException || e is InvalidOperationException)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        return 0;
    }
}

/// <summary>The typed commands: each stands for a user's click, key or wait.</summary>
public static class Commands
{
    /// <summary>
    /// Printed for any first word that is not a known command.
    /// </summary>
    static readonly string Usage = "commands: wait <s> | show | click <obj> | type <obj> <text> | select <obj> <i> | toggle <obj> on|off"
        + " | slide <obj> <v> | key <KeyCode> <s> | mouse <dx> <s> | remote <nick> create <room>|join|leave|rpc <obj> <method> [args]|call <obj> <method>"
        + " | done | close | quit";

    public static bool Run(string line)
    {
        // Empty entries are dropped, so repeated spaces don't shift the arguments; blank lines and
        // lines starting with "#" are skipped as comments.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        switch (w[0])
        {
            case "quit": return false;
            // Seconds are parsed with the invariant culture, so "0.5" reads the same under any
            // system locale.
            case "wait": Engine.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "show": Show().ForEach(Console.WriteLine); break;
            case "click":
                Button button = Find<Button>(w[1]);
                // A button that is not interactable refuses the click; the exception is reported
                // by Main's loop.
                if (!button.interactable) throw new InvalidOperationException(w[1] + " is not interactable");
                button.onClick.Invoke();
                break;
            // Every word after the object name is joined with single spaces, so "type RoomInput my
            // room" sets "my room".
            case "type": Find<TMP_InputField>(w[1]).text = string.Join(" ", w.Skip(2)); break;
            case "select": Find<Dropdown>(w[1]).value = int.Parse(w[2]); break;
            case "toggle":
                Toggle toggle = Find<Toggle>(w[1]);
                if (!toggle.interactable) throw new InvalidOperationException(w[1] + " is not interactable");
                // Any word other than "on" switches it off.
                toggle.isOn = w[2] == "on";
                break;
            case "slide": Find<Slider>(w[1]).value = float.Parse(w[2], CultureInfo.InvariantCulture); break;
            case "key":
                // The key stays held for that many seconds of engine time and is released
                // afterwards; mouse does the same with a mouse movement of dx.
                Input.Hold(Enum.Parse<KeyCode>(w[1]));
                Engine.Run(float.Parse(w[2], CultureInfo.InvariantCulture));
                Input.Release();
                break;
            case "mouse":
                Input.MoveMouse(float.Parse(w[1], CultureInfo.InvariantCulture));
                Engine.Run(float.Parse(w[2], CultureInfo.InvariantCulture));
                Input.Release();
                break;
            case "remote": Remote(w); break;
            // With a null name, Find takes the first active Simulator_Client on any object.
            case "done": Find<Simulator_Client>(null).SendSimulationDone(); break;
            case "close": Find<Simulator_Client>(null).CloseSeverConnection(); break;
            default: Console.WriteLine(Usage); break;
        }
        return true;
    }

    /// <summary>
    /// w[1] is the remote player's nickname, w[2] the action, and w[3] the room or object name.
    /// </summary>
    static void Remote(string[] w)
    {
        switch (w[2])
        {
            case "create": RoomServer.RemoteCreate(w[1], w[3]); break;
            case "join": RoomServer.RemoteJoin(w[1]); break;
            case "leave": RoomServer.RemoteLeave(w[1]); break;
            // Arguments from the sixth word on go over as strings, and RemoteRpc converts them to
            // the method's parameter types.
            case "rpc": RoomServer.RemoteRpc(w[1], w[3], w[4], w.Skip(5).ToArray()); break;
            case "call": RoomServer.RemoteCall(w[1], w[3], w[4]); break;
            default: throw new ArgumentException("remote <nick> create <room>|join|leave|rpc <object> <method> [args]|call <object> <method>");
        }
    }

    /// <summary>The active component of that type on the object of that name (any object when the name is null).</summary>
    public static T Find<T>(string name) where T : Component =>
        Engine.LiveComponents<T>().FirstOrDefault(c => name == null || c.gameObject.name == name)
        ?? throw new ArgumentException("no active " + typeof(T).Name + " named " + name);

    /// <summary>Every active text, button, input, dropdown, toggle and slider with its state.</summary>
    public static List<string> Show()
    {
        var lines = new List<string>();
        // Every live component is tested. Only the UI kinds below give a state line, such as
        // "StartButton: button (not interactable)"; the rest map to null and are left out.
        foreach (Component c in Engine.LiveComponents<Component>())
        {
            string state = c switch
            {
                Text t => "text \"" + t.text + "\"",
                TMP_Text t => "text \"" + t.text + "\"",
                Button b => "button" + (b.interactable ? "" : " (not interactable)"),
                TMP_InputField i => "input \"" + i.text + "\"",
                Dropdown d => "dropdown " + d.value + " of [" + string.Join(", ", d.options.Select(o => o.text)) + "]" + (d.enabled ? "" : " (disabled)"),
                Toggle t => "toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : " (not interactable)"),
                Slider s => "slider " + s.value,
                _ => null,
            };
            if (state != null) lines.Add(c.gameObject.name + ": " + state);
        }
        return lines;
    }
}
