using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each test starts on a fresh engine with the example's scenes, saves in a temporary folder of its
/// own, and what the game prints captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Directory.CreateTempSubdirectory("game-test").FullName;
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        NewSession();
        Application.persistentDataPath = DataFolder;
        Console.SetOut(output);
    }

    /// <summary>As if the game had been closed and started again; the saves stay.</summary>
    protected static void NewSession()
    {
        Engine.Reset();
        SaveSystem.SetPending(null);
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
        Directory.Delete(DataFolder, true);
    }

    protected string Output => output.ToString();

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static Vector3 PlayerAt => PlayerController.instance.transform.position;

    /// <summary>Loads a scene and runs its first frame.</summary>
    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame(0f);
        Commands.Wait(Commands.FrameTime);
    }

    protected static GameObject Object(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);

    protected static T Find<T>(string name) => Object(name).GetComponent<T>();

    protected static bool Shown(string name) => Object(name)?.activeInHierarchy == true;

    /// <summary>Runs frames until the game has printed text the given number of times.</summary>
    protected void WaitFor(string text, int times = 1, float seconds = 20f)
    {
        for (float t = 0f; t < seconds && Count(text) < times; t += Commands.FrameTime)
        {
            Engine.Frame(Commands.FrameTime);
        }
    }

    protected int Count(string text) => Output.Split('\n').Count(line => line.Contains(text));

    /// <summary>From the start: picks CandleA, FragmentA, CandleB with its fragment and FragmentB.</summary>
    protected static void PickAllFragments()
    {
        Commands.Key("e");
        Commands.Key("w", 0.1f);
        Commands.Key("e");
        Commands.Key("w", 0.3f);
        Commands.Key("e");
        Commands.Key("w", 0.3f);
        Commands.Key("e");
    }
}
