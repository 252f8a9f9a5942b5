using System;
using UnityEngine;

//MONOGAME CODE!!! DO NOT CHANGE!
//Identifies different locations on the world map. Some are for locations outside of the Settlement X system, so they are not Settlement Ids.
[Serializable]
public enum LocationID
{
	None,
	Hub,  //This is the "Hub" or "Bay". Where the ship is at idle time.
	Main_Quest,
	Dropped_Loot,

	//SETTLEMENTS
	Settlement_Havanna,
	Settlement_Trinidad,
	Settlement_FloridaKeys,
	Settlement_Nassau,
	Settlement_Jeremie,
	Settlement_ClarenceTown,
    Settlement_PortAuPrince,
	Settlement_Tortuga,
	Settlement_SantaClara,
	Settlement_TurkIslands,
	Settlement_SanJuan,
	Settlement_CaymanIslands,
	Settlement_Batabano,

	Island_Cuba,
	Island_Florida,
	Island_Jamaica,

	Treasure_Treasure,

	TutorialShip,
	Story_Quest,

	/// <summary>
	/// Settlement values are not contiguous, running 4 to 16 and then 23 to 28, so no single range
	/// covers them. COUNT below is 29.
	/// </summary>
	Settlement_St_Augustine,
	Settlement_Tobago,
	Settlement_New_Providence,
	Settlement_Old_Providence,
	Settlement_Grenada,
	Settlement_NorthPole,
	COUNT
}
