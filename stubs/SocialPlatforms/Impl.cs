// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.Impl Achievement, AchievementDescription, Score): plain data holders.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class Achievement : IAchievement
    {
        public Achievement(string id, double percentCompleted)
        {
            this.id = id;
            this.percentCompleted = percentCompleted;
            lastReportedDate = DateTime.MinValue;
        }

        public string id { get; set; }
        public double percentCompleted { get; set; }
        /// <summary>
        /// Here completed follows percentCompleted and is true from 100. Unity's Achievement keeps
        /// a separate flag, which the two-argument constructor leaves false.
        /// </summary>
        public bool completed { get { return percentCompleted >= 100.0; } }
        public bool hidden { get { return false; } }
        public DateTime lastReportedDate { get; }
        public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
    }

    public class AchievementDescription : IAchievementDescription
    {
        public AchievementDescription(string id, string title, Texture2D image, string achievedDescription,
            string unachievedDescription, bool hidden, int points)
        {
            this.id = id;
            this.title = title;
            this.image = image;
            this.achievedDescription = achievedDescription;
            this.unachievedDescription = unachievedDescription;
            this.hidden = hidden;
            this.points = points;
        }

        public string id { get; set; }
        public string title { get; }
        public Texture2D image { get; }
        public string achievedDescription { get; }
        public string unachievedDescription { get; }
        public bool hidden { get; }
        public int points { get; }
    }

    public class Score : IScore
    {
        public Score(string leaderboardID, long value, string userID, DateTime date, string formattedValue, int rank)
        {
            this.leaderboardID = leaderboardID;
            this.value = value;
            this.userID = userID;
            this.date = date;
            this.formattedValue = formattedValue;
            this.rank = rank;
        }

        public string leaderboardID { get; set; }
        public long value { get; set; }
        public DateTime date { get; }
        public string formattedValue { get; }
        public string userID { get; }
        public int rank { get; }
        public void ReportScore(Action<bool> callback) { Social.ReportScore(value, leaderboardID, callback); }
    }
}
