// Stand-in for the GameSparks SDK (GameSparks.Api.Requests): requests answer on the next frame; only sign-in, registration and matchmaking succeed.
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using UnityEngine;

namespace GameSparks.Core
{
    public abstract class GSTypedRequest<TRequest, TResponse>
        where TRequest : GSTypedRequest<TRequest, TResponse>
        where TResponse : GSTypedResponse, new()
    {
        protected readonly GSData request = new GSData();

        protected TRequest Set(string key, object value)
        {
            request.BaseData[key] = value;
            return (TRequest)this;
        }

        public void Send(Action<TResponse> callback)
        {
            Send(callback, callback);
        }

        /// <summary>The answer comes on the next frame, to the second callback when it has errors.</summary>
        public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
        {
            TResponse response = new TResponse();
            // A request with no Answer override gets this error, so HasErrors is true and the
            // error callback runs; the one-callback Send hands it to that same callback.
            GSData data = Answer() ?? new GSData(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "server", "the game server's scripts are not here" } } }
            });
            data.BaseData["@class"] = "." + typeof(TResponse).Name;
            response.data = data;
            StandIns.ServiceQueue.Post(() =>
            {
                Action<TResponse> callback = response.HasErrors ? errorCallback : successCallback;
                if (callback != null)
                    callback(response);
                Answered();
            });
        }

        /// <summary>The response data of a request the stand-in serves; null for an error.</summary>
        internal virtual GSData Answer() { return null; }

        internal virtual void Answered() { }

        /// <summary>A signed-in player: the local player's id and display name.</summary>
        internal static GSData SignedIn(string displayName)
        {
            return new GSData(new Dictionary<string, object> { { "userId", GS.PlayerId }, { "displayName", displayName } });
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Core;

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        public AuthenticationRequest SetUserName(string userName) { return Set("userName", userName); }
        public AuthenticationRequest SetPassword(string password) { return Set("password", password); }

        /// <summary>
        /// The password is never read here, so any name and password sign in, while GameSparks
        /// checks them on its server. For example, after a device sign-in as Ann, signing in as bob
        /// gives the display name Ann.
        /// </summary>
        internal override GSData Answer() { return SignedIn(GS.DisplayName(null, request.GetString("userName"))); }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }

        internal override GSData Answer() { return SignedIn(GS.DisplayName(request.GetString("displayName"), "Player")); }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        public RegistrationRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
        public RegistrationRequest SetUserName(string userName) { return Set("userName", userName); }
        public RegistrationRequest SetPassword(string password) { return Set("password", password); }

        internal override GSData Answer() { return SignedIn(GS.DisplayName(request.GetString("displayName"), request.GetString("userName"))); }
    }

    /// <summary>Accepted, then no match is found: MatchNotFoundMessage follows on the next frame.</summary>
    public class MatchmakingRequest : GSTypedRequest<MatchmakingRequest, MatchmakingResponse>
    {
        public MatchmakingRequest SetSkill(long skill) { return Set("skill", skill); }
        public MatchmakingRequest SetMatchShortCode(string matchShortCode) { return Set("matchShortCode", matchShortCode); }
        public MatchmakingRequest SetMatchGroup(string matchGroup) { return Set("matchGroup", matchGroup); }

        /// <summary>
        /// Matchmaking always succeeds here with an empty answer and never finds a match. Answered
        /// runs inside the queued answer, so the MatchNotFoundMessage arrives one frame after the
        /// response.
        /// </summary>
        internal override GSData Answer() { return new GSData(); }

        internal override void Answered()
        {
            GSData message = new GSData(new Dictionary<string, object>
            {
                { "@class", ".MatchNotFoundMessage" },
                { "matchShortCode", request.GetString("matchShortCode") },
                { "matchGroup", request.GetString("matchGroup") }
            });
            StandIns.ServiceQueue.Post(() =>
            {
                if (MatchNotFoundMessage.Listener != null)
                    MatchNotFoundMessage.Listener(new MatchNotFoundMessage(message.JSON));
            });
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse> { }

    public class ListAchievementsRequest : GSTypedRequest<ListAchievementsRequest, ListAchievementsResponse> { }

    public class ListGameFriendsRequest : GSTypedRequest<ListGameFriendsRequest, ListGameFriendsResponse> { }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        /// <summary>
        /// This request gets the error answer here, so the display name is not changed.
        /// </summary>
        public ChangeUserDetailsRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest SetAccessToken(string accessToken) { return Set("accessToken", accessToken); }
        public FacebookConnectRequest SetSyncDisplayName(bool sync) { return Set("syncDisplayName", sync); }
        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLink) { return Set("doNotLinkToCurrentPlayer", doNotLink); }
        public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }
    }

    public class GetLeaderboardEntriesRequest : GSTypedRequest<GetLeaderboardEntriesRequest, GetLeaderboardEntriesResponse>
    {
        public GetLeaderboardEntriesRequest SetLeaderboards(List<string> leaderboards) { return Set("leaderboards", leaderboards); }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        public LeaderboardDataRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }
    }

    public class ListTeamChatRequest : GSTypedRequest<ListTeamChatRequest, ListTeamChatResponse>
    {
        public ListTeamChatRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
        public ListTeamChatRequest SetTeamId(string teamId) { return Set("teamId", teamId); }
        public ListTeamChatRequest SetTeamType(string teamType) { return Set("teamType", teamType); }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest SetEventKey(string eventKey) { return Set("eventKey", eventKey); }
        public LogEventRequest SetEventAttribute(string key, object value) { return Set(key, value); }
    }

    public class SendFriendMessageRequest : GSTypedRequest<SendFriendMessageRequest, SendFriendMessageResponse>
    {
        public SendFriendMessageRequest SetFriendIds(List<string> friendIds) { return Set("friendIds", friendIds); }
        public SendFriendMessageRequest SetMessage(string message) { return Set("message", message); }
    }

    public class SendTeamChatMessageRequest : GSTypedRequest<SendTeamChatMessageRequest, SendTeamChatMessageResponse>
    {
        public SendTeamChatMessageRequest SetTeamId(string teamId) { return Set("teamId", teamId); }
        public SendTeamChatMessageRequest SetTeamType(string teamType) { return Set("teamType", teamType); }
        public SendTeamChatMessageRequest SetMessage(string message) { return Set("message", message); }
    }
}
