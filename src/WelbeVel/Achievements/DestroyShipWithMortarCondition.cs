/*
 * Counts enemies killed in battles where only the mortar has been fired. On entering the battle
 * map the state resets to cannonball selected with no other shot fired, and three EventManager
 * events are followed. Ammo changes record the selected projectile, any shot with a non-mortar
 * projectile clears _usedMortar for the rest of the battle, and kills count only while that flag
 * holds and mortar is selected.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;


	[System.Serializable]
	public class DestroyShipWithMortarCondition : AchievementCondition
	{
		/// <summary>
		/// The currently selected projectile, updated by OnAmmoTypeChanged and reset to Cannonball
		/// at each battle start.
		/// </summary>
		protected ProjectileType _currentProjectile;
		/// <summary>
		/// Cleared by the first non-mortar shot, and set back only when the next battle map is
		/// entered.
		/// </summary>
		protected bool _usedMortar = true;

		public DestroyShipWithMortarCondition()
		{
		}
		public override string Description {
			get {
				return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString());
			}
		}

		/// <summary>
		/// Gets called once when the object is loaded and there wasn't any data found
		/// </summary>
		public override void FirstTimeCreated()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			DestroyShipWithMortarData destroyShipWithMortarData = data as DestroyShipWithMortarData;
			
			if(destroyShipWithMortarData != null)
			{
				maxAmount = destroyShipWithMortarData.GetAmount();
			}

		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				DestroyShipWithMortarData missionData = data as DestroyShipWithMortarData;
				if(missionData != null)
				{
					if(missionData.UseRandomAmount)
						return maxAmount;
					else
						return missionData.Amount;
				}

				return 0;
			}
		}


		public override void OnEnterBattleMap()
		{
			_usedMortar = true;
			_currentProjectile = ProjectileType.Cannonball;

			EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
			EventManager.OnAmmoTypeChanged += EventManager_OnAmmoTypeChanged;
			EventManager.OnFireInput += EventManager_OnFireInput;
		}

		public override void OnDisableBattleMap()
		{
			EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
			EventManager.OnAmmoTypeChanged -= EventManager_OnAmmoTypeChanged;
			EventManager.OnFireInput -= EventManager_OnFireInput;
		}
		
		protected virtual void EventManager_OnEnemyKilled(Transform trans)
		{
			// Example: firing a mortar, switching to cannonball and firing once, then switching
			// back to mortar means no later kill in that battle counts.
			if(_usedMortar && _currentProjectile == ProjectileType.MortarBall)
			{
				currentAmount ++;
				UpdateCondition();
			}
		}


		protected virtual void EventManager_OnAmmoTypeChanged(ProjectileType type)
		{
			_currentProjectile = type;
		}

		protected virtual void EventManager_OnFireInput()
		{
			if(_currentProjectile != ProjectileType.MortarBall)
			{
				_usedMortar = false;
			}
		}
	}
}
