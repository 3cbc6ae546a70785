/*
 * Replays an input file against the game's scripts. Each line holds input for a number of frames,
 * which Scenes.Run steps, and Show then prints one text snapshot. While GameControler.instance is
 * unset, the snapshot covers the menu; after that it covers the camera, speed, score, players,
 * texts, missiles and hazards among active objects.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// The start: plays the engine's part. It builds the menu, runs the input file's frames at 60 a
// second and prints what the screen would show after each line of the file.
if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- <input file>");
    return 1;
}

MenuLoader menu = Scenes.BuildMenu();
bool modulesShown = false;
int number = 0;
foreach (string line in File.ReadLines(args[0]))
{
    number++;
    // Text after a '#' is dropped and runs of spaces give no empty words, so "  30  SwapP1=1 # go"
    // reads as "30" and "SwapP1=1". A line left with no words runs no frames and prints nothing.
    string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }

    // A number of frames, then the axes and buttons held during them, e.g. "30 SwapP1=1 SwapP2=1".
    string[][] held = words.Skip(1).Select(w => w.Split('=')).ToArray();
    // A negative or non-integer count, or any pair without exactly one '=' and a float value,
    // rejects the whole line before the axes change, so input and scene stay as they were.
    if (!int.TryParse(words[0], out int frames) || frames < 0 || held.Any(h => h.Length != 2 || !float.TryParse(h[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
    {
        Console.WriteLine($"line {number}: cannot read \"{line}\", skipped");
        continue;
    }
    // Cleared for each line, so input lasts only for that line's frames; a bare count releases
    // everything, and a repeated name keeps its last value.
    Input.axes.Clear();
    foreach (string[] h in held)
    {
        Input.axes[h[0]] = float.Parse(h[1], CultureInfo.InvariantCulture);
    }
    Scenes.Run(frames);
    Show();
}
return 0;

// Two decimals in the invariant culture, so 0.5 prints as 0.50 on any machine.
string F(float value) => value.ToString("F2", CultureInfo.InvariantCulture);

void Show()
{
    GameControler game = GameControler.instance;
    if (game == null)
    {
        string mode = !MenuLoader.m_SceneLoaded ? "none" : MenuLoader.m_ProseduralMode ? "procedural" : "sequential";
        Console.WriteLine($"t={F(Time.time)} menu: prompt {(menu.textPrefab.active ? "shown" : "hidden")}, mode {mode}");
        return;
    }

    // Laid-out modules are root copies named with "(Clone)"; floating texts are copies too and are
    // excluded, and prefabs under their inactive parent are never found. The list prints once, at
    // the first snapshot that finds any.
    Transform[] modules = Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.name.EndsWith("(Clone)") && t.GetComponent<FloatingText>() == null).ToArray();
    if (!modulesShown && modules.Length > 0)
    {
        modulesShown = true;
        Console.WriteLine("modules: " + string.Join(", ", modules.Select(m => m.gameObject.name + " at " + m.position)));
    }

    Console.Write($"t={F(Time.time)} camera y {F(Camera.main.transform.position.y)} extra {F(game.GetExtraSpeed())} score {game.m_Score}");
    foreach (Falling p in Object.FindObjectsOfType<Falling>())
    {
        string shown = string.Join(" ", new[] { "Rose", "Bleu", "ParticleRose", "ParticleBlue" }.Where(n => p.transform.Find(n).gameObject.active));
        Console.Write($" | P{(p.m_IsPlayerOne ? 1 : 2)} {p.transform.position} {p.color} [{shown}] dash {F(p.m_DashLock)}"
            + (p.askToSwap.isPlaying ? " asks" : "") + (p.swapSFX.isPlaying ? " swap-sound" : "") + (p.m_HasTouchedBottom ? " stopped" : ""));
    }
    Console.WriteLine();

    // Only the first active one of each is shown, and a missing one drops its part of the line.
    Laser laser = Object.FindObjectsOfType<Laser>().FirstOrDefault();
    MisileLauncher launcher = Object.FindObjectsOfType<MisileLauncher>().FirstOrDefault();
    Moving moving = Object.FindObjectsOfType<Moving>().FirstOrDefault();
    LineRenderer ends = Object.FindObjectsOfType<LineRenderer>().FirstOrDefault();
    Console.WriteLine("  texts [" + string.Join(" ", Object.FindObjectsOfType<FloatingText>().Select(t => t.GetComponent<TextMesh>().text + " at " + t.transform.position)) + "]"
        + " missiles [" + string.Join(" ", Object.FindObjectsOfType<Misille>().Select(m => m.GetComponent<Colectable>().color + " at " + m.transform.position
            + string.Concat(new[] { "Pink_Projectile_FX", "Blue_Projectile_FX" }.Where(n => m.transform.Find(n).gameObject.active).Select(n => " " + n)))) + "]"
        + (launcher != null && launcher.missilLauch.isPlaying ? " launch-sound" : "")
        + (laser == null ? "" : " laser " + F(laser.transform.Find(laser.color == ObjectColor.Bleu ? "Blue" : "Rose").localScale.y))
        + (moving == null ? "" : " moving " + moving.transform.position)
        + (ends == null ? "" : $" line {ends.GetPosition(0)}-{ends.GetPosition(1)}"));
}
