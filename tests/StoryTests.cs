using System;
using System.IO;
using UnityEngine;
using Xunit;

// The scene tests share the stand-in's engine, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs a story through the start's scene, Main and the real components, reads the
/// stand-in's screen once it is still, and clicks its buttons by caption.
/// </summary>
public class StoryTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    string screen;

    public StoryTests()
    {
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        Application.persistentDataPath = Path.Combine(dir, "data");
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    string Start()
    {
        Engine.Reset();
        Scene.Build();
        return screen = Engine.Still();
    }

    [Fact]
    public void TheShippedStoryStartsWithItsFirstText()
    {
        Application.dataPath = AppContext.BaseDirectory;
        Start();
        Assert.Contains("image forest", screen);
        Assert.Contains("image alice", screen);
        Assert.Contains("text #000000: Alice", screen);
        Assert.Contains("Good morning! I am Alice", screen);
    }
}
