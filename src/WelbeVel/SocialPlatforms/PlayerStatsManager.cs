namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// The player's lifetime counters (kills, shots, play time ...), kept in the save store under
    /// "PlayerStat_" + name and written with its next Save.
    /// </summary>
    public class PlayerStatsManager
    {
        private const string Prefix = "PlayerStat_";
        private static readonly PlayerStatsManager instance = new PlayerStatsManager();

        public static PlayerStatsManager Instance
        {
            get { return instance; }
        }

        public long GetStat(string name)
        {
            long value;
            return long.TryParse(SecurePlayerPrefs.GetString(Prefix + name, "0"), out value) ? value : 0;
        }

        public void IncrementStat(string name, long amount = 1)
        {
            SecurePlayerPrefs.SetString(Prefix + name, (GetStat(name) + amount).ToString());
        }
    }
}
