// Stand-in for the Unity player: the player's typed commands, and `show`, which prints the screen.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one command line and returns the time until which the next one waits.</summary>
    public static double Run(string line, double now)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return now;
        string arg = words.Length > 1 ? words[1] : null;
        // A path may hold spaces ("QQtipsText/QQ group"): click, down, up and show take the rest of the line.
        if (words.Length > 2 && Array.IndexOf(new[] { "click", "down", "up", "show" }, words[0]) >= 0)
            arg += " " + words[2];
        GameObject target = arg == null ? null : Find(arg);
        if (target == null && words[0] != "wait" && words[0] != "key" && !(words[0] == "show" && arg == null))
        {
            Console.WriteLine("[player] no active object at " + arg);
            return now;
        }
        switch (words[0])
        {
            case "click": EngineLoop.Click(target); break;
            case "down": EngineLoop.PointerDown(target); break;
            case "up": EngineLoop.PointerUp(target); break;
            case "type": target.GetComponent<InputField>().text = words.Length > 2 ? words[2] : ""; break;
            case "key": EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
            case "drag":
                string[] d = words[2].Split(' ');
                EngineLoop.Drag(target, new Vector2(Number(d[0]), Number(d[1])));
                break;
            case "wait": return now + Number(arg);
            case "show":
                StringBuilder screen = new StringBuilder();
                Show(target ?? LuaGameMain.instance.m_UIRoot, 0, screen);
                Console.Write(screen);
                break;
            default: Console.WriteLine("[player] unknown command: " + line); break;
        }
        return now;
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>An active object by path under the UI root, or "/Root/child" from a scene root. Makes nothing.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Trim('/').Split('/');
        Transform at = null;
        int first = 0;
        if (path.StartsWith("/"))
        {
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (t.parent == null && t.gameObject.activeInHierarchy && Named(t, parts[0]))
                    at = t;
            }
            first = 1;
        }
        else if (LuaGameMain.instance != null)
        {
            at = LuaGameMain.instance.m_UIRoot.transform;
        }
        for (int i = first; at != null && i < parts.Length; i++)
        {
            Transform next = null;
            for (int c = 0; c < at.childCount && next == null; c++)
            {
                Transform child = at.GetChild(c);
                if (child.gameObject.activeSelf && Named(child, parts[i]))
                    next = child;
            }
            at = next;
        }
        return at == null ? null : at.gameObject;
    }

    static bool Named(Transform t, string name)
    {
        return t.name == name || t.name == name + "(Clone)";
    }

    /// <summary>The active objects under go, one a line, with what each Text, Image, Toggle, Slider, InputField and on-screen console shows, and where each body (a fish) is.</summary>
    static void Show(GameObject go, int depth, StringBuilder screen)
    {
        if (!go.activeSelf)
            return;
        screen.Append(' ', depth * 2).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Text text) screen.Append(" [Text \"").Append(text.text).Append("\"]");
            else if (c is Image image) screen.Append(" [Image ").Append(image.sprite == null ? "none" : image.sprite.name).Append("]");
            else if (c is Toggle toggle) screen.Append(" [Toggle ").Append(toggle.isOn ? "on" : "off").Append("]");
            else if (c is Slider slider) screen.Append(" [Slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append("]");
            else if (c is InputField input) screen.Append(" [InputField \"").Append(input.text).Append("\"]");
            else if (c is Rigidbody) screen.Append(" [at ").Append(go.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture)).Append(',').Append(go.transform.position.y.ToString("0.0", CultureInfo.InvariantCulture)).Append(']');
            else if (c is UnityGuiConsole console) lock (console.m_Lines) screen.Append(" [Console: ").Append(string.Join(" | ", console.m_Lines)).Append("]");
        }
        screen.AppendLine();
        for (int i = 0; i < go.transform.childCount; i++)
            Show(go.transform.GetChild(i).gameObject, depth + 1, screen);
    }
}
