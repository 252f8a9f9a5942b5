/*
 * Weapon contract: fire with Use and report reloading or firing state.
 */
using UnityEngine;

public interface IFireLoad {
	void Use();
	bool IsReloading {
		get;
	}

	bool IsFiring {
		get;
	}
}
