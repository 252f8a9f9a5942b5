/*
 * Serializable chest state, starting with chest ID "Normal" and -1 for both the remaining time and
 * the push notification ID.
 */
namespace WelbeVel.MiniGames.Treasury
{
    [System.Serializable]
    public class TreasureInfoSaveData
    {
        public bool Unlocking = default;
        public int Value = default;
        public string TreasureChestId = "Normal";
        public long RemainingTime = -1;
        public bool SlotOnly = true;
        public int PushNotificationId = -1;
    }
}
