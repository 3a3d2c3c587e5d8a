using System;
using UnityEngine;

/// <summary>
/// Starts the game as the phone would: the splash scene, then the main menu, which takes one
/// command a line from standard input until quit or the end of input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Start();

        string line;
        while ((line = Console.ReadLine()) != null && Commands.Execute(line, Console.Out))
        {
        }
    }
}
