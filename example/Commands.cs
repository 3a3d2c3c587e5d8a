/*
 * Splits each typed line into words and picks an action by the first word and the word count, then
 * runs Engine frames so the game meets the action as a player's input. Click and toggle run their
 * lookup and handler inside one frame through Use, which searches Engine.Live by name. Key, tap
 * and drag set Input state before a frame and change it before the next. Show writes the visible
 * UI state, then draws the tower as a text grid sized by Parameters and filled from the
 * BlockPartObject instances.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns typed commands into the touches, keys and clicks the engine would read, and prints the
/// screen. Every command but wait runs at least one frame.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Printed for any non-empty line that matches no branch, which includes a known command with
    /// the wrong number of words or a number that does not parse.
    /// </summary>
    private const string Help = "commands: wait SECONDS | click NAME | toggle NAME | key KEYCODE | tap | drag FROM TO | show | quit";

    /// <summary>Runs one command line; false once it is quit.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // Runs of spaces and tabs count as one separator, so "  drag 0.2\t0.8 " gives three words;
        // a blank line gives none and leaves command empty, so it falls through every branch,
        // prints nothing, runs no frame and returns true.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : string.Empty;
        // Shared by wait and drag; the && chains call TryNumber only after the command and word
        // count match, so a failed parse falls through to the help text.
        float from = 0f, to = 0f;
        if (command == "quit")
        {
            return false;
        }
        else if (command == "wait" && words.Length == 2 && TryNumber(words[1], out from))
        {
            // Engine.Run turns seconds into whole frames: "wait 0.5" runs 30, while "wait 0.001"
            // and any negative value run none.
            Engine.Run(from);
        }
        else if (command == "click" && words.Length == 2)
        {
            Use<Button>(words[1], "button", output, button => button.onClick.Invoke());
        }
        else if (command == "toggle" && words.Length == 2)
        {
            Use<Toggle>(words[1], "toggle", output, toggle =>
            {
                toggle.isOn = !toggle.isOn;
                output.WriteLine(words[1] + " " + (toggle.isOn ? "on" : "off"));
            });
        }
        else if (command == "key" && words.Length == 2)
        {
            Key(words[1], output);
        }
        else if (command == "tap" && words.Length == 1)
        {
            Tap();
        }
        else if (command == "drag" && words.Length == 3 && TryNumber(words[1], out from) && TryNumber(words[2], out to))
        {
            Drag(from, to);
        }
        else if (command == "show" && words.Length == 1)
        {
            Engine.Frame();
            Show(output);
        }
        else if (command.Length > 0)
        {
            output.WriteLine(Help);
        }
        return true;
    }

    private static bool TryNumber(string word, out float number)
    {
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }

    // As the event system does during a frame: the active, interactable one named so, and a
    // handler's exception is logged while the game goes on.
    private static void Use<T>(string name, string kind, TextWriter output, Action<T> use) where T : Selectable
    {
        // Lookup and handler run in the frame's event slot, so behaviours already awake have had
        // their Start and the same frame's Update sees the change.
        Engine.Frame(() =>
        {
            // Only objects active in the hierarchy that carry an interactable T count; among
            // several with one name the first in creation order wins, so an inactive or
            // non-interactable one is passed over for a later one.
            T selectable = Engine.Live.Where(go => go.name == name && go.activeInHierarchy)
                .Select(go => go.GetComponent<T>()).FirstOrDefault(found => found != null && found.interactable);
            if (selectable == null)
            {
                output.WriteLine("no active " + kind + " " + name);
                return;
            }
            try
            {
                use(selectable);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        });
    }

    private static void Key(string name, TextWriter output)
    {
        // The name must match a KeyCode member's case exactly, as in "Space"; a number also
        // parses.
        if (!Enum.TryParse(name, out KeyCode key))
        {
            output.WriteLine("unknown key " + name);
            Engine.Frame();
            return;
        }
        // The key is down for one frame and up for the next, so each press gives the game both a
        // down frame and an up frame.
        Input.SetKey(key, true);
        Engine.Frame();
        Input.SetKey(key, false);
        Engine.Frame();
    }

    private static Vector3 Touch(float fraction)
    {
        // The fraction scales the width and the height is always half the screen: on a 1080 by
        // 1920 screen, 0.25 gives (270, 960).
        return new Vector3(fraction * Screen.width, Screen.height / 2f, 0f);
    }

    private static void Tap()
    {
        Input.SetMouse(Touch(0.5f), true);
        Engine.Frame();
        Input.SetMouse(Touch(0.5f), false);
        Engine.Frame();
    }

    /// <summary>Touches at FROM (a fraction of the screen width), moves to TO over 10 frames, holds 10, lifts.</summary>
    private static void Drag(float from, float to)
    {
        // Drag 0.2 to 0.8 moves 0.06 of the width per frame and reaches 0.8 on frame 10; Math.Min
        // keeps frames 11 to 20 there, so with press and release the drag takes 22 frames.
        Input.SetMouse(Touch(from), true);
        Engine.Frame();
        for (int frame = 1; frame <= 20; frame++)
        {
            Input.SetMouse(Touch(from + (to - from) * Math.Min(frame, 10) / 10f), true);
            Engine.Frame();
        }
        Input.SetMouse(Touch(to), false);
        Engine.Frame();
    }

    /// <summary>
    /// Prints the theme, each visible text, interactable button and toggle, the end indicator's
    /// alpha while it is not fully transparent, then the tower from the top floor down: # a fixed
    /// part, @ the falling block, . an empty slot.
    /// </summary>
    public static void Show(TextWriter output)
    {
        output.WriteLine("Theme: " + (ThemeManager.Instance != null ? ThemeManager.Instance.CurrentTheme.ID : "-"));
        foreach (GameObject go in Engine.Live.Where(go => go.activeInHierarchy && Visible(go.transform)))
        {
            Text text = go.GetComponent<Text>();
            if (text != null && text.color.a > 0f && text.text.Length > 0)
                output.WriteLine(go.name + ": " + text.text);
            Button button = go.GetComponent<Button>();
            if (button != null && button.interactable)
                output.WriteLine("[" + go.name + "]");
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.interactable)
                output.WriteLine(go.name + ": " + (toggle.isOn ? "on" : "off"));
        }
        // Only the first EndIndicator found is read; with none, alpha stays 0 and no line is
        // printed.
        EndIndicator indicator = UnityEngine.Object.FindObjectsOfType<EndIndicator>().FirstOrDefault();
        float alpha = indicator != null ? indicator.GetComponent<MeshRenderer>().sharedMaterial.color.a : 0f;
        if (alpha > 0f)
            output.WriteLine("EndIndicator: " + alpha.ToString("0.00", CultureInfo.InvariantCulture));

        if (!Parameters.Initialized)
            return;
        char[][] floors = Enumerable.Range(0, Parameters.MaxFloorCount)
            .Select(floor => Enumerable.Repeat('.', Parameters.BlockPartCountInFloor).ToArray()).ToArray();
        foreach (BlockPartObject part in UnityEngine.Object.FindObjectsOfType<BlockPartObject>())
        {
            // Parts whose floor or index lies outside the grid are skipped, and with zero floors
            // the first test fails before floors[0] is read; two parts on one slot leave the later
            // part's mark.
            if (part.TargetFloor >= 0 && part.TargetFloor < floors.Length && part.TargetIndex >= 0 && part.TargetIndex < floors[0].Length)
                floors[part.TargetFloor][part.TargetIndex] = part.IsFixed ? '#' : '@';
        }
        for (int floor = floors.Length - 1; floor >= 0; floor--)
            output.WriteLine(new string(floors[floor]));
    }

    private static bool Visible(Transform transform)
    {
        // Checks the object and every ancestor: a RectTransform with zero x or y scale or zero
        // height hides it, while a negative scale such as -1 or a zero width does not.
        for (; transform != null; transform = transform.parent)
        {
            if (transform is RectTransform rect && (rect.localScale.x == 0f || rect.localScale.y == 0f || rect.sizeDelta.y == 0f))
                return false;
        }
        return true;
    }
}
