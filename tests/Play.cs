using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes through its own commands, as a player types them.
/// </summary>
public static class Play
{
    public static GameObject player { get { return Game.instance.player; } }

    public static void Do(string command)
    {
        Program.Command(command);
    }

    /// <summary>
    /// StartScene, landing on the main menu once its fade-in is over.
    /// </summary>
    public static void Boot()
    {
        Console.SetOut(TextWriter.Null);
        Console.SetError(TextWriter.Null);
        Host.Reset();
        UnityEngine.Random.InitState(7);
        Program.Boot();
        Do("wait 62");
    }

    /// <summary>
    /// Play from the menu: the cave is generated and the tutorial has begun.
    /// </summary>
    public static void Level()
    {
        Boot();
        Do("click Play");
        Until(() => Host.sceneName == "SampleScene", 70);
        Do("wait 1");
    }

    /// <summary>
    /// The tutorial dismissed, the fade-in over and the stations linked to the player.
    /// </summary>
    public static void Ready()
    {
        Level();
        for (int i = 0; i < 6; i++)
        {
            Do("activate");
            Do("wait 2");
        }
        Do("wait 62");
    }

    public static bool Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            Host.Frame();
        }
        return done();
    }

    public static T Find<T>(Func<T, bool> match = null) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(match ?? (t => true));
    }

    public static void ClearEnemies()
    {
        foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Enemy>())
        {
            UnityEngine.Object.Destroy(enemy.gameObject);
        }
        Do("wait 1");
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        var go = UnityEngine.Object.Instantiate(prefab);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// A repairable with no other within 100 units, so an activation beside it repairs it alone.
    /// </summary>
    public static Repairable Lonely(Func<Repairable, bool> match)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Repairable>();
        return all.Where(match).First(r => all.All(o => o == r || Vector3.Distance(o.transform.position, r.transform.position) > 100));
    }

    /// <summary>
    /// Stands beside the repairable with ore to spare, and activates.
    /// </summary>
    public static void Repair(Repairable repairable)
    {
        player.transform.position = repairable.transform.position + new Vector3(20, 0);
        Game.instance.playerData.iron += 100;
        Game.instance.playerData.silver += 100;
        Game.instance.playerData.gold += 100;
        Do("wait 1");
        Do("activate");
    }

    public static float Distance(Component a, Component b)
    {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }
}
