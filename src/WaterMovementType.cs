/*
 * Water motion modes: directional, island, flowmap-driven, or still.
 */
using UnityEngine;

public enum WaterMovementType
{
	directional,
	island,
	flowmap,
	still
}
