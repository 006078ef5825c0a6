using System;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a reset world: the engine stand-in, the Steam stand-in and the game's
/// singletons are cleared, then the example's scenes are registered and scene 0 is loaded.
/// Also the helpers the tests share: input, event counts and a remote peer joining the lobby.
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
        StartRoom();
    }

    /// <summary>The owner picks the room and starts it; returns once the room's player exists.</summary>
    public static void StartRoom()
    {
        Net.SetLevel(Scenes.Room);
        Net.ToggleReady();
        Assert.True(InScene(Scenes.Room), "room not loaded");
        Loop.Step(2);
    }

    /// <summary>Runs frames until the scene of that build index is up with the local player.</summary>
    public static bool InScene(int index)
    {
        return Loop.RunUntil(() => SceneManager.GetActiveScene().buildIndex == index && PlayerManager.instance.GetLocalPlayer() != null, 3f);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Holds a control for the given frames, then lets it go for one frame.</summary>
    public static void Hold(Action<bool> set, int frames = 1)
    {
        set(true);
        Loop.Step(frames);
        set(false);
        Loop.Step();
    }

    public static void Press(string button) => Hold(on => InputDevice.SetButton(button, on));
    public static void Key(KeyCode key, int times = 1) { for (int i = 0; i < times; i++) Hold(on => InputDevice.SetKey(key, on)); }

    /// <summary>Counts the event's calls from now on.</summary>
    public static Func<int> Count(UnityEvent e)
    {
        int n = 0;
        e.AddListener(() => n++);
        return () => n;
    }

    /// <summary>The lobby the local user is in, found in a fresh lobby list.</summary>
    public static CSteamID MyLobby()
    {
        SteamMatchmaking.RequestLobbyList();
        for (int i = 0; ; i++)
        {
            CSteamID lobby = SteamMatchmaking.GetLobbyByIndex(i);
            if (!lobby.IsValid() || Enumerable.Range(0, SteamMatchmaking.GetNumLobbyMembers(lobby))
                .Any(m => SteamMatchmaking.GetLobbyMemberByIndex(lobby, m).m_SteamID == SteamStandIn.LocalUserId)) return lobby;
        }
    }

    /// <summary>A remote desktop or VR player joins the local user's lobby, ready unless told otherwise; returns once its avatar is spawned.</summary>
    public static RemotePeer RemoteJoins(string name, bool vr = false, bool ready = true)
    {
        CSteamID lobby = MyLobby();
        RemotePeer peer = new RemotePeer(name);
        peer.JoinLobby(lobby);
        peer.SetMemberData(lobby, "isVR", vr ? "t" : "f");
        peer.SetMemberData(lobby, "ready", ready ? "t" : "f");
        Assert.True(Loop.RunUntil(() => Avatar(peer) != null, 1), name + " not spawned");
        Loop.Step(2);
        return peer;
    }

    public static GameObject Avatar(RemotePeer peer)
    {
        return PlayerManager.instance.GetPlayer(peer.Id.m_SteamID)?.gameObject;
    }
}
