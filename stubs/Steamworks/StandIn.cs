// Stand-in for the Steam client and its servers: the in-process state (local user, lobby server,
// callback queue, P2P queues, voice, DLC and achievements) and its stand-in-only readers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// Lobbies, users, queued callbacks and P2P traffic live in static collections shared by the
    /// API classes and RemotePeer; the engine's reset hook clears them, though the lobby and user
    /// id counters keep counting. Lobby changes post LobbyChatUpdate_t and LobbyDataUpdate_t only
    /// while the local user is a member, and a sender not yet accepted raises one
    /// P2PSessionRequest_t until its session is closed.
    /// </summary>
    internal class LobbyRecord
    {
        public ulong Id;
        public ulong Owner;
        public int Max;
        public List<ulong> Members = new List<ulong>();
        public Dictionary<string, string> Data = new Dictionary<string, string>();
        public Dictionary<ulong, Dictionary<string, string>> MemberData = new Dictionary<ulong, Dictionary<string, string>>();
    }

    public static class SteamStandIn
    {
        public const ulong LocalUserId = 76561190000000001UL;
        public static readonly List<(CSteamID to, byte[] data)> SentPackets = new List<(CSteamID to, byte[] data)>();
        public static readonly HashSet<string> SetAchievements = new HashSet<string>();
        public static readonly HashSet<string> StoredAchievements = new HashSet<string>();

        internal static readonly List<LobbyRecord> Lobbies = new List<LobbyRecord>();
        internal static readonly Dictionary<ulong, string> Names = new Dictionary<ulong, string>();
        internal static readonly List<Action> Pending = new List<Action>();
        internal static readonly List<WeakReference> Callbacks = new List<WeakReference>();
        internal static readonly List<(ulong from, byte[] data, int channel)> Incoming = new List<(ulong from, byte[] data, int channel)>();
        internal static readonly HashSet<ulong> Accepted = new HashSet<ulong>();
        internal static readonly HashSet<ulong> Requested = new HashSet<ulong>();
        internal static readonly HashSet<uint> Dlc = new HashSet<uint>();
        internal static readonly List<byte> Microphone = new List<byte>();
        internal static List<ulong> ListResult = new List<ulong>();
        internal static bool recording;
        private static ulong nextLobby = 109775240000000001UL;
        private static ulong nextUser = LocalUserId + 1;

        public static bool VoiceRecording { get { return recording; } }
        public static void FeedMicrophone(byte[] pcm) { Microphone.AddRange(pcm); }

        internal static void Reset()
        {
            SentPackets.Clear(); SetAchievements.Clear(); StoredAchievements.Clear();
            Lobbies.Clear(); Names.Clear(); Pending.Clear(); Callbacks.Clear(); Incoming.Clear();
            Accepted.Clear(); Requested.Clear(); Dlc.Clear(); Microphone.Clear(); ListResult.Clear();
            recording = false;
        }

        [ModuleInitializer]
        internal static void Hook() { EngineHooks.Reset += Reset; }

        internal static string LocalName
        {
            get { return Environment.GetEnvironmentVariable("STEAM_PERSONA_NAME") ?? "Escapist"; }
        }

        internal static ulong NewUser(string name) { ulong id = nextUser++; Names[id] = name; return id; }

        internal static void Post<T>(T value) where T : struct { Pending.Add(() => Callback<T>.Dispatch(value)); }

        internal static LobbyRecord Find(CSteamID id) { return Lobbies.Find(l => l.Id == id.m_SteamID); }

        internal static LobbyRecord Create(ulong owner, int max)
        {
            LobbyRecord l = new LobbyRecord { Id = nextLobby++, Owner = owner, Max = max };
            l.Members.Add(owner);
            Lobbies.Add(l);
            return l;
        }

        internal static EChatRoomEnterResponse Join(LobbyRecord l, ulong user)
        {
            if (l == null) return EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist;
            if (!l.Members.Contains(user))
            {
                if (l.Members.Count >= l.Max) return EChatRoomEnterResponse.k_EChatRoomEnterResponseFull;
                l.Members.Add(user);
                TellLocal(l, user, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
            }
            return EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
        }

        internal static void Leave(LobbyRecord l, ulong user)
        {
            if (l == null || !l.Members.Remove(user)) return;
            l.MemberData.Remove(user);
            if (l.Members.Count == 0) { Lobbies.Remove(l); return; }
            if (l.Owner == user) l.Owner = l.Members[0];
            TellLocal(l, user, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
        }

        private static void TellLocal(LobbyRecord l, ulong user, EChatMemberStateChange change)
        {
            if (user == LocalUserId || !l.Members.Contains(LocalUserId)) return;
            Post(new LobbyChatUpdate_t { m_ulSteamIDUserChanged = user, m_rgfChatMemberStateChange = (uint)change });
            DataChanged(l);
        }

        internal static void DataChanged(LobbyRecord l)
        {
            if (l.Members.Contains(LocalUserId))
                Post(new LobbyDataUpdate_t());
        }

        internal static bool SetData(LobbyRecord l, ulong user, string key, string value)
        {
            if (l == null || l.Owner != user) return false;
            l.Data[key] = value;
            DataChanged(l);
            return true;
        }

        internal static bool SetMemberData(LobbyRecord l, ulong user, string key, string value)
        {
            if (l == null || !l.Members.Contains(user)) return false;
            Dictionary<string, string> d;
            if (!l.MemberData.TryGetValue(user, out d)) l.MemberData[user] = d = new Dictionary<string, string>();
            d[key] = value;
            DataChanged(l);
            return true;
        }

        internal static int IndexOfReadable(int channel)
        {
            return Incoming.FindIndex(p => p.channel == channel && Accepted.Contains(p.from));
        }

        internal static void Deliver(ulong from, byte[] data, int channel)
        {
            Incoming.Add((from, (byte[])data.Clone(), channel));
            if (!Accepted.Contains(from) && Requested.Add(from))
                Post(new P2PSessionRequest_t { m_steamIDRemote = new CSteamID(from) });
        }
    }
}
