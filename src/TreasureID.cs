using UnityEngine;

//ENUM is INDEXED based on HowManyNodesPerTreasure in the Quest_Monolith_ScriptableObject
//Note: If you add to the end of this list remember to update HowManyNodesPerTreasure

public enum TreasureID {
	Treasure_1, //0
	Treasure_2,
	Treasure_3,
	Treasure_4,
	Treasure_5,
	Treasure_6,
	Treasure_7,
	Treasure_8,
	Treasure_9,
	Treasure_10,

	/// <summary>
	/// None is 10, so a fresh field holds Treasure_1, not None.
	/// </summary>
	None
}
