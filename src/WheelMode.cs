/*
 * Serializable wheel modes, either free or paid through IAP.
 */
using UnityEngine;

[System.Serializable]
public enum WheelMode
{
	Free,
	IAP
}
