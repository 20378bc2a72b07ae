using System;

/// <summary>
/// The host: plays the Unity player's part. It builds the viewer scene (or the multi-user
/// session's), then runs each command typed on standard input and prints the log and what it is
/// asked to show.
/// </summary>
public static class Program
{
    /// <summary>
    /// An argument names another world scene for the viewer to load; "session NAME [MODEL-ID
    /// [EXPERIENCE]]" starts the multi-user session of that name instead, on that model.
    /// </summary>
    public static void Main(string[] args)
    {
        Commands.RealTime = true;
        Console.WriteLine(Commands.Help);
        if (args.Length > 1 && args[0] == "session")
        {
            Scenes.StartSession(args[1], args.Length > 2 ? Guid.Parse(args[2]) : Guid.Empty, args.Length > 3 ? args[3] : null);
        }
        else
        {
            if (args.Length > 0)
            {
                Scenes.WorldScene = args[0];
            }
            Scenes.Start();
        }
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Commands.Run(line));
        }
    }
}
