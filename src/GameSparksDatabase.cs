using System;
using GameSparks.Api.Requests;
using UnityEngine;

/// <summary>
/// Values kept for the signed-in player on the game server, through its SAVE_VALUE and
/// LOAD_VALUE events (attributes KEY and VALUE; the loaded value comes back in the script data
/// under the key).
/// </summary>
public static class GameSparksDatabase
{
    const string SaveEventKey = "SAVE_VALUE";
    const string LoadEventKey = "LOAD_VALUE";

    public static void SaveValue(string key, int value)
    {
        new LogEventRequest()
            .SetEventKey(SaveEventKey)
            .SetEventAttribute("KEY", key)
            .SetEventAttribute("VALUE", value)
            .Send((response) => {
                if (response.HasErrors)
                    Debug.LogErrorFormat("GameSparksDatabase.SaveValue({0}) failed: {1}", key, response.JSONString);
            });
    }

    /// <summary>The callback gets the value, or 0 when the server holds none; on an error it is not called.</summary>
    public static void LoadIntValue(string key, Action<int> callback)
    {
        new LogEventRequest()
            .SetEventKey(LoadEventKey)
            .SetEventAttribute("KEY", key)
            .Send((response) => {
                if (response.HasErrors)
                {
                    Debug.LogErrorFormat("GameSparksDatabase.LoadIntValue({0}) failed: {1}", key, response.JSONString);
                    return;
                }
                if (callback != null)
                    callback(response.ScriptData.GetInt(key) ?? 0);
            });
    }
}
