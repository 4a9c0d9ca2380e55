using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using TMPro;
using VoxelBusters.NativePlugins;

/// <summary>
/// Does the part of the engine's host that Unity would: shows the splash, lets it load the Startup
/// scene, and runs the commands a player's input amounts to.
/// Commands: wait S, tap, key escape, call Component.Method [arg], notification TYPE, show, quit.
/// </summary>
public static class Host
{
    public const float frameTime = 1f / 30f;

    /// <summary>
    /// Registers the scene and the prefabs, shows the splash and runs frames until the first screen
    /// is up. Call Engine.Reset() before starting again.
    /// </summary>
    public static void Start()
    {
        SceneBuilder.Register();

        // The splash scene: its animation starts the loading and, once the load is done, reaches Done.
        GameObject splashObject = Placeholders.Child(null, "Splash");
        Animator splashAnimator = Placeholders.Animator(splashObject, "Logo:2", "Done:0.5");
        splashAnimator.Play("Logo", 0, 0);
        Splash splash = splashObject.AddComponent<Splash>();
        splash.splashAnimator = splashAnimator;
        splashObject.SetActive(true);
        splash.StartCoroutine(splash.StartLoading());

        for (int frame = 0; frame < 300 && !splashAnimator.GetBool("Loaded"); frame++)
        {
            Engine.Step(frameTime);
        }
        splashAnimator.Play("Done", 0, 0);
        Engine.Run(2f);
    }

