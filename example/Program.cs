using System;

/// <summary>
/// The host: plays the Unity player's part. It builds the viewer scene, then runs each command
/// typed on standard input and prints the log and what it is asked to show.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.WriteLine(Commands.Help);
        Scenes.Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Commands.Run(line));
        }
    }
}
