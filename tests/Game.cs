using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// The game as the example starts it, in a child process with its own working directory, so its
/// own static state and PlayerPrefs.txt; it has run half a second when made.
/// </summary>
public sealed class Game : IDisposable
{
    public readonly string Dir;
    /// <summary>The game's log (standard error); whole once the game has quit.</summary>
    public readonly List<string> Log = new List<string>();
    readonly Process process;

    /// <param name="prefs">PlayerPrefs lines ("key\tvalue") that the start finds saved.</param>
    public Game(params string[] prefs) : this(Directory.CreateTempSubdirectory("game").FullName, prefs) { }

    Game(string dir, string[] prefs)
    {
        Dir = dir;
        if (prefs.Length > 0) File.AppendAllLines(PrefsPath, prefs);
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
        {
            WorkingDirectory = Dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        process = Process.Start(start);
        process.ErrorDataReceived += (sender, e) => { lock (Log) Log.Add(e.Data); };
        process.BeginErrorReadLine();
        Do("wait 0.5");
    }

    /// <summary>Starts the game again where an earlier one left its PlayerPrefs.</summary>
    public static Game In(string dir) { return new Game(dir, new string[0]); }

    /// <summary>A saved PlayerPrefs line.</summary>
    public static string Pref(string key, object value) { return key + "\t" + Convert.ToString(value, CultureInfo.InvariantCulture); }

    public string PrefsPath { get { return Path.Combine(Dir, "PlayerPrefs.txt"); } }
    public bool HasExited { get { return process.WaitForExit(5000); } }

    /// <summary>Runs the commands; returns what they printed.</summary>
    public List<string> Do(params string[] commands)
    {
        List<string> output = new List<string>();
        foreach (string command in commands)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("sync");
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && line != "? sync") output.Add(line);
        }
        return output;
    }

    public Shown Show() { return new Shown(Do("show")); }

    public void Drag(Shown.Point from, Shown.Point to)
    {
        Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", from.x, from.y, to.x, to.y));
    }

    public void Quit()
    {
        if (!process.HasExited) process.StandardInput.WriteLine("quit");
        process.WaitForExit();
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.Dispose();
    }
}

/// <summary>What the show command printed.</summary>
public class Shown
{
    public struct Point { public float x, y; public int level; }

    public readonly List<string> Lines;

    public Shown(List<string> lines) { Lines = lines; }

    public float Coins { get { return Number(@"^coins .* \(([\d.]+)\)"); } }
    public float Gems { get { return Number(@" gems (\d+)"); } }
    public float Cps { get { return Number(@" cps ([\d.]+)"); } }
    public float Stage { get { return Number(@"^stage (\d+)"); } }
    public float UiOffset { get { return Number(@" ui offset ([\d.-]+)"); } }
    public bool BannersShown { get { return Lines[1].Contains("banners shown"); } }
    public List<Point> Creatures { get { return Points("creature"); } }
    public List<Point> Crates { get { return Points("crate"); } }
    public IEnumerable<string> Sounds { get { return Lines.Where(l => l.StartsWith("sound ")); } }

    /// <summary>The first shown text of that parent/name, or null.</summary>
    public string Text(string name)
    {
        string line = Lines.FirstOrDefault(l => l.StartsWith("text " + name + ": "));
        return line == null ? null : line.Substring(("text " + name + ": ").Length);
    }

    /// <summary>"on", "off" (not interactable) or null (not shown).</summary>
    public string Button(string name)
    {
        string line = Lines.FirstOrDefault(l => l.StartsWith("button " + name));
        return line == null ? null : line.EndsWith("(not interactable)") ? "off" : "on";
    }

    float Number(string pattern)
    {
        Match m = Regex.Match(string.Join("\n", Lines), pattern, RegexOptions.Multiline);
        return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
    }

    List<Point> Points(string kind)
    {
        List<Point> points = new List<Point>();
        foreach (string line in Lines)
        {
            Match m = Regex.Match(line, "^" + kind + @" ?(\d*) at \(([-\d.]+), ([-\d.]+)\)");
            if (!m.Success) continue;
            points.Add(new Point
            {
                level = m.Groups[1].Value == "" ? -1 : int.Parse(m.Groups[1].Value),
                x = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                y = float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture)
            });
        }
        return points;
    }
}
