using System;
using System.IO;
using System.Linq;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part of a run: frames, and typed lines turned into the input Unity would deliver. It
/// prints the texts the screens show and each change of the active state.
/// </summary>
public class Player
{
    private readonly GameMainLogic game;
    private readonly TextWriter output;
    private string state;

    public Player(GameMainLogic game, TextWriter output)
    {
        this.game = game;
        this.output = output;
        Engine.Shown += (shown, text) => output.WriteLine("  " + Label(shown) + ": " + (text ?? string.Empty).Replace("\n", " / "));
        Engine.Copied += text => output.WriteLine("  clipboard: " + text);
    }

    public bool Quit
    {
        get { return Engine.QuitRequested; }
    }

    /// <summary>
    /// The key of the active state.
    /// </summary>
    public string State
    {
        get { return ((LogicControllerAdvancedBase)game.Controller).Name; }
    }

    public void Run(float seconds)
    {
        for (float t = 0; t < seconds && !Quit; t += Engine.FrameTime)
        {
            Engine.Frame();
            if (State != state)
            {
                state = State;
                output.WriteLine("== " + state);
            }
        }
    }

    /// <summary>
    /// One typed line: click NAME, tap POINT, type TEXT, key escape, net on|off, wait SECONDS or quit. Each but quit is followed by
    /// three seconds of frames.
    /// </summary>
    public void Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string rest = words.Length > 1 ? words[1] : string.Empty;
        float seconds = 3f;
        switch (words[0])
        {
            case "click":
                Click(rest);
                break;
            case "tap":
                UnityEngine.Object.FindObjectOfType<BoardView>().Tap(int.Parse(rest));
                break;
            case "type":
                // The input field on the screen is the one with focus; the line ends as Enter ends it.
                InputField field = UnityEngine.Object.FindObjectOfType<InputField>();
                if (field == null)
                {
                    output.WriteLine("no input field on the screen");
                    return;
                }
                field.text = rest;
                field.DeactivateInputField();
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "net":
                Engine.Reachable = rest == "on";
                break;
            case "wait":
                seconds = float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                break;
            case "quit":
                Application.Quit();
                return;
            default:
                output.WriteLine("? " + line);
                return;
        }
        Run(seconds);
    }

    /// <summary>
    /// A UI button takes the click through its onClick; any other object as a mouse click on it.
    /// </summary>
    private void Click(string name)
    {
        GameObject target = Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        if (target == null)
        {
            output.WriteLine("no " + name + " on the screen");
            return;
        }
        Button button = target.GetComponent<Button>();
        if (button != null && button.interactable)
            button.onClick.Invoke();
        else if (button == null)
            target.SendMessage("OnMouseUpAsButton");
    }

    private static string Label(UnityEngine.Object shown)
    {
        Transform transform = ((Component)shown).transform;
        return transform.name == "Text" && transform.parent != null ? transform.parent.name : transform.name;
    }
}
