/*
 * A Unity component that starts, cancels and joins network matches through
 * NetworkGameHandler.Instance once the local user is authenticated. While enabled it listens to
 * the static OnStateChanged event. A processing flag blocks a second matchmaking or inbox request
 * until the handler reports any state other than SettingUp. If the user is not yet authenticated,
 * an action only starts authentication and is dropped, so the caller has to try again.
 */
using UnityEngine;

namespace DaldeRio.Networking {
	public class NetworkMenuHandler : MonoBehaviour {
		// INTERNALS
		private bool processing;

		protected virtual void OnEnable() {
			NetworkGameHandler.OnStateChanged += OnNetworkGameStateChanged;
		}

		protected virtual void OnDisable() {
			NetworkGameHandler.OnStateChanged -= OnNetworkGameStateChanged;
		}

		/// <summary>
		/// SettingUp leaves the flag set because a request is still in progress; every other listed
		/// state ends it.
		/// </summary>
		protected virtual void OnNetworkGameStateChanged(NetworkGameHandler.GameState state) {
			switch (state) {
			case NetworkGameHandler.GameState.SettingUp:
				break;
			case NetworkGameHandler.GameState.Spectator:
				processing = false;
				break;
			case NetworkGameHandler.GameState.Playing:
				processing = false;
				break;
			case NetworkGameHandler.GameState.Finished:
				processing = false;
				break;
			case NetworkGameHandler.GameState.SetupFailed:
				processing = false;
				break;
			case NetworkGameHandler.GameState.Aborted:
				processing = false;
				break;
			}
		}

		/// <summary>
		/// Returns the authentication state as it was before this call, so the first call for a
		/// signed-out user returns false even if the authentication it starts later succeeds.
		/// </summary>
		protected virtual bool Login() {
			bool logged = Social.localUser.authenticated;

			if (!logged) {
				Debug.Log("LOG IN AT NETWORKMENUHANDLER");
				Social.localUser.Authenticate(state => { });
			}

			return logged;
		}

		public void StartMatchMaking(uint maxOponents, uint skillLevel, uint variant = 0) {
			if (processing)
				return;

			processing = true;

			if (Login()) {
				NetworkGameHandler.Instance.CreateQuickGame(maxOponents, skillLevel, variant);
			}
			else {
				// Login failed, so the flag is released here; otherwise it would stay set with no
				// request pending to clear it.
				processing = false;
			}
		}

		/// <summary>
		/// The processing flag is not touched here; it is released only when the handler reports a
		/// state change.
		/// </summary>
		public void CancelMatchMaking() {		
			if (Login()) {
				NetworkGameHandler.Instance.CleanUp();
			}
		}

		/// <summary>
		/// Not guarded by the processing flag, so this can run while matchmaking is pending.
		/// </summary>
		public void StartInvite(uint maxOponents) {
			if (Login()) {
				NetworkGameHandler.Instance.CreateWithInvitationScreen(maxOponents);
			}
		}

		public void StartInbox() {	
			// Login is checked first, so a signed-out call returns without setting the flag.
			if (!Login() || processing)
				return;

			processing = true;

			NetworkGameHandler.Instance.AcceptFromInbox();
		}
			
		public void SignOut() {
			NetworkGameHandler.Instance.CleanUp();
		}

		protected virtual void OnStatusUpdated(string status) {
		}
	}
}
