// One scene and one game-server stand-in for the whole run, built as the start host builds them;
// the tests drive it in turn with the host's typed lines.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<Game> { }

public class Game : IDisposable
{
    static IDisposable server;

    public Game()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        server = Scene.StartServer();
        Scene.Build();
        Engine.Frames(100);
    }

    public static string Run(params string[] lines)
    {
        foreach (var line in lines) Program.Run(line);
        return Program.Show();
    }

    /// <summary>Starts over on a new device: the player logs out and the splash leads to the title screen.</summary>
    public static string NewPlayer()
    {
        PlayerPrefs.SetString("_advertising_id", Guid.NewGuid().ToString());
        return Run("PopupScreen.EnableDisableObject false", "SettingsScreen.LogoutClickEvent", "frames 100");
    }

    /// <summary>A new player who plays as a guest.</summary>
    public static string NewGuest()
    {
        NewPlayer();
        return Run("TitleScreen.PlayAsGuestClickEvent", "frames 20");
    }

    /// <summary>Signs the player up with a new e-mail and the given password; gives the e-mail.</summary>
    public static string SignUp(string password = "secret12")
    {
        string email = Guid.NewGuid().ToString("N") + "@mail.test";
        Run("SignupWelsanoAccount.OpenSignUpWelsanoAccount", "SignupWelsanoAccount.inputEmailAddress=" + email,
            "SignupWelsanoAccount.inputPassword=" + password, "SignupWelsanoAccount.SignUpWithWelsanoAccountClickEvent", "frames 20");
        return email;
    }

    /// <summary>The game and its server start again: the server reads back its accounts, the prefs are read from their file.</summary>
    public static void Restart()
    {
        server.Dispose();
        server = Scene.StartServer();
        PlayerPrefs.Reload();
    }

    public void Dispose() { server.Dispose(); }
}
