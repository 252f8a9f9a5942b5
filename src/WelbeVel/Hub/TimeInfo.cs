/*
 * Counts down to a saved end time held in ticks, with CheatMinutes shifting the current time
 * forward. UpdateTime must run before any reading. It sets RemainingTime, clamped at 0, and
 * NormalizedTime as that time's share of MaxHours, so 6 h left of 24 gives 0.25 and an elapsed
 * fraction of 0.75.
 */
using System;
using WelbeVel.TimeTools;

namespace WelbeVel.Hub {
	public class TimeInfo {
		public long RemainingTime { get; protected set; }
		public double NormalizedTime { get; protected set; }
		public double NormalizedTimeInvert => -NormalizedTime + 1;
		public TimeSpan TimeSpan => new TimeSpan(RemainingTime);
		public long SavedTime { get; protected set; }
		public double CheatMinutes;

		public double MaxHours;

		public TimeInfo(long savedTime, double maxHours) {
			this.MaxHours = maxHours; 
			SavedTime = savedTime;
		} // TimeInfo

		public void UpdateTime() {
			RemainingTime = Math.Max(SavedTime - ProtectedTime.GetUTCTime().AddMinutes(CheatMinutes).Ticks, 0);
			NormalizedTime = (double)RemainingTime / TimeSpan.FromHours(MaxHours).Ticks;
		} // UpdateTime
	} // TimeInfo
} // WelbeVel.Hub
