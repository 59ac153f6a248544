// One scene and one game-server stand-in for the whole run, built as the start host builds them;
// the tests drive it in turn with the host's typed lines.
using System;
using System.IO;
using Xunit;

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<Game> { }

public class Game : IDisposable
{
    readonly IDisposable server;

    public Game()
    {
        UnityEngine.Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        server = Scene.StartServer();
        Scene.Build();
        UnityEngine.Engine.Frames(100);
    }

    public static string Run(params string[] lines)
    {
        foreach (var line in lines) Program.Run(line);
        return Program.Show();
    }

    public void Dispose() { server.Dispose(); }
}
