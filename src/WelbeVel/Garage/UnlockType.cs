/*
 * Ways a garage item can become available, plus None.
 */
using UnityEngine;

namespace WelbeVel.Garage
{
	public enum UnlockType
	{
		None,
		Unlocked,
		IAPOnly,
		LevelRequired,
		TreasureRequired
	}
}
