using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh in a folder of its own, as the host does, and types commands.
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory("sandbox").FullName;

    protected GameTest()
    {
        GlobalSettings.sensitivity = 0.9f;
        GlobalSettings.far = 900f;
        GlobalCommand.email = null;
        Restart();
    }

    // The next run in the same folder.
    protected void Restart() => Game.Start(folder);

    protected List<string> Run(params string[] lines) => lines.SelectMany(Game.Run).ToList();

    protected static T Find<T>(string name = null) where T : Component => Engine.Live<T>().First(c => name == null || c.name == name);

    // Connects, creates a server on map with the create panel's choices, and waits for the map.
    protected List<string> CreateServer(string map = "Desert", params string[] choices)
    {
        var output = Run("click Play", "wait 0.1");
        output.AddRange(Run(choices));
        output.AddRange(Run("click " + map, "click Create", "wait 0.5"));
        return output;
    }

    // Joins a free Desert room that another phone's player "Host" hosts.
    protected void JoinHostedRoom()
    {
        PhotonServer.AddRoom("Hosted", "Desert", 0, 4, 1, "", false);
        Run("click Play", "wait 0.1", "type FindName Hosted", "click FindButton", "wait 0.5");
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(folder, true);
    }
}
