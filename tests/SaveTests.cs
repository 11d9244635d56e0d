using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests : GameTest
{
    [Fact]
    public void ProgressIsSavedToTheDataFolderAndLoadedBack()
    {
        SaveSystem.SaveProgress(new SaveData { sceneName = "SampleScene", posX = 1.5f, flameRemaining = 30f, candleCount = 2 });

        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.json")));
        SaveData loaded = SaveSystem.LoadProgress();
        Assert.Equal("SampleScene", loaded.sceneName);
        Assert.Equal(1.5f, loaded.posX);
        Assert.True(SaveSystem.IsValid(loaded));
        Assert.False(SaveSystem.IsValid(new SaveData { flameRemaining = 0f, candleCount = 2 }));
        Assert.False(SaveSystem.IsValid(new SaveData { flameRemaining = 30f, candleCount = 0 }));
    }
}
