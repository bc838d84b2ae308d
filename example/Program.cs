/*
 * Runs the chapter game as a text session. Main resets the host, builds the scene and steps one
 * frame so the first texts appear, then prints them. Each input line goes to Perform, which
 * delivers a click, typed text, drag or wait, and then advances time. PrintChanges compares every
 * active text with the previous snapshot kept in shown, prints the differences, and PlayerPrefs is
 * saved on exit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityHost;

/// <summary>
/// Plays the chapter game: builds its scene, runs frames and reads one command a line from standard
/// input (click NAME, type NAME TEXT, drag NAME ONTO, wait SECONDS, quit). After each command it prints
/// the active texts that changed, one "NAME: text" a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// A frame is 0.02 s, or 50 frames per second.
    /// </summary>
    private const float FrameTime = 0.02f;

    public static void Main()
    {
        Host.Reset("DiabetesGame");
        ChapterScene scene = ChapterScene.Build();
        var shown = new Dictionary<TMP_Text, string>();
        Host.Step(FrameTime);
        PrintChanges(shown);

        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting into at most three words keeps the rest of the line in the third word, so
            // "type ReflectionInput Saya akan olahraga" types "Saya akan olahraga".
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            Console.WriteLine(Perform(scene, words));
            PrintChanges(shown);
        }

        // Unity writes PlayerPrefs out when the player quits.
        PlayerPrefs.Save();
    }

    private static string Perform(ChapterScene scene, string[] words)
    {
        string command = words[0];
        // The invariant culture makes "0.5" parse with a dot. Host.Run then steps ceil(0.5 / 0.02
        // - 0.0001) = 25 frames.
        if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Host.Run(seconds, FrameTime);
            return $"> wait {seconds}";
        }
        // Every other command needs a registered object name as its second word.
        if (words.Length < 2 || !scene.Objects.TryGetValue(words[1], out GameObject target))
        {
            return words.Length < 2 ? $"> unknown command: {command}" : $"> no object named {words[1]}";
        }

        bool delivered;
        if (command == "click")
        {
            delivered = Host.Click(target);
        }
        else if (command == "type" && words.Length == 3)
        {
            delivered = Host.Type(target, words[2]);
        }
        else if (command == "drag" && words.Length == 3 && scene.Objects.TryGetValue(words[2], out GameObject onto))
        {
            delivered = Host.Drag(target, onto);
        }
        else
        {
            return $"> cannot {string.Join(' ', words)}";
        }
        // A frame is stepped even when nothing received the input, but not after the "cannot"
        // reply above.
        Host.Step(FrameTime);
        return delivered ? $"> {string.Join(' ', words)}" : $"> {string.Join(' ', words)} (nothing happens)";
    }

    private static void PrintChanges(Dictionary<TMP_Text, string> shown)
    {
        var now = new Dictionary<TMP_Text, string>();
        // Only active texts are listed. A text that goes inactive drops out of shown, so it prints
        // again when it reappears. Empty texts are recorded but not printed.
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>(false))
        {
            now[text] = text.text;
            bool same = shown.TryGetValue(text, out string before) && before == text.text;
            if (!same && !string.IsNullOrEmpty(text.text)) Console.WriteLine($"{text.name}: {text.text.Replace("\n", " / ")}");
        }
        shown.Clear();
        foreach (var pair in now) shown.Add(pair.Key, pair.Value);
    }
}
