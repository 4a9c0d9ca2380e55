using System;
using UnityEngine;

/// <summary>
/// Starts the game and reads commands from standard input, one a line, until quit or end of input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Host.Execute(line))
            {
                break;
            }
        }
        Engine.Quit();
    }
}
