/*
 * Runs a text-driven session of the game: it starts the scenes, advances two frames so the farm is
 * running, then reads one command per line from standard input and hands each to Execute. Execute
 * resolves an optional object path with Find and then clicks, types, sends a message, presses a
 * key, changes focus, swipes, waits or prints. Click, type, send, key and focus then advance one
 * more frame. Wait, show, swipe and unknown commands return without that extra frame. Click and
 * Show report objects through PathOf, which builds the same kind of path that Find accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game and reads the host's commands, one a line, from standard input (see README).
/// </summary>
public static class Host
{
    public static void Main()
    {
        Scenes.Start();
        // The loading scene opens the farm at the end of the first frame; the farm starts in the second.
        Engine.Frame();
        Engine.Frame();
        string line;
        // The loop ends when input runs out and ReadLine returns null, or on a "quit" line. Blank
        // lines reach Execute, which ignores them.
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Execute(line);
        }
        Engine.Quit();
    }

    /// <summary>The active object at a path from its root object, e.g. "UICanvas/BottomPanel/BtnKnife".</summary>
    public static GameObject Find(string path)
    {
        // A count of 2 keeps everything after the first slash together as a relative path. For
        // example, "UICanvas/BottomPanel/BtnKnife" gives the root "UICanvas" and the path
        // "BottomPanel/BtnKnife" for Transform.Find.
        string[] parts = path.Split(new[] { '/' }, 2);
        // Only parentless objects match the first part. If several roots share that name, each is
        // tried in turn and the first with an active match wins.
        foreach (GameObject go in Engine.ActiveObjects())
            if (go.transform.parent == null && go.name == parts[0])
            {
                Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                // Transform.Find also returns inactive children, so this check makes hidden panels
                // and their contents count as missing.
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
        return null;
    }

    public static string PathOf(GameObject go)
    {
        // Recurses up to the root. For example, the label under the knife button gives
        // "UICanvas/BottomPanel/BtnKnife/Text", which Find resolves back to the same object while
        // it is active.
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // This is resolved for any command with a second word, including wait and key, where that
        // word is not a path and the target is ignored.
        GameObject target = words.Length > 1 ? Find(words[1]) : null;
        switch (words[0])
        {
            case "wait":
                // Seconds are parsed in invariant culture, so "1.5" works under any system locale.
                Engine.Run(Number(words[1]));
                return;
            case "show":
                Show();
                return;
            case "focus":
                // Any word other than "on" turns focus off.
                Engine.Focus(words[1] == "on");
                break;
            case "key":
                // Enum.Parse is case-sensitive here, so the word must match a KeyCode member
                // exactly, such as "Space".
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "swipe":
                Swipe(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])));
                return;
            case "click":
                if (target == null) Console.WriteLine("no active object " + words[1]);
                else Click(target);
                break;
            case "type":
                if (target == null) Console.WriteLine("no active object " + words[1]);
                else target.GetComponent<InputField>().text = words.Length > 2 ? line.Trim().Substring(line.Trim().IndexOf(words[1]) + words[1].Length + 1) : "";
                break;
            case "send":
                if (target == null) Console.WriteLine("no active object " + words[1]);
                else target.SendMessage(words[2]);
                break;
            default:
                Console.WriteLine("commands: wait S | click PATH | swipe X1 Y1 X2 Y2 | key Space | type PATH TEXT | send PATH METHOD | focus on|off | show | quit");
                return;
        }
        // One frame lets the effect of the command run before the next line is read.
        Engine.Frame();
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Click(GameObject target)
    {
        Button button = target.GetComponent<Button>();
        Toggle toggle = target.GetComponent<Toggle>();
        // Because && binds tighter than ||, the click is refused if either component is present
        // and not interactable.
        if (button != null && !button.interactable || toggle != null && !toggle.interactable)
        {
            Console.WriteLine(PathOf(target) + " is not interactable");
            return;
        }
        try
        {
            // A button fires its listeners. A toggle in a group is only ever switched on, while a
            // lone toggle flips its state.
            if (button != null) button.onClick.Invoke();
            else if (toggle != null) toggle.isOn = toggle.group != null || !toggle.isOn;
            else Console.WriteLine(PathOf(target) + " is neither a button nor a toggle");
        }
        catch (Exception e)
        {
            // Exceptions from handlers are logged instead of ending the read loop, so the session
            // continues.
            Debug.LogException(e);
        }
    }

    /// <summary>Touch down, a move over the frames in steps of 20 pixels, lift.</summary>
    static void Swipe(Vector2 from, Vector2 to)
    {
        // Began gets a frame of its own before any movement.
        Input.SetTouch(TouchPhase.Began, from);
        Engine.Frame();
        // The move count is the distance divided by 20, truncated, with a minimum of one. From
        // (100, 500) to (600, 500) gives 25 Moved frames; a 10-pixel swipe still gets one.
        int steps = Math.Max(1, (int)(Vector3.Distance(from, to) / 20));
        for (int i = 1; i <= steps; i++)
        {
            // Since i reaches steps, the last Moved position is exactly the end point, matching
            // the Ended touch.
            Input.SetTouch(TouchPhase.Moved, Vector2.Lerp(from, to, (float)i / steps));
            Engine.Frame();
        }
        Input.SetTouch(TouchPhase.Ended, to);
        Engine.Frame();
    }

    static void Show()
    {
        foreach (GameObject go in Engine.ActiveObjects())
        {
            Text text = go.GetComponent<Text>();
            Slider slider = go.GetComponent<Slider>();
            // Newlines are escaped so each text stays on one output line.
            if (text != null) Console.WriteLine(PathOf(go) + ": " + text.text.Replace("\n", "\\n"));
            // "0.##" prints at most two decimals, so 3.456 prints as "3.46" and 5 prints as "5".
            if (slider != null) Console.WriteLine(PathOf(go) + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + " of " + slider.maxValue.ToString("0.##", CultureInfo.InvariantCulture));
        }
    }
}