    /// <summary>
    /// Runs one command line; false once the game should stop (quit, or the game quit itself).
    /// </summary>
    public static bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return !Engine.quitRequested;
        }
        Console.Out.WriteLine("> " + line);

        string[] words = line.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string command = words[0].ToLowerInvariant();
        string rest = words.Length > 1 ? words[1].Trim() : null;

        if (command == "quit" || command == "exit")
        {
            return false;
        }
        else if (command == "wait")
        {
            float seconds;
            if (rest == null || !float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                Console.Out.WriteLine("wait needs seconds, e.g. wait 1.5");
            }
            else
            {
                Engine.Run(seconds);
            }
        }
        else if (command == "tap")
        {
            Input.PressMouse();
            Engine.Step(frameTime);
            Input.ReleaseMouse();
            Engine.Step(frameTime);
        }
        else if (command == "key")
        {
            if (rest != null && rest.ToLowerInvariant() == "escape")
            {
                Input.PressKey(KeyCode.Escape);
                Engine.Step(frameTime);
            }
            else
            {
                Console.Out.WriteLine("Unknown key: " + rest);
            }
        }
        else if (command == "call")
        {
            if (rest == null)
            {
                Console.Out.WriteLine("call needs Component.Method [arg]");
            }
            else
            {
                string[] parts = rest.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                Call(parts[0], parts.Length > 1 ? parts[1].Trim() : null);
            }
        }
        else if (command == "notification")
        {
            if (rest == null)
            {
                Console.Out.WriteLine("notification needs a push type, e.g. notification freeGift");
            }
            else
            {
                // The OS opens the game from a notification of that push type, as when the user taps one.
                CrossPlatformNotification notification = new CrossPlatformNotification();
                notification.UserInfo = new Dictionary<string, string> { { "pushType", rest } };
                NotificationService.LaunchWithLocalNotification(notification);
            }
        }
        else if (command == "show")
        {
            Console.Out.Write(Show());
        }
        else
        {
            Console.Out.WriteLine("Unknown command: " + line + " (wait S, tap, key escape, call Component.Method [arg], notification TYPE, show, quit)");
        }
        return !Engine.quitRequested;
    }

    /// <summary>
    /// Calls a method by name on the first active object with the component, as a button, an event
    /// trigger or an animation event of the scene would. Returns false when nothing was called.
    /// </summary>
    public static bool Call(string target, string argument)
    {
        int dot = target.LastIndexOf('.');
        Type type = dot > 0 ? FindType(target.Substring(0, dot)) : null;
        if (type == null)
        {
            Console.Out.WriteLine("No component type " + target);
            return false;
        }
        string methodName = target.Substring(dot + 1);

        Component component = null;
        foreach (Component candidate in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            if (type.IsInstanceOfType(candidate))
            {
                component = candidate;
                break;
            }
        }
        if (component == null)
        {
            Console.Out.WriteLine("No active " + type.Name);
            return false;
        }

        for (Type t = type; t != null; t = t.BaseType)
        {
            foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object[] arguments;
                if (method.Name != methodName || !Arguments(method, argument, component, out arguments))
                {
                    continue;
                }
                try
                {
                    method.Invoke(component, arguments);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return true;
            }
        }
        Console.Out.WriteLine("No method " + target + (argument == null ? "()" : "(" + argument + ")"));
        return false;
    }

    /// <summary>
    /// The active menu and popup and the text of the visible labels.
    /// </summary>
    public static string Show()
    {
        StringBuilder text = new StringBuilder();
        string menu = "-", popup = "-";
        if (UIManager.Instance)
        {
            UIManager.menuObject activeMenu = UIManager.Instance.GetActiveMenu();
            if (!string.IsNullOrEmpty(activeMenu.menuID))
            {
                menu = activeMenu.menuID;
            }
            foreach (Popup candidate in UnityEngine.Object.FindObjectsOfType<Popup>())
            {
                popup = popup == "-" ? candidate.popupID : popup + "," + candidate.popupID;
            }
        }
        text.Append("menu: " + menu + "  popup: " + popup);
        if (GameManager.Instance)
        {
            // No counter is on screen; the wallet is read where the game keeps it.
            FieldInfo diamonds = typeof(GameManager).GetField("m_diamonds", BindingFlags.Instance | BindingFlags.NonPublic);
            text.Append("  coins: " + GameManager.Instance.GetCoins());
            if (diamonds != null)
            {
                text.Append("  diamonds: " + diamonds.GetValue(GameManager.Instance));
            }
        }
        text.AppendLine();
        // The art is blank, so the world is told in numbers: where the player is and the platform
        // of the next row (rows are 2 apart).
        if (GameplayManager.Instance && LevelManager.Instance && LevelManager.Instance.player)
        {
            Vector3 player = LevelManager.Instance.player.transform.position;
            text.Append(string.Format(CultureInfo.InvariantCulture, "  player: x {0:0.00} y {1:0.00}", player.x, player.y));
            Platform platform = NextPlatform();
            if (platform)
            {
                text.Append(string.Format(CultureInfo.InvariantCulture, "  next platform: x {0:0.00} y {1:0.00}", platform.transform.position.x, platform.transform.position.y));
            }
            text.AppendLine();
        }
        foreach (TextMeshProUGUI label in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
        {
            string shown = Plain(label.text);
            if (label.enabled && shown.Length > 0)
            {
                Transform parent = label.transform.parent;
                text.AppendLine("  " + (parent != null ? parent.name + "/" : "") + label.name + ": " + shown);
            }
        }
        return text.ToString();
    }

    // Rich text as a reader sees it: sprites by name, tags dropped, lines joined.
    static string Plain(string richText)
    {
        string shown = Regex.Replace(richText ?? "", "<sprite name=([a-z]+)>", "($1)");
        shown = Regex.Replace(shown, "<[^>]*>", "");
        return Regex.Replace(shown, "\\s*\n\\s*", " / ").Trim();
    }

    static Type FindType(string name)
    {
        foreach (Assembly assembly in new Assembly[] { typeof(GameManager).Assembly, typeof(Host).Assembly })
        {
            foreach (Type type in assembly.GetTypes())
            {
                if ((type.FullName == name || type.Name == name) && typeof(Component).IsAssignableFrom(type))
                {
                    return type;
                }
            }
        }
        return null;
    }

    // A single parameter takes the whole argument; more take one word each.
    static bool Arguments(MethodInfo method, string argument, Component component, out object[] arguments)
    {
        ParameterInfo[] parameters = method.GetParameters();
        string[] words = argument == null ? new string[0]
            : parameters.Length == 1 ? new string[] { argument } : argument.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        arguments = new object[parameters.Length];
        if (words.Length != parameters.Length)
        {
            return false;
        }
        for (int i = 0; i < parameters.Length; i++)
        {
            if (!Convert(words[i], parameters[i].ParameterType, component, out arguments[i]))
            {
                return false;
            }
        }
        return true;
    }

    static bool Convert(string word, Type type, Component component, out object value)
    {
        value = null;
        if (type == typeof(string))
        {
            value = word;
            return true;
        }
        if (type == typeof(int))
        {
            int number;
            bool parsed = int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            value = number;
            return parsed;
        }
        if (type == typeof(float))
        {
            float number;
            bool parsed = float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            value = number;
            return parsed;
        }
        if (type == typeof(bool))
        {
            bool flag;
            bool parsed = bool.TryParse(word, out flag);
            value = flag;
            return parsed;
        }
        if (type.IsEnum)
        {
            try
            {
                value = Enum.Parse(type, word, true);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject found = FindObject(word, component.transform.root);
            if (found == null)
            {
                return false;
            }
            value = type == typeof(GameObject) ? (object)found : found.GetComponent(type);
            return value != null;
        }
        return false;
    }

    /// <summary>
    /// The platform of the row above the score, where the next jump goes; null when none is placed.
    /// </summary>
    public static Platform NextPlatform()
    {
        int row = GameplayManager.Instance.GetScore() + 1;
        foreach (Platform platform in UnityEngine.Object.FindObjectsOfType<Platform>())
        {
            if (Mathf.RoundToInt(platform.GetTarget().y / 2f) == row)
            {
                return platform;
            }
        }
        return null;
    }

    /// <summary>
    /// The active object an argument names: by its name (a clone also by the name it was cloned
    /// from) or by the text of its label; a trailing "/.." takes its parent. Objects under the
    /// caller's root come first.
    /// </summary>
    public static GameObject FindObject(string name, Transform preferredRoot)
    {
        bool parent = name.EndsWith("/..");
        if (parent)
        {
            name = name.Substring(0, name.Length - 3);
        }
        List<GameObject> matches = new List<GameObject>();
        foreach (Transform candidate in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            GameObject go = candidate.gameObject;
            bool named = go.name == name || go.name == name + "(Clone)";
            TextMeshProUGUI label = go.GetComponent<TextMeshProUGUI>();
            if (!named && label == null)
            {
                foreach (Transform child in candidate)
                {
                    label = child.GetComponent<TextMeshProUGUI>();
                    if (label != null && child.gameObject.activeSelf && Plain(label.text) == name)
                    {
                        named = true;
                        break;
                    }
                }
            }
            if (named)
            {
                matches.Add(go);
            }
        }
        GameObject found = null;
        foreach (GameObject match in matches)
        {
            if (found == null || (match.transform.root == preferredRoot && found.transform.root != preferredRoot))
            {
                found = match;
            }
        }
        if (found != null && parent)
        {
            found = found.transform.parent != null ? found.transform.parent.gameObject : null;
        }
        return found;
    }
}
