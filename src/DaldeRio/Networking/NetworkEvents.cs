/*
 * Static event hub for the networking layer: each public static method raises one matching static
 * event, so code that learns of an authentication result, a match, a chat message, a clan or
 * clan-battle change, a player search result or an achievement can notify any number of listeners
 * without knowing who they are. Listeners subscribe with += and detach with -=, and because C#
 * lets only the declaring class invoke an event, the raise methods here are the only way to fire
 * them. Every raise method checks for null first and passes its arguments through unchanged. Two
 * of them also log to the Unity console when debug output is on.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace DaldeRio.Networking
{
    /// <summary>
    /// Holds no instance state; everything is static, so one set of subscriptions is shared by the
    /// whole process and a subscriber stays referenced by the event until it unsubscribes, which
    /// matters for Unity objects destroyed while still subscribed.
    /// </summary>
    public class NetworkEvents
    {
        /// <summary>
        /// Signature for notifications that carry no data, such as network ready or all players
        /// left.
        /// </summary>
        public delegate void Event();
        /// <summary>
        /// Single-argument notification; T is the payload type, for example a NetworkPlayer or a
        /// list of ClanInfo.
        /// </summary>
        public delegate void GenericDelegate<T> (T item);
        /// <summary>
        /// Parameterless delegate that produces a value of type T instead of consuming one.
        /// </summary>
        public delegate T GenericReturn<T>();
        /// <summary>
        /// Two-argument notification, used for the auth type plus success flag and for sender plus
        /// message text in chat.
        /// </summary>
        public delegate void GenericDoubleDelegate<T, Y> (T item1, Y item2);
        /// <summary>
        /// Three-argument notification, used here for an achievement's id, title and message.
        /// </summary>
        public delegate void GenericTripleDelegate<T, Y, U> (T one, Y two, U three);

        /// <summary>
        /// Handlers receive failed attempts too, so they must check the success flag rather than
        /// assume the event means success.
        /// </summary>
        public static event GenericDoubleDelegate<AuthType, bool> OnAuthenticated;
        public static event Event OnAllLeft;
        public static event Event OnNetworkReady;
        public static event GenericDelegate<NetworkPlayer> OnMatchFound;
        public static event GenericDelegate<NetworkPlayer> OnMatchStarted;
        public static event GenericDelegate<string> OnInvitationToMatchReceived;
        /// <summary>
        /// Both chat events pass the sender first and the message text second.
        /// </summary>
        public static event GenericDoubleDelegate<string, string> OnGlobalChatMessageReceived;
        public static event GenericDoubleDelegate<string, string> OnClanChatMessageReceived;
        public static event GenericTripleDelegate<string, string, string> OnAchievementUnlocked;

        public static event Event OnPlayerLeftTheMatch;

        public static event Event OnClanCreated;

        /// <summary>
        /// List payloads reach every subscriber as the same list instance, so a handler that
        /// modifies the list changes what later handlers see.
        /// </summary>
        public static event GenericDelegate<List<ClanInfo>> OnClanListReceived;
        public static event GenericDelegate<ClanInfo> OnClanInfoReceived;
        public static event GenericDelegate<List<ClanMembershipInvitation>> OnClanInvitationListReceived;

        public static event Event OnDroppedClan;

        public static event GenericDelegate<ClanMember> OnJoinedClan;
        public static event GenericDelegate<ClanMember> OnLeftClan;
        public static event GenericDelegate<ClanMember> OnKickedFromClan;

        public static event GenericDelegate<ClanMembershipInvitation> OnClanInvitationReceived;
        public static event GenericDelegate<ClanMembershipApplication> OnClanApplicationCreated;
        public static event GenericDelegate<ClanMembershipApplication> OnClanApplicationRemoved;
        public static event GenericDelegate<ClanMembershipApplication> OnClanApplicationApproved;
        public static event GenericDelegate<ClanMembershipApplication> OnClanApplicationRejected;
        public static event GenericDelegate<ClanMembershipInvitation> OnClanInvitationDeclined;
        public static event GenericDelegate<ClanMembershipInvitation> OnClanInvitationAccepted;

        public static event GenericDelegate<List<ClanBattleInvitation>> OnClanBattleInvitationListReceived;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleInvitationCreated;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleInvitationCanceled;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleInvitationRejected;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleInvitationAccepted;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleJoined;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleReminder;
        public static event GenericDelegate<ClanBattleInvitation> OnClanBattleStarted;
        public static event GenericDelegate<ClanBattleScoreUpdate> OnClanBattleScoreChanged;
        /// <summary>
        /// The flag tells handlers whether the clan battle was won.
        /// </summary>
        public static event GenericDelegate<bool> OnClanBattleEnded;

        public static event GenericDelegate<SearchPlayersResult> OnPlayerListReceived;

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order; if one throws,
        /// the exception reaches the caller of this method and the remaining handlers are skipped,
        /// which holds for every raise method here.
        /// </summary>
        public static void Authenticated (AuthType type, bool isSuccess)
        {
            // An event with no subscribers is null, and invoking it would throw
            // NullReferenceException; the same guard appears in every raise method below.
            if (OnAuthenticated != null)
            {
                OnAuthenticated (type, isSuccess);
            }
        }

        public static void NetworkReady ()
        {
            if (OnNetworkReady != null)
            {
                OnNetworkReady ();
            }
        }

        public static void AllLeft ()
        {
            if (OnAllLeft != null)
            {
                OnAllLeft ();
            }
        }

        public static void PlayerLeftTheMatch ()
        {
            if (OnPlayerLeftTheMatch != null)
            {
                OnPlayerLeftTheMatch ();
            }
        }

        /// <summary>
        /// The name is forwarded as-is; nothing here checks it for null or empty.
        /// </summary>
        public static void HasInvitation (string name)
        {
            if (OnInvitationToMatchReceived != null)
            {
                OnInvitationToMatchReceived (name);
            }

        }

        public static void MatchHasBeenFound (NetworkPlayer player)
        {
            // Logs only when NetworkGameHandler.debug is above zero, so 1 logs and 0 stays silent;
            // the event fires either way.
            if (NetworkGameHandler.debug > 0)
                Debug.Log ("Match has been found event");

            if (OnMatchFound != null)
            {
                OnMatchFound (player);
            }
        }

        public static void MatchStarted (NetworkPlayer player)
        {
            // Same debug gate as MatchHasBeenFound; logging happens before handlers run, so the
            // message appears even if a handler throws.
            if (NetworkGameHandler.debug > 0)
                Debug.Log ("Match started event");

            if (OnMatchStarted != null)
            {
                OnMatchStarted (player);
            }
        }

        public static void ReceivedGlobalChatMessage (string sender, string message)
        {
            if (OnGlobalChatMessageReceived != null)
            {
                OnGlobalChatMessageReceived (sender, message);
            }
        }

        public static void ReceivedClanChatMessage (string sender, string message)
        {
            if (OnClanChatMessageReceived != null)
            {
                OnClanChatMessageReceived (sender, message);
            }
        }

        /// <summary>
        /// Carries no payload; listeners get no details of the created clan from this event itself.
        /// </summary>
        public static void ClanCreated ()
        {
            if (OnClanCreated != null)
            {
                OnClanCreated ();
            }
        }

        /// <summary>
        /// Fires once with the whole list rather than once per clan; an empty list still raises the
        /// event.
        /// </summary>
        public static void ClanListReceived (List<ClanInfo> clanInfoList)
        {
            if (OnClanListReceived != null)
            {
                OnClanListReceived (clanInfoList);
            }
        }

        public static void ClanInfoReceived (ClanInfo clanInfo)
        {
            if (OnClanInfoReceived != null)
            {
                OnClanInfoReceived (clanInfo);
            }
        }

        public static void ClanInvitationListReceived (List<ClanMembershipInvitation> clanMembershipInvitations)
        {
            if (OnClanInvitationListReceived != null)
            {
                OnClanInvitationListReceived (clanMembershipInvitations);
            }
        }

        /// <summary>
        /// Parameterless, unlike LeftClan and KickedFromClan, which name the member affected.
        /// </summary>
        public static void DroppedClan ()
        {
            if (OnDroppedClan != null)
            {
                OnDroppedClan ();
            }
        }

        /// <summary>
        /// JoinedClan, LeftClan and KickedFromClan share the ClanMember payload type but feed three
        /// separate events, so a listener that wants every membership change must subscribe to
        /// each.
        /// </summary>
        public static void JoinedClan (ClanMember player)
        {
            if (OnJoinedClan != null)
            {
                OnJoinedClan (player);
            }
        }

        public static void LeftClan (ClanMember player)
        {
            if (OnLeftClan != null)
            {
                OnLeftClan (player);
            }
        }

        public static void KickedFromClan (ClanMember player)
        {
            if (OnKickedFromClan != null)
            {
                OnKickedFromClan (player);
            }
        }

        public static void ClanInvitationReceived (ClanMembershipInvitation clanMembershipInvitation)
        {
            if (OnClanInvitationReceived != null)
            {
                OnClanInvitationReceived (clanMembershipInvitation);
            }
        }

        /// <summary>
        /// The four application methods each feed their own event with the same
        /// ClanMembershipApplication type; the state change is conveyed by which event fires.
        /// </summary>
        public static void ClanApplicationCreated (ClanMembershipApplication clanMembershipApplication)
        {
            if (OnClanApplicationCreated != null)
            {
                OnClanApplicationCreated (clanMembershipApplication);
            }
        }

        public static void ClanApplicationRemoved (ClanMembershipApplication clanMembershipApplication)
        {
            if (OnClanApplicationRemoved != null)
            {
                OnClanApplicationRemoved (clanMembershipApplication);
            }
        }
        public static void ClanApplicationApproved (ClanMembershipApplication clanMembershipApplication)
        {
            if (OnClanApplicationApproved != null)
            {
                OnClanApplicationApproved (clanMembershipApplication);
            }
        }
        public static void ClanApplicationRejected (ClanMembershipApplication clanMembershipApplication)
        {
            if (OnClanApplicationRejected != null)
            {
                OnClanApplicationRejected (clanMembershipApplication);
            }
        }
        /// <summary>
        /// Declined and accepted invitations reuse the ClanMembershipInvitation type that
        /// ClanInvitationReceived delivers.
        /// </summary>
        public static void ClanInvitationDeclined (ClanMembershipInvitation clanMembershipInvitation)
        {
            if (OnClanInvitationDeclined != null)
            {
                OnClanInvitationDeclined (clanMembershipInvitation);
            }
        }
        public static void ClanInvitationAccepted (ClanMembershipInvitation clanMembershipInvitation)
        {
            if (OnClanInvitationAccepted != null)
            {
                OnClanInvitationAccepted (clanMembershipInvitation);
            }
        }

        /// <summary>
        /// Raised once with the full list, like ClanInvitationListReceived.
        /// </summary>
        public static void ClanBattleInvitationListReceived (List<ClanBattleInvitation> clanBattleInvitations)
        {
            if (OnClanBattleInvitationListReceived != null)
            {
                OnClanBattleInvitationListReceived (clanBattleInvitations);
            }
        }
        public static void ClanBattleInvitationCreated (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleInvitationCreated != null)
            {
                OnClanBattleInvitationCreated (clanBattleInvitation);
            }
        }
        public static void ClanBattleInvitationCanceled (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleInvitationCanceled != null)
            {
                OnClanBattleInvitationCanceled (clanBattleInvitation);
            }
        }
        public static void ClanBattleInvitationRejected (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleInvitationRejected != null)
            {
                OnClanBattleInvitationRejected (clanBattleInvitation);
            }
        }
        public static void ClanBattleInvitationAccepted (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleInvitationAccepted != null)
            {
                OnClanBattleInvitationAccepted (clanBattleInvitation);
            }
        }

        /// <summary>
        /// Joined, reminder and started all pass a ClanBattleInvitation, so handlers tell these
        /// stages apart only by which event they subscribed to.
        /// </summary>
        public static void ClanBattleJoined (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleJoined != null)
            {
                OnClanBattleJoined (clanBattleInvitation);
            }
        }

        public static void ClanBattleReminder (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleReminder != null)
            {
                OnClanBattleReminder (clanBattleInvitation);
            }
        }

        public static void ClanBattleStarted (ClanBattleInvitation clanBattleInvitation)
        {
            if (OnClanBattleStarted != null)
            {
                OnClanBattleStarted (clanBattleInvitation);
            }
        }

        /// <summary>
        /// Score updates have their own payload type, separate from the invitation that describes
        /// the battle.
        /// </summary>
        public static void ClanBattleScoreChanged (ClanBattleScoreUpdate battleScoreUpdate)
        {
            if (OnClanBattleScoreChanged != null)
            {
                OnClanBattleScoreChanged (battleScoreUpdate);
            }
        }

        /// <summary>
        /// Only the win flag is passed; no invitation or score accompanies the end of a battle.
        /// </summary>
        public static void ClanBattleEnded (bool isWon)
        {
            if (OnClanBattleEnded != null)
            {
                OnClanBattleEnded (isWon);
            }
        }

        /// <summary>
        /// Forwards the search result object without reading it.
        /// </summary>
        public static void PlayerListReceived (SearchPlayersResult data)
        {
            if (OnPlayerListReceived != null)
            {
                OnPlayerListReceived (data);
            }
        }

        /// <summary>
        /// All three arguments are strings, so a swapped order would still compile; handlers of
        /// OnAchievementUnlocked rely on id, title, message in that order.
        /// </summary>
        public static void AchievementEarned (string id, string title, string message)
        {
            if (OnAchievementUnlocked != null)
            {
                OnAchievementUnlocked (id, title, message);
            }
        }
    }
}
