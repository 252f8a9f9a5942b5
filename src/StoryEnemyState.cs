using UnityEngine;

/// <summary>
/// Story enemy behaviour states: none, waiting, moving and hostile.
/// </summary>
public enum StoryEnemyState {
	None,
	Waiting,
	Moving,
	Hostile
}
