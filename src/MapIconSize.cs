/*
 * Icon sizes whose numeric values are the sizes, with NoIcon at 0.
 */
using UnityEngine;

public enum MapIconSize
{
	NoIcon = 0,
	IconSmall = 80,
	IconMedium = 100,
	IconLarge = 150
}
