using System;
using UnityEngine;

//This order must match the Enum in Code
[Serializable]
public enum ItemTier {
	None = 0,
	/// <summary>
	/// Material and Produce alternate, with odd values for Material and even values for Produce.
	/// </summary>
	Tier1_Material = 1,
	Tier1_Produce,
	Tier2_Material,
	Tier2_Produce,
	Tier3_Material,
	Tier3_Produce,
	Tier4_Material,
	Tier4_Produce,
	Tier5_Material,
	Tier5_Produce
}
