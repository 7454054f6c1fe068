// The start: builds the scene, runs frames of 1/30 s and reads the player's actions from standard
// input (see README). Progress is kept in PlayerPrefs.txt in the working directory.
using System;
using System.Globalization;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Every frame advances game time by this much, so one second of "wait" is 30 frames, and each
    /// tap step or key press takes a frame of its own.
    /// </summary>
    const float FrameTime = 1 / 30f;

    static void Main()
    {
        // Invariant culture for new threads and for the current one keeps the decimal point a dot
        // in what Show prints and in the scripts' number formatting, whatever the machine's
        // locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Build();
        // One frame runs before the first command, so every script has had Start before any input
        // reaches it.
        Frame();
        string line;
        // Reading stops at the end of input or once the game has asked to quit, for example after
        // the "quit" command.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped, so input scripts can hold
            // comments.
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                // A missing argument or a number that does not parse prints the line back after "?
                // " and reading goes on.
                Console.WriteLine("? " + line);
            }
        }
        // Runs on both ways out, so objects get OnDisable and PlayerPrefs are written even when
        // input simply ends.
        Host.Quit();
    }

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                // Seconds become whole frames by rounding: "wait 0.5" gives 0.5 / (1/30) = 15
                // frames, while "wait 0.01" gives 0.3, which rounds to none.
                for (int i = 0; i < Math.Round(Number(w[1]) / FrameTime); i++) Frame();
                break;
            case "tap":
                // A tap is two frames at one point: Began, which delivers OnMouseDown, then Ended.
                Touch(new Vector2(Number(w[1]), Number(w[2])), TouchPhase.Began);
                Touch(new Vector2(Number(w[1]), Number(w[2])), TouchPhase.Ended);
                break;
            case "drag":
                Vector2 from = new Vector2(Number(w[1]), Number(w[2])), to = new Vector2(Number(w[3]), Number(w[4]));
                Touch(from, TouchPhase.Began);
                // Five Moved frames at 20 %, 40 % up to 100 % of the way lie between Began and
                // Ended, so "drag 0 0 5 0" touches x = 1, 2, 3, 4, 5 and takes seven frames.
                for (int i = 1; i <= 5; i++) Touch(from + (to - from) * (i / 5f), TouchPhase.Moved);
                Touch(to, TouchPhase.Ended);
                break;
            case "key":
                // The key is down for one frame only; its name must match a KeyCode member
                // exactly.
                Frame((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                break;
            case "click":
                // An optional third word picks the n-th button of that name, counting from 1.
                Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 1);
                break;
            case "pause":
            case "resume":
                // One frame after the change lets scripts act on it before the next command.
                Host.Pause(w[0] == "pause");
                Frame();
                break;
            case "show":
                Show();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Console.WriteLine("? " + string.Join(" ", w));
                break;
        }
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Frame(params KeyCode[] keys)
    {
        Host.Frame(FrameTime, new UnityEngine.Touch[0], keys);
    }

    static void Touch(Vector2 world, TouchPhase phase)
    {
        // Converted to screen space because Host.Frame turns the touch back into a world point
        // with ScreenToWorldPoint before looking for a collider.
        Vector2 screen = Camera.main.WorldToScreenPoint(world);
        Host.Frame(FrameTime, new[] { new UnityEngine.Touch { fingerId = 0, position = screen, phase = phase } });
    }

    static void Click(string name, int nth)
    {
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            // nth counts down over buttons of that name: with nth 2 the first match leaves 1 and
            // is skipped, the second leaves 0 and is used; nth 0 or below takes the first match.
            if (b.name != name || --nth > 0) continue;
            // A button that is not interactable is reported instead of clicked, but a frame still
            // runs.
            if (b.interactable) b.onClick.Invoke(); else Console.WriteLine(name + " is not interactable");
            Frame();
            return;
        }
        // Also printed when fewer than nth active buttons carry the name.
        Console.WriteLine("no active button " + name);
    }

    static void Show()
    {
        // Coins appear twice: formatted by the model, then raw to two decimals.
        Console.WriteLine("coins " + Model.GetFormattedCoinCount(Model.totalCoins) + " (" + Model.totalCoins.ToString("0.##") + ")" +
            " gems " + Model.totalGems + " cps " + Model.coinsPerSecond.ToString("0.##"));
        Console.WriteLine("stage " + StageController.currStageId + " banners " + (PsdkSingleton<PSDKMgr>.Instance.bannersShown ? "shown" : "hidden") +
            " ui offset " + ((RectTransform)GameObject.Find("UI").transform).offsetMax.y.ToString("0.#"));
        foreach (Subject s in StageController.Instance.GetCurrentStage().GetSubjects())
        {
            // Entries that are null or destroyed test false and are skipped.
            if (s) Console.WriteLine("creature " + s.prot.level + " at " + (Vector2)s.transform.position);
        }
        foreach (Crate c in UnityEngine.Object.FindObjectsOfType<Crate>()) Console.WriteLine("crate at " + (Vector2)c.transform.position);
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>()) Console.WriteLine("text " + t.transform.parent.name + "/" + t.name + ": " + t.text);
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            Console.WriteLine("button " + b.transform.parent.name + "/" + b.name + (b.interactable ? "" : " (not interactable)"));
        }
        foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (a.isPlaying) Console.WriteLine("sound " + a.name);
        }
    }
}
