using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// The game's social links and platform IDs, the asset at Resources "WelbeVel/Social"
    /// (SocialManager.SavePath + FileName). Achievements and leaderboards go by a game-wide name
    /// (the global ID); each platform knows them under its own ID.
    /// </summary>
    public class SocialInfo : ScriptableObject
    {
        [Serializable]
        public class PlatformID
        {
            public string GlobalID;
            public RuntimePlatform Platform;
            public string ID;
        }

        public string WebsiteURL;
        public string FacebookURL;
        public string FacebookAppURL;
        public string TwitterURL;
        public string InstagramURL;

        public List<SocialLinkID> RateMe = new List<SocialLinkID>();
        public List<SocialLinkID> MoreGames = new List<SocialLinkID>();
        public List<PlatformID> IDs = new List<PlatformID>();

        /// <summary>The store entry to rate the game on this platform; null if none.</summary>
        public SocialLinkID GetRateMe(RuntimePlatform platform)
        {
            return RateMe.Find(x => x != null && x.Platform == platform);
        }

        /// <summary>The publisher's store page on this platform; null if none.</summary>
        public SocialLinkID GetMoreGames(RuntimePlatform platform)
        {
            return MoreGames.Find(x => x != null && x.Platform == platform);
        }

        /// <summary>The platform's ID for a global ID; null if it has none.</summary>
        public string GetID(string globalID, RuntimePlatform platform)
        {
            PlatformID entry = IDs.Find(x => x != null && x.Platform == platform && x.GlobalID == globalID);
            return entry == null ? null : entry.ID;
        }

        /// <summary>The global ID of a platform ID; null if unknown.</summary>
        public string GetGlobalID(string id, RuntimePlatform platform)
        {
            PlatformID entry = IDs.Find(x => x != null && x.Platform == platform && x.ID == id);
            return entry == null ? null : entry.GlobalID;
        }
    }

    /// <summary>A store entry on one platform: the game's and the publisher's IDs there.</summary>
    [Serializable]
    public class SocialLinkID
    {
        public RuntimePlatform Platform;
        public string GameID;
        public string PublisherID;
    }
}
