using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The start: plays Unity's part. Loads GAMEPLAY, runs the player loop in frames of 1/60 s of game time, reads
// `click <button>`, `key <KeyCode>` and `wait <seconds>` lines and prints the screen after each.
public static class Program
{
    static int urlsShown;

    public static void Main()
    {
        World.Start();
        EngineHost.Run(2f);
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Handle(line.Trim()));
        }
    }

    public static string Handle(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 2);
        string argument = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "click":
                if (!Click(argument)) return "no button " + argument;
                break;
            case "key":
                if (!Enum.TryParse(argument, out KeyCode key)) return "no key " + argument;
                EngineHost.PressKey(key);
                break;
            case "wait":
                EngineHost.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            default:
                return "lines: click <button>, key <KeyCode>, wait <seconds>";
        }
        EngineHost.Run(0.5f);
        return Screen();
    }

    // Presses an active, interactable button found by object name or path.
    public static bool Click(string name)
    {
        Button button = GameObject.Find(name)?.GetComponent<Button>();
        if (button == null || !button.interactable) return false;
        button.onClick.Invoke();
        return true;
    }

    // The screen as a player reads it: the texts of the active Text and TextMesh objects in hierarchy order, then
    // any URL opened and a quit.
    public static string Screen()
    {
        var lines = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .SelectMany(root => root.GetComponentsInChildren<Component>())
            .Select(c => c is Text text ? text.text : c is TextMesh mesh ? mesh.text : null)
            .Where(t => !string.IsNullOrEmpty(t)).ToList();
        lines.AddRange(EngineHost.OpenedUrls.Skip(urlsShown).Select(url => "[opened " + url + "]"));
        urlsShown = EngineHost.OpenedUrls.Count;
        if (EngineHost.QuitRequested) lines.Add("[quit]");
        return string.Join(Environment.NewLine, lines);
    }
}
