/*
 * Player-specific status display built on Status. Between OnEnable and OnDisable it listens to
 * EventManager for player registration, health changes and crew changes, and it starts at full
 * health in Awake.
 */
using UnityEngine;
using WelbeVel;

namespace WelbeVel.UI {
	public class PlayerStatus: Status {

		#region Game Variables

		private Player player;

        #endregion

        #region Mono functions

        protected override void Awake() {
            base.Awake();
            HealthChanged(1);
        }

        protected override void OnEnable() {
			base.OnEnable();
            EventManager.OnRegisterPlayer += OnRegisterPlayer;
            EventManager.OnPlayerHealthChanged += HealthChanged;
            EventManager.OnPlayerCrewChanged += CrewChanged;
        }

        protected override void OnDisable() {
			base.OnDisable();
            EventManager.OnRegisterPlayer -= OnRegisterPlayer;
            EventManager.OnPlayerHealthChanged -= HealthChanged;
            EventManager.OnPlayerCrewChanged -= CrewChanged;
        }
        #endregion

        #region EventManager functions

        /// <summary>
        /// Caches the Player component and writes the account level plus one into every Level text,
        /// so a stored level of 0 displays as 1.
        /// </summary>
        protected void OnRegisterPlayer(Transform trans) {
            player = trans.GetComponent<Player>();
			
			for(int i = 0; i < Level.Length; i++) {
				Level[i].text = ( Singleton<Account>.Instance.Level + 1 ).ToString();	
			}
        }

        #endregion
    }
}
