using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game: registers and loads the scenes, runs the frames and delivers the player's input.
/// One command a line: click PATH, hover PATH, leave PATH, slide PATH VALUE, toggle PATH, wait SECONDS, screen, quit.
/// A PATH is a name that GameObject.Find resolves, or Root/Child/...
/// </summary>
public class ConsolePlayer
{
    private readonly TextWriter _output;

    public ConsolePlayer(TextWriter output)
    {
        _output = output;
    }

    public void Start()
    {
        GameScenes.Register();
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    /// <summary>Runs one command; false once the player quits.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : string.Empty;

        try
        {
            return Run(words[0], argument);
        }
        catch (Exception e) when (!(e is ArgumentException))
        {
            // As Unity's EventSystem does, an exception in a handler is logged and the game goes on.
            Debug.LogException(e);
            return true;
        }
    }

    private bool Run(string command, string argument)
    {
        switch (command)
        {
            case "":
                break;
            case "click":
                Click(argument);
                break;
            case "hover":
                Pointer(argument, (trigger, data) => trigger.OnPointerEnter(data));
                break;
            case "leave":
                Pointer(argument, (trigger, data) => trigger.OnPointerExit(data));
                break;
            case "slide":
                int split = argument.LastIndexOf(' ');
                Find<Slider>(argument.Substring(0, split)).value = float.Parse(argument.Substring(split + 1), CultureInfo.InvariantCulture);
                break;
            case "toggle":
                Toggle toggle = Find<Toggle>(argument);
                toggle.isOn = !toggle.isOn;
                break;
            case "wait":
                Engine.RunSeconds(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "screen":
                PrintScreen();
                break;
            case "quit":
                return false;
            default:
                _output.WriteLine("unknown command: " + command);
                break;
        }
        return true;
    }

    /// <summary>Pointer down on the object, then a click on the topmost button there: its own, else its last active descendant's.</summary>
    private void Click(string path)
    {
        Pointer(path, (trigger, data) => trigger.OnPointerDown(data));

        GameObject target = GameObject.Find(path);
        Button[] buttons = target ? target.GetComponentsInChildren<Button>() : new Button[0];
        Button button = target && target.GetComponent<Button>() ? target.GetComponent<Button>() : buttons.Length > 0 ? buttons[buttons.Length - 1] : null;
        if (button)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }

    private void Pointer(string path, Action<EventTrigger, PointerEventData> deliver)
    {
        GameObject target = GameObject.Find(path);
        if (!target)
        {
            _output.WriteLine("not found: " + path);
            return;
        }
        foreach (EventTrigger trigger in target.GetComponents<EventTrigger>())
        {
            deliver(trigger, new PointerEventData(EventSystem.current));
        }
    }

    private T Find<T>(string path) where T : Component
    {
        GameObject target = GameObject.Find(path);
        if (!target)
        {
            throw new ArgumentException("not found: " + path);
        }
        return target.GetComponent<T>();
    }

    private void PrintScreen()
    {
        _output.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (text.enabled && !string.IsNullOrEmpty(text.text))
            {
                _output.WriteLine(PathOf(text.transform) + ": " + text.text.Replace("\n", " / "));
            }
        }
    }

    public static string PathOf(Transform transform)
    {
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }
}
