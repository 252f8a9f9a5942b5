// Stand-in for the GameSparks real-time SDK (GameSparks.RT, GameSparksRT, GameSparksRTUnity): packet data holders; the real-time client never connects.
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Messages;
using GameSparks.RT;
using UnityEngine;

namespace GameSparks.RT
{
    public class GameSparksRT
    {
        public enum DeliveryIntent { RELIABLE, UNRELIABLE, UNRELIABLE_SEQUENCED }
    }

    /// <summary>Values of a real-time packet by numeric key.</summary>
    public class RTData : IDisposable
    {
        readonly Dictionary<uint, object> values = new Dictionary<uint, object>();

        public static RTData Get() { return new RTData(); }

        public RTData SetInt(uint index, int value) { values[index] = value; return this; }
        public RTData SetLong(uint index, long value) { values[index] = value; return this; }
        public RTData SetFloat(uint index, float value) { values[index] = value; return this; }
        public RTData SetString(uint index, string value) { values[index] = value; return this; }

        public int? GetInt(uint index) { object v; return values.TryGetValue(index, out v) && v is int ? (int)v : (int?)null; }
        public long? GetLong(uint index) { object v; return values.TryGetValue(index, out v) && v is long ? (long)v : (long?)null; }
        public float? GetFloat(uint index) { object v; return values.TryGetValue(index, out v) && v is float ? (float)v : (float?)null; }
        public string GetString(uint index) { object v; return values.TryGetValue(index, out v) ? v as string : null; }

        public void Dispose() { values.Clear(); }
    }

    public class RTPacket
    {
        public int OpCode { get; internal set; }
        public int Sender { get; internal set; }
        public RTData Data { get; internal set; }
        public Stream Stream { get; internal set; }
    }
}

namespace GameSparksRT
{
    /// <summary>The intents under the name some callers use; the values are GameSparks.RT.GameSparksRT.DeliveryIntent.</summary>
    public static class DeliveryIntent
    {
        public const global::GameSparks.RT.GameSparksRT.DeliveryIntent RELIABLE = global::GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE;
        public const global::GameSparks.RT.GameSparksRT.DeliveryIntent UNRELIABLE_SEQUENCED = global::GameSparks.RT.GameSparksRT.DeliveryIntent.UNRELIABLE_SEQUENCED;
    }
}

/// <summary>The real-time session: configured by a found match, it never connects, so no peer, ready or packet callback comes.</summary>
public class GameSparksRTUnity
{
    static GameSparksRTUnity instance;

    static GameSparksRTUnity()
    {
        Engine.OnReset += () => instance = null;
    }

    public static GameSparksRTUnity Instance { get { return instance ?? (instance = new GameSparksRTUnity()); } }

    /// <summary>
    /// Nothing adds to this list here, so it stays empty, while in GameSparks it holds the peer ids
    /// of the connected players.
    /// </summary>
    public List<int> ActivePeers { get; } = new List<int>();

    /// <summary>
    /// Every argument is dropped here: neither the match nor any callback is kept.
    /// </summary>
    public void Configure(MatchFoundMessage message, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect,
        Action<bool> onRTReady, Action<RTPacket> onPacket)
    {
    }

    public void Connect()
    {
        Debug.Log("GameSparksRTUnity: the real-time server is not here; not connecting");
    }

    /// <summary>
    /// Both send methods send nothing here and return 0, whatever the opcode, intent, data or
    /// targets.
    /// </summary>
    public int SendData(int opCode, GameSparks.RT.GameSparksRT.DeliveryIntent intent, RTData data, params int[] targetPlayers) { return 0; }

    public int SendBytes(int opCode, GameSparks.RT.GameSparksRT.DeliveryIntent intent, ArraySegment<byte> data, params int[] targetPlayers) { return 0; }
}
