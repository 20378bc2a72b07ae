using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh viewer scene built and started as the host does it, driven with the
/// host's commands.
/// </summary>
public abstract class TestScene
{
    protected TestScene()
    {
        Scenes.Start();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Null(Commands.Run(command));
        }
    }

    protected static GameObject Find(string path) => EngineHost.Find(path);

    /// <summary>
    /// Runs frames until the condition holds, letting work off the main thread go on meanwhile;
    /// fails after 10 s.
    /// </summary>
    protected static void RunUntil(System.Func<bool> condition)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out");
            EngineHost.Frame();
            System.Threading.Thread.Sleep(2);
        }
    }

    protected static int LogCount(string line) => EngineHost.Log.Count(logged => logged == line);

    protected static string Text(string path) => Find(path).GetComponent<TMPro.TMP_Text>().text;
}
