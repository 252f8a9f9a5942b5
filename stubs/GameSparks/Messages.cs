// Stand-in for the GameSparks SDK (GameSparks.Api.Messages): server messages; the local stand-in only ever sends MatchNotFoundMessage.
using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Api.Messages
{
    public class MatchNotFoundMessage
    {
        public static Action<MatchNotFoundMessage> Listener;

        /// <summary>
        /// Each message class here drops its Listener on Engine.OnReset, so a listener must be set
        /// again after a reset; GameSparks itself has no such reset.
        /// </summary>
        static MatchNotFoundMessage() { Engine.OnReset += () => Listener = null; }

        internal MatchNotFoundMessage(string json) { JSONString = json; }

        public string JSONString { get; }
    }

    public class MatchFoundMessage
    {
        public static Action<MatchFoundMessage> Listener;

        static MatchFoundMessage() { Engine.OnReset += () => Listener = null; }

        public string JSONString { get; internal set; }
        public string MatchShortCode { get; internal set; }
        public string MatchGroup { get; internal set; }
        public GSData MatchData { get; internal set; }
        public GSEnumerable<_Participant> Participants { get; internal set; }

        public class _Participant
        {
            public string Id { get; internal set; }
            public string DisplayName { get; internal set; }
            public int? PeerId { get; internal set; }
            public GSData ScriptData { get; internal set; }
        }
    }

    public class MatchUpdatedMessage
    {
        public static Action<MatchUpdatedMessage> Listener;

        static MatchUpdatedMessage() { Engine.OnReset += () => Listener = null; }

        public string JSONString { get; internal set; }
        public List<string> RemovedPlayers { get; internal set; }
        public GSEnumerable<_Participant> Participants { get; internal set; }

        public class _Participant
        {
            public string Id { get; internal set; }
            public string DisplayName { get; internal set; }
            public int? PeerId { get; internal set; }
            public GSData ScriptData { get; internal set; }
        }
    }

    public class AchievementEarnedMessage
    {
        public static Action<AchievementEarnedMessage> Listener;

        static AchievementEarnedMessage() { Engine.OnReset += () => Listener = null; }

        public string AchievementShortCode { get; internal set; }
        public string Title { get; internal set; }
        public string Summary { get; internal set; }
    }

    public class FriendMessage
    {
        public static Action<FriendMessage> Listener;

        static FriendMessage() { Engine.OnReset += () => Listener = null; }

        public string Who { get; internal set; }
        public string Message { get; internal set; }
    }

    public class ScriptMessage
    {
        public static Action<ScriptMessage> Listener;

        static ScriptMessage() { Engine.OnReset += () => Listener = null; }

        public string ExtCode { get; internal set; }
        public GSData Data { get; internal set; }
        public string JSONString { get; internal set; }
    }

    public class TeamChatMessage
    {
        public static Action<TeamChatMessage> Listener;

        static TeamChatMessage() { Engine.OnReset += () => Listener = null; }

        public string Who { get; internal set; }
        public string Message { get; internal set; }
        public string TeamType { get; internal set; }
        public string JSONString { get; internal set; }
    }
}
