/*
 * Touch pressure levels: none, a hard press or a light press.
 */
using UnityEngine;

public enum EiOSTouchType
{
	None,
	Hard,
	Light
}
