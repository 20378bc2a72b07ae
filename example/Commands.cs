using System;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns the host's typed commands into engine input and frames, and shows the scene's objects.
/// </summary>
public static class Commands
{
    public const string Help = "commands: key KEY | button NAME | hold NAME | release NAME | click PATH | type PATH TEXT | frames N | show [PATH] | quit";

    /// <summary>
    /// Runs one command line; returns what it shows, or null.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "":
                return null;
            case "key":
            case "button":
                EngineHost.Tap(argument);
                return null;
            case "hold":
                EngineHost.Press(argument);
                EngineHost.Frame();
                return null;
            case "release":
                EngineHost.Release(argument);
                EngineHost.Frame();
                return null;
            case "frames":
                EngineHost.Frames(int.Parse(argument, CultureInfo.InvariantCulture));
                return null;
            case "click":
                return OnActive(argument, go => EngineHost.Click(go));
            case "type":
                string[] pathAndText = argument.Split(' ', 2);
                if (EngineHost.Find(pathAndText[0])?.GetComponent<TMP_InputField>() == null)
                {
                    return "no text field at " + pathAndText[0] + "\n";
                }
                return OnActive(pathAndText[0], go => EngineHost.Type(go, pathAndText.Length > 1 ? pathAndText[1] : ""));
            case "show":
                return Show(argument);
            default:
                return "unknown command: " + line.Trim() + "\n" + Help + "\n";
        }
    }

    private static string OnActive(string path, Action<GameObject> action)
    {
        GameObject go = EngineHost.Find(path);
        if (go == null || !go.activeInHierarchy)
        {
            return "no active object at " + path + "\n";
        }
        action(go);
        EngineHost.Frame();
        return null;
    }

    /// <summary>
    /// The active objects under a path (the whole scene without one), one a line, with their texts,
    /// fields, colours, positions and the selection.
    /// </summary>
    public static string Show(string path)
    {
        StringBuilder text = new StringBuilder();
        if (path == "")
        {
            EngineHost.Roots().ForEach(root => Show(root.transform, 0, text));
        }
        else if (EngineHost.Find(path) is GameObject go && go)
        {
            Show(go.transform, 0, text);
        }
        return text.Length > 0 ? text.ToString() : "no active object at " + path + "\n";
    }

    private static void Show(Transform transform, int depth, StringBuilder text)
    {
        GameObject go = transform.gameObject;
        if (!go.activeInHierarchy)
        {
            return;
        }
        text.Append(' ', depth * 2).Append(go.name);
        if (go.GetComponent<TMP_InputField>() is TMP_InputField field && field)
        {
            text.Append(" [").Append(field.text).Append(']');
        }
        else if (go.GetComponent<TMP_Text>() is TMP_Text label && label)
        {
            text.Append(" \"").Append(label.text).Append('"');
        }
        if (go.GetComponent<Image>() is Image image && image)
        {
            text.Append(' ').Append(image.color);
        }
        if (go.GetComponent<Selectable>() is Selectable selectable && selectable && !selectable.IsInteractable())
        {
            text.Append(" (not interactable)");
        }
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go)
        {
            text.Append(" (selected)");
        }
        if (transform.localPosition != Vector3.zero)
        {
            text.Append(" at ").Append(transform.localPosition);
        }
        text.Append('\n');
        foreach (Transform child in transform)
        {
            Show(child, depth + 1, text);
        }
    }
}
