using System;

/// <summary>
/// The host: plays the Unity player's part. It builds the viewer scene, then runs each command
/// typed on standard input and prints the log and what it is asked to show.
/// </summary>
public static class Program
{
    /// <summary>
    /// An argument names another world scene for the viewer to load.
    /// </summary>
    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            Scenes.WorldScene = args[0];
        }
        Commands.RealTime = true;
        Console.WriteLine(Commands.Help);
        Scenes.Start();
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Commands.Run(line));
        }
    }
}
