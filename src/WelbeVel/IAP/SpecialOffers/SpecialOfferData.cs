using System;

namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// One queued offer of SpecialOfferPlayerStats: the product ID and its window in UTC ticks.
    /// </summary>
    [Serializable]
    public class SpecialOfferData
    {
        public string Id;
        public long StartTime;
        public long TimeLength;
        public int PushNotificationId = -1;

        public DateTime GetEndTime()
        {
            return new DateTime(StartTime + TimeLength);
        }

        public ValidType IsValid()
        {
            long now = DateTime.UtcNow.Ticks;
            if (now < StartTime) return ValidType.NotReady;
            return now < StartTime + TimeLength ? ValidType.Ready : ValidType.Expired;
        }
    }
}
