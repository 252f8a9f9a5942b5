/*
 * Limits rewarded video ads behind a button to a fixed number of slots, each stored as the UTC
 * tick count at which it becomes usable again. A slot whose tick count is below the current time
 * is free. Completing an ad takes the first free slot and pushes it WaitTime into the future. The
 * slot array is static and saved under one SecurePlayerPrefs key, so all instances share it. A
 * click needs a successful time check first; without one, the click forces a check and TimeResult
 * finishes the request. Update drives the countdown fill of Timer toward the slot that frees up
 * soonest.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Ads;
using WelbeVel.TimeHelper;
using WelbeVel.TimeTools;
using WelbeVel.UI;
using WelbeVel.Serialize;

namespace WelbeVel.Ads
{
	[RequireComponent(typeof(UIButton))]
	public abstract class VideoAdButton : MonoBehaviour
	{
		public GameObject NotificationIcon;
		public Image Timer;
		public Text FreeCardsNotificationText;

		public TimeInfo WaitTime = new TimeInfo(0, 12, 0, 0);
		public int TotalSlots = 3;
	
		protected UIButton button;

		/// <summary>
		/// Shared by every instance; each instance's Load replaces it, so the last instance to load
		/// sets the array in use.
		/// </summary>
		protected static long[] freeSlots;

		protected int freeSlotsCount;
		protected HourCheckResult timeResult;
		protected float timeCount = 0;
		protected DateTime currentTime;
		protected bool forceTimeUpdate = false;
		protected int nextAvailableSlot = 0;

		protected virtual void Start ()
		{
			this.timeResult = TimeEvents.GetLastTimeCheck ();
			this.button = this.GetComponent<UIButton> ();
		
			Load ();
		
			button.onClick.AddListener (ButtonClick);
		}

		protected virtual void OnEnable ()
		{
			this.timeResult = TimeEvents.GetLastTimeCheck ();
			TimeEvents.OnCheckResult += TimeResult;
		}

		protected virtual void OnDisable ()
		{
			TimeEvents.OnCheckResult -= TimeResult;
		}

		/// <summary>
		/// When active is false the shown count is forced to 0 and nextAvailableSlot keeps its old
		/// value. Without a successful time check the button stays clickable, so a click can
		/// trigger the check.
		/// </summary>
		public void UpdateFreeCardsNotification (bool active = true)
		{
			if (active)
			{
				this.nextAvailableSlot = GetNextAvailableSlot ();
			}

			var totalSlot = GetTotalAvailableSlots ();

			if (this.FreeCardsNotificationText != null)
			{
				FreeCardsNotificationText.text = active ? totalSlot.ToString () : "0";
			}

			if (TimeEvents.GetLastTimeCheck ().TimeSuccesfullChecked)
			{
				button.Interactable = totalSlot != 0;
				if (this.NotificationIcon != null) this.NotificationIcon.SetActive (true);
			}
			else
			{
				button.Interactable = true;
				if (this.NotificationIcon != null)
				{
					this.NotificationIcon.SetActive (false);
				}
			}
		}

		public int GetTotalAvailableSlots ()
		{
			int total = 0;

			foreach (long t in freeSlots)
			{
				if (t < TimeEvents.CurrentUTCTime.Ticks)
				{
					total++;
				}
			}

			return total;
		}

		/// <summary>
		/// Returns the index of the slot that frees up soonest, meaning the smallest tick count
		/// still after currentTime, or -1 when every slot is already free. For example, ticks 50,
		/// 30 and 10 at time 20 give index 1.
		/// </summary>
		protected int GetNextAvailableSlot ()
		{
			var next = Int64.MaxValue;
			var id = -1;

			for (var i = 0; i < freeSlots.Length; i++)
			{
				if (freeSlots[i] > this.currentTime.Ticks && freeSlots[i] < next)
				{
					next = freeSlots[i];
					id = i;
				}
			}

			return id;
		}

		protected int GetFreeSlot ()
		{
			for (int i = 0; i < freeSlots.Length; i++)
			{
				if (freeSlots[i] < this.currentTime.Ticks)
					return i;
			}

			return -1;
		}

		protected bool RegisterSlot ()
		{
			int a = GetFreeSlot ();

			if (a == -1)
				return false;

			// Marks the slot busy until now plus WaitTime.
			freeSlots[a] = this.currentTime.Add (WaitTime.GetTimeSpan ()).Ticks;
			Save ();
			this.UpdateFreeCardsNotification (true);
			return true;
		}

		protected void TryToShowVideoAd ()
		{
			if (GetTotalAvailableSlots () == 0)
			{
				string msg = ScriptLocalization.Get ("Messages/Video Ad Error");

				if (string.IsNullOrEmpty (msg))
				{
					msg = "Unable to show a video ad";
				}

				string title = ScriptLocalization.Get ("Messages/Error Title");

				if (string.IsNullOrEmpty (title))
				{
					title = "Error";
				}

				MenuManager.Instance.MessageBox (msg, title, MessageType.Okay, null, null);
				this.UpdateFreeCardsNotification (true);
				return;
			}

			// The slot is taken only once the ad completes, just before the reward is granted.
			VideoAdHandler.ShowRewardVideo (() => { RegisterSlot (); GetReward (); });
		}

		protected abstract void GetReward ();

		protected virtual void Load ()
		{
			// With no saved data the array is TotalSlots zeros, and every slot counts as free
			// because 0 is below any current tick count.
			freeSlots = SerializeToString.XmlDeserializeFromString<long[]> (SecurePlayerPrefs.GetString ("FreeCardVideoAdCount", string.Empty)) 
				?? new long[TotalSlots];
			UpdateFreeCardsNotification (true);
		}

		protected virtual void Save ()
		{
			SecurePlayerPrefs.SetString ("FreeCardVideoAdCount", SerializeToString.XmlSerializeToString (freeSlots));
		}

		protected virtual void ButtonClick ()
		{

			if (this.timeResult == null || !this.timeResult.TimeSuccesfullChecked)
			{
				forceTimeUpdate = true;
				TimeEvents.ForceTimeCheck ();
				return;
			}

			TryToShowVideoAd ();
		}

		protected void Update ()
		{
			timeCount += Time.deltaTime;
			if (this.timeResult == null)
			{
				return;
			}

			this.currentTime = TimeEvents.CurrentUTCTime;

			if (this.nextAvailableSlot != -1)
			{
				// The fill is the remaining ticks divided by the wait length, clamped to 0..1:
				// with half the wait left, the fill is 0.5.
				long d = freeSlots[nextAvailableSlot] - this.currentTime.Ticks;
				Timer.fillAmount = (Mathf.Clamp ((float)d, 0, WaitTime.GetTimeSpan ().Ticks) / WaitTime.GetTimeSpan ().Ticks);

				if (freeSlots[nextAvailableSlot] < this.currentTime.Ticks)
				{
					Timer.gameObject.SetActive (false);
					// Recomputes nextAvailableSlot, so the countdown moves on to the next busy
					// slot.
					this.UpdateFreeCardsNotification (true);
				}
				else
				{
					Timer.gameObject.SetActive (true);
				}
			}
			else if (this.Timer != null)
			{
				Timer.gameObject.SetActive (false);
			}
		}

		protected void TimeResult (HourCheckResult Result)
		{
			if (Result.TimeSuccesfullChecked)
			{
				this.timeResult = Result;
				this.timeCount = 0;

				this.UpdateFreeCardsNotification (true);
			}
			else if (this.timeResult == null)
			{
				this.UpdateFreeCardsNotification (false);
			}

			// Only a click that forced the check continues here: success goes on to the ad, and
			// failure shows the error box.
			if (this.forceTimeUpdate)
			{
				forceTimeUpdate = false;

				if (Result.TimeSuccesfullChecked)
				{
					this.TryToShowVideoAd ();
				}
				else
				{
					string msg = ScriptLocalization.Get ("Messages/Video Ad Error");
					if (string.IsNullOrEmpty (msg))
					{
						msg = "Unable to show a video ad";
					}

					string title = ScriptLocalization.Get ("Messages/Error Title");

					if (string.IsNullOrEmpty (title))
					{
						title = "Error";
					}

					MenuManager.Instance.MessageBox (msg, title, MessageType.Okay, null, null);
				}
			}
		}
	}
}
