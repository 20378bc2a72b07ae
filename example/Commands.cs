/*
 * Runs one line of host input at a time against the engine through EngineHost. Input commands set
 * state and then step a frame. Object commands find a GameObject by path and act only if it is
 * active in the hierarchy. Show and inspect return text that describes the scene. Users added with
 * join are kept by name so that leave can find them. A command that returns null has nothing to
 * report.
 */
using System;
using System.Globalization;
using System.Reflection;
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
    /// <summary>
    /// The usage line, returned after any unknown command.
    /// </summary>
    public const string Help = "commands: key KEY | button NAME | hold NAME | release NAME | axis NAME VALUE | mouse X Y | scroll Y | click PATH | enter PATH | exit PATH | type PATH TEXT | slide PATH VALUE | choose PATH OPTION | frames N | show [PATH] | inspect PATH | join NAME | leave NAME | quit";

    /// <summary>
    /// The other users who joined the session by command, by name.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, XRServer.RemoteUser> _remoteUsers = new System.Collections.Generic.Dictionary<string, XRServer.RemoteUser>();

    /// <summary>
    /// Whether "frames" runs its frames in real time, so that work off the main thread (downloads)
    /// goes on meanwhile, as it would in the player.
    /// </summary>
    public static bool RealTime { get; set; }

    /// <summary>
    /// Runs one command line; returns what it shows, or null.
    /// </summary>
    public static string Run(string line)
    {
        // The line splits into at most two words, the command and everything after it, so
        // arguments keep their inner spaces. For example, "type A/B hello there" gives "type" and
        // "A/B hello there".
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            // A blank line does nothing.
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
            case "axis":
                // The value is taken after the last space, so an axis name may hold spaces: "Mouse
                // X 0.5" gives the name "Mouse X" and the value 0.5.
                int split = argument.LastIndexOf(' ');
                EngineHost.SetAxis(argument.Substring(0, split), float.Parse(argument.Substring(split + 1), CultureInfo.InvariantCulture));
                EngineHost.Frame();
                return null;
            case "mouse":
                string[] position = argument.Split(' ');
                // Numbers are parsed with the invariant culture, so a dot is always the decimal
                // point.
                EngineHost.SetMouse(float.Parse(position[0], CultureInfo.InvariantCulture), float.Parse(position[1], CultureInfo.InvariantCulture));
                EngineHost.Frame();
                return null;
            case "scroll":
                EngineHost.Scroll(float.Parse(argument, CultureInfo.InvariantCulture));
                EngineHost.Frame();
                return null;
            case "enter":
                return OnActive(argument, go => EngineHost.Enter(go));
            case "exit":
                return OnActive(argument, go => EngineHost.Exit(go));
            case "inspect":
                // The "is" pattern also yields the not-found message when Find returns null.
                return EngineHost.Find(argument) is GameObject inspected ? Inspect(inspected) : "no object at " + argument + "\n";
            case "frames":
                // Steps N frames. In real time it sleeps 16 ms after each frame, so other threads
                // can progress between frames.
                for (int frame = int.Parse(argument, CultureInfo.InvariantCulture); frame > 0; frame--)
                {
                    EngineHost.Frame();
                    System.Threading.Thread.Sleep(RealTime ? 16 : 0);
                }
                return null;
            case "click":
                return OnActive(argument, go => EngineHost.Click(go));
            case "type":
                string[] pathAndText = argument.Split(' ', 2);
                // The field is checked first so that a missing field gets its own message. With no
                // text after the path, an empty string is typed.
                if (EngineHost.Find(pathAndText[0])?.GetComponent<TMP_InputField>() == null)
                {
                    return "no text field at " + pathAndText[0] + "\n";
                }
                return OnActive(pathAndText[0], go => EngineHost.Type(go, pathAndText.Length > 1 ? pathAndText[1] : ""));
            case "slide":
                // The path runs up to the last space and the value comes after it. A path with no
                // space gives the "no slider" message.
                int valueAt = argument.LastIndexOf(' ');
                if (valueAt < 0 || EngineHost.Find(argument.Substring(0, valueAt))?.GetComponent<Slider>() == null)
                {
                    return "no slider at " + argument + "\n";
                }
                return OnActive(argument.Substring(0, valueAt), go =>
                {
                    // Setting value raises the slider's change event. The pointer-up that follows
                    // lets handlers that wait for release run too.
                    go.GetComponent<Slider>().value = float.Parse(argument.Substring(valueAt + 1), CultureInfo.InvariantCulture);
                    EngineHost.PointerUp(go);
                });
            case "choose":
                string[] pathAndOption = argument.Split(' ', 2);
                // Without an option word the drop-down is treated as missing.
                TMP_Dropdown dropdown = pathAndOption.Length < 2 ? null : EngineHost.Find(pathAndOption[0])?.GetComponent<TMP_Dropdown>();
                if (dropdown == null)
                {
                    return "no drop-down at " + pathAndOption[0] + "\n";
                }
                // Options are matched by exact text, and the first match wins.
                int index = dropdown.options.FindIndex(option => option.text == pathAndOption[1]);
                if (index < 0)
                {
                    return "no option " + pathAndOption[1] + " at " + pathAndOption[0] + "\n";
                }
                return OnActive(pathAndOption[0], go => dropdown.value = index);
            case "show":
                return Show(argument);
            case "join":
            case "leave":
                // Both commands need a running session server.
                if (XRServer.SessionServer.Instance == null)
                {
                    return "no session\n";
                }
                if (words[0] == "join")
                {
                    // Users are stored by name, so leave can later find the user that join made.
                    _remoteUsers[argument] = XRServer.SessionServer.Instance.AddRemoteUser(argument);
                }
                else if (_remoteUsers.Remove(argument, out XRServer.RemoteUser user))
                {
                    user.Leave();
                }
                EngineHost.Frame();
                return null;
            default:
                return "unknown command: " + line.Trim() + "\n" + Help + "\n";
        }
    }

    /// <summary>
    /// Runs an action on the object at path only if it exists and is active in the hierarchy, then
    /// steps one frame so the effects show.
    /// </summary>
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
        // With no path, a header line comes first: the loaded scenes, screen mode, cursor lock and
        // visibility, and the mouse position. Then every root is listed.
        if (path == "")
        {
            text.Append("Scenes ").Append(string.Join(", ", EngineHost.LoadedScenes())).Append("; screen ").Append(Screen.fullScreen ? "fullscreen" : "windowed")
                .Append(", cursor ").Append(Cursor.lockState == CursorLockMode.Locked ? "locked" : "free")
                .Append(Cursor.visible ? " and visible" : " and hidden").Append(", mouse at ").Append((Vector2)Input.mousePosition).Append('\n');
            EngineHost.Roots().ForEach(root => Show(root.transform, 0, text));
        }
        else if (EngineHost.Find(path) is GameObject go && go)
        {
            Show(go.transform, 0, text);
        }
        // A path found but inactive adds nothing, so it gets the same message as a missing path.
        // The header means an empty path never does.
        return text.Length > 0 ? text.ToString() : "no active object at " + path + "\n";
    }

    private static void Show(Transform transform, int depth, StringBuilder text)
    {
        GameObject go = transform.gameObject;
        // Inactive objects are skipped together with their whole subtree.
        if (!go.activeInHierarchy)
        {
            return;
        }
        // Each level indents two spaces: depth 2 gives four spaces before the name.
        text.Append(' ', depth * 2).Append(go.name);
        // An input field shows its text in brackets and is preferred over a plain label on the
        // same object, which shows its text in quotes.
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
        if (go.GetComponent<CanvasGroup>() is CanvasGroup group && group)
        {
            text.Append(" alpha ").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture));
        }
        if (go.GetComponent<Toggle>() is Toggle toggle && toggle)
        {
            text.Append(toggle.isOn ? " (on)" : " (off)");
        }
        if (go.GetComponent<Slider>() is Slider slider && slider)
        {
            text.Append(" = ").Append(slider.value.ToString(CultureInfo.InvariantCulture));
        }
        // The index is checked against the options first, so an empty or out-of-range drop-down
        // prints nothing.
        if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown && dropdown && dropdown.value >= 0 && dropdown.value < dropdown.options.Count)
        {
            text.Append(" [").Append(dropdown.options[dropdown.value].text).Append(']');
        }
        if (go.GetComponent<Selectable>() is Selectable selectable && selectable && !selectable.IsInteractable())
        {
            text.Append(" (not interactable)");
        }
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go)
        {
            text.Append(" (selected)");
        }
        // Position, scale and rotation print only when they differ from the identity values,
        // keeping untouched objects to their name.
        if (transform.localPosition != Vector3.zero)
        {
            text.Append(" at ").Append(transform.localPosition);
        }
        if (transform.localScale != Vector3.one)
        {
            text.Append(" scaled ").Append(transform.localScale);
        }
        if (transform.localRotation.eulerAngles != Vector3.zero)
        {
            text.Append(" turned ").Append(transform.localRotation.eulerAngles);
        }
        text.Append('\n');
        foreach (Transform child in transform)
        {
            Show(child, depth + 1, text);
        }
    }

    /// <summary>
    /// The public state of the program's components on an object: one line a component, with the
    /// properties that hold plain values.
    /// </summary>
    private static string Inspect(GameObject go)
    {
        StringBuilder text = new StringBuilder();
        foreach (Component component in go.GetComponents<Component>())
        {
            Type type = component.GetType();
            // Components from Unity's own assembly, such as Transform, are skipped, so only the
            // program's components are listed.
            if (type.Assembly == typeof(GameObject).Assembly)
            {
                continue;
            }
            text.Append(type.Name).Append(':');
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                Type valueType = property.PropertyType;
                // Properties declared in Unity's assembly (inherited ones) and indexers are left
                // out. Only primitives, enums, strings, Vector2 and Vector3 are printed, each
                // through the invariant culture.
                if (property.DeclaringType.Assembly != typeof(GameObject).Assembly && property.GetIndexParameters().Length == 0
                    && (valueType.IsPrimitive || valueType.IsEnum || valueType == typeof(string) || valueType == typeof(Vector2) || valueType == typeof(Vector3)))
                {
                    text.Append(' ').Append(property.Name).Append('=').Append(Convert.ToString(property.GetValue(component), CultureInfo.InvariantCulture));
                }
            }
            text.Append('\n');
        }
        return text.ToString();
    }
}
