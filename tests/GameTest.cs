using System;
using System.IO;
using UnityEngine;

/// <summary>Each test starts on a fresh engine, with saves in a temporary folder of its own.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Directory.CreateTempSubdirectory("game-test").FullName;

    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = DataFolder;
        SaveSystem.SetPending(null);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(DataFolder, true);
    }
}
