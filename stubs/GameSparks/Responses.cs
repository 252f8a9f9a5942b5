// Stand-in for the GameSparks SDK (GameSparks.Api.Responses): the answers the local stand-in gives; lists are always empty.
using System;
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Core
{
    public class GSTypedResponse
    {
        internal GSData data = new GSData();

        public bool HasErrors { get { return data.ContainsKey("error"); } }
        public GSData Errors { get { return data.GetGSData("error"); } }
        public string JSONString { get { return data.JSON; } }
        public IDictionary<string, object> JSONData { get { return data.BaseData; } }
        public GSData ScriptData { get { return data.GetGSData("scriptData") ?? new GSData(); } }

        internal static GSEnumerable<T> None<T>() { return new GSEnumerable<T>(new T[0]); }
    }
}

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId { get { return data.GetString("userId"); } }
        public string DisplayName { get { return data.GetString("displayName"); } }
    }

    public class RegistrationResponse : AuthenticationResponse { }

    public class MatchmakingResponse : GSTypedResponse { }

    public class ChangeUserDetailsResponse : GSTypedResponse { }

    public class GetLeaderboardEntriesResponse : GSTypedResponse { }

    public class LogEventResponse : GSTypedResponse { }

    public class SendFriendMessageResponse : GSTypedResponse { }

    public class SendTeamChatMessageResponse : GSTypedResponse { }

    public class AccountDetailsResponse : GSTypedResponse
    {
        /// <summary>
        /// This is a new empty list on every read here, while GameSparks lists the achievements the
        /// player has earned.
        /// </summary>
        public List<string> Achievements { get { return new List<string>(); } }
    }

    public class ListAchievementsResponse : GSTypedResponse
    {
        public GSEnumerable<_Achievement> Achievements { get { return None<_Achievement>(); } }

        public class _Achievement
        {
            public string ShortCode { get; internal set; }
            public string Name { get; internal set; }
            public string Description { get; internal set; }
            public bool? Earned { get; internal set; }
        }
    }

    public class ListGameFriendsResponse : GSTypedResponse
    {
        public GSEnumerable<_Player> Friends { get { return None<_Player>(); } }

        public class _Player
        {
            public string Id { get; internal set; }
            public string DisplayName { get; internal set; }
            public GSData ExternalIds { get; internal set; }
            public bool? Online { get; internal set; }
        }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public GSEnumerable<_LeaderboardData> Data { get { return None<_LeaderboardData>(); } }

        public class _LeaderboardData
        {
            public long? Rank { get; internal set; }
            public string UserId { get; internal set; }
            public string UserName { get; internal set; }
            public string When { get; internal set; }
            public string JSONString { get; internal set; }
            /// <summary>
            /// This always gives null here, for any name, while GameSparks reads the named value
            /// from the entry's data.
            /// </summary>
            public long? GetNumberValue(string name) { return null; }
        }
    }

    public class ListTeamChatResponse : GSTypedResponse
    {
        public GSEnumerable<_ChatMessage> Messages { get { return None<_ChatMessage>(); } }

        public class _ChatMessage
        {
            public string Who { get; internal set; }
            public string Message { get; internal set; }
        }
    }
}
