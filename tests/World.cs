using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a reset world: the engine stand-in, the Steam stand-in and the game's
/// singletons are cleared, then the example's scenes are registered and scene 0 is loaded.
/// </summary>
public static class World
{
    public static NetworkManager Net { get { return NetworkManager.instance; } }

    public static void Boot(bool vr = false)
    {
        Loop.Reset();
        foreach (Type t in typeof(NetworkManager).Assembly.GetTypes().Where(t => IsSingleton(t)))
        {
            Type s = typeof(Singleton<>).MakeGenericType(t);
            s.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            s.GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }
        Scenes.Register(vr);
        SceneManager.LoadScene(Scenes.Lobby);
        Loop.Step(2);
    }

    static bool IsSingleton(Type t)
    {
        for (Type b = t.BaseType; b != null; b = b.BaseType)
        {
            if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>)) return !t.IsAbstract;
        }
        return false;
    }

    /// <summary>Boots, creates a lobby as its owner and waits until the lobby is joined.</summary>
    public static void Lobby(bool vr = false)
    {
        Boot(vr);
        Net.CreateLobby();
        Assert.True(Loop.RunUntil(() => Net.GetInLobby(), 2f), "lobby not joined");
    }

    /// <summary>Creates a lobby, picks the room and starts it; returns once the room's player exists.</summary>
    public static void Room(bool vr = false)
    {
        Lobby(vr);
        Net.SetLevel(Scenes.Room);
        Net.ToggleReady();
        Assert.True(Loop.RunUntil(() => SceneManager.GetActiveScene().buildIndex == Scenes.Room
            && PlayerManager.instance.GetLocalPlayer() != null, 3f), "room not loaded");
        Loop.Step(2);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
