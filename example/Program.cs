/*
 * Runs the game from standard input. It fixes the culture, registers the scenes and brings up the
 * main menu. It then echoes and runs each non-blank line as a command until a quit or the end of
 * input. A malformed command prints the usage line and the loop goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the Unity player's part. Registers the game's scenes, loads the main menu, then
/// reads the player's commands, one a line, until quit or the end of input (README.md lists them).
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Setting the invariant culture on both lines makes "0.5" parse, and numbers print with a
        // dot, whatever the machine's settings.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        // LoadScene only queues the load. This zero-length frame carries it out at its end,
        // building the menu and waking its scripts, and the next frame runs their Start and
        // Update.
        Engine.Frame(0f);
        Commands.Wait(Commands.FrameTime);
        string line;
        while (Engine.Running && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            try
            {
                Run(words);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException)
            {
                // A missing word gives IndexOutOfRangeException, a bad number or unknown command
                // gives FormatException, and an unknown key gives KeyNotFoundException. Any other
                // exception leaves Main.
                Console.WriteLine("usage: wait S | key K [S] | look DX DY | point X Y | mouse | click NAME | screen | quit");
            }
        }
        // At the end of input the game is quit the same way as by the quit command, so
        // OnApplicationQuit still runs.
        if (Engine.Running)
        {
            Commands.Quit();
        }
    }

    private static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                Commands.Wait(Number(w[1]));
                break;
            case "key":
                Commands.Key(w[1], w.Length > 2 ? Number(w[2]) : 0f);
                break;
            case "look":
                Commands.Look(Number(w[1]), Number(w[2]));
                break;
            case "point":
                Commands.Point(Number(w[1]), Number(w[2]));
                break;
            case "mouse":
                Commands.Click();
                break;
            case "click":
                Console.WriteLine(Commands.Click(w[1]));
                break;
            case "screen":
                Console.Write(Commands.Screen());
                break;
            case "quit":
                Commands.Quit();
                break;
            default:
                throw new FormatException();
        }
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
