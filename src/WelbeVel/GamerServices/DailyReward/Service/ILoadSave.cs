namespace WelbeVel.GamerServices.DailyReward.Service
{
    /// <summary>
    /// Where the daily reward service keeps its values.
    /// </summary>
    public interface ILoadSave
    {
        int GetInt(string key, int defaultValue);
        string GetString(string key, string defaultValue);
        void SetInt(string key, int value);
        void SetString(string key, string value);
    }
}
