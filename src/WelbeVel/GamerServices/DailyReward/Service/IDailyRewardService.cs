using System;
using UnityEngine;
using WelbeVel.Utility;

namespace WelbeVel.GamerServices.DailyReward.Service
{
    /// <summary>
    /// Each load has a matching save: current day as int, last rewarded day as DateTime. The time
    /// and connectivity checks return their results directly.
    /// </summary>
    public interface IDailyRewardService
    {

        // The LoadSave interface for IDailyRewardService
        ILoadSave LoadSave { get; set; }

        // Gets the current secure time and returns a DateTime object.
        DateTime GetSecureTime ();


        // Checks the internet connectivity.
        bool CheckInternetConnectivity ();


        // Load current day of DailyRewardModel
        int LoadCurrentDay ();


        // Checks when the last date was the player rewarded.
        DateTime LoadLastRewardedDay ();

        // Save current day of DailyRewardModel
        void SaveCurrentDay ( int day );


        // Save the last time the player was rewarded.
        void SaveLastRewardedDay ( DateTime time );
    }
}
