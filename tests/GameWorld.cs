// Shared start for the tests: each test builds the start's own scenes in a fresh world with a
// clean data folder, then drives frames, touches and button methods as a player would.
using System;
using System.IO;
using System.Linq;
using ELBELIA;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine, the singletons and the static events are shared: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameWorld : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected StatePersister Sp => Toolbox.Instance.statePersister;
    protected MainGameManager Gm => Scenes.Get<MainGameManager>();
    protected StartUIController Ui => Scenes.Get<StartUIController>();

    // Writes the remote settings file (a JSON object) that the next launch reads.
    protected void RemoteSettings(string json)
    {
        Directory.CreateDirectory(DataPath);
        File.WriteAllText(Path.Combine(DataPath, "remote-settings.json"), json);
    }

    // Launches the game on this test's data folder and runs frames until the start screen is up
    // (by default a launch after the first one, as most players see it).
    protected void Launch(bool firstLaunch = false)
    {
        Scenes.Launch(DataPath);
        if (!firstLaunch)
        {
            Scenes.Launch(DataPath);
        }
        Frames(60);
    }

    // One restart: the game on the same data folder, its start screen up.
    protected void Restart()
    {
        Scenes.Launch(DataPath);
        Frames(60);
    }

    protected static void Frames(int count)
    {
        EngineHost.RunFrames(count);
    }

    // Runs frames until the condition holds, at most the given number of seconds of game time.
    protected static void FramesUntil(Func<bool> condition, float seconds = 30f)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
        {
            EngineHost.RunFrame();
        }
        Assert.True(condition(), "condition not reached in " + seconds + " s of game time");
    }

    protected static void Tap()
    {
        EngineHost.Touch(new Vector2(Screen.width / 2f, Screen.height / 2f));
        EngineHost.RunFrame();
    }

    protected static bool Shows(string objectName)
    {
        GameObject go = Scenes.Find(objectName);
        return go != null && go.activeInHierarchy;
    }

    protected static string TextOf(string objectName)
    {
        return Scenes.Texts().FirstOrDefault(t => t.Object.name == objectName).Text;
    }

    public virtual void Dispose()
    {
        Exception[] errors = EngineHost.Exceptions.ToArray();
        EngineHost.Reset();
        TimeManager.ClockOffset = TimeSpan.Zero;
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (DirectoryNotFoundException)
        {
        }
        Assert.Empty(errors);
    }
}
