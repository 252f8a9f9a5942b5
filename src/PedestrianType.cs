/*
 * Pedestrian behaviour variants, which are either normal or drunk.
 */
using UnityEngine;

public enum PedestrianType {
	Normal,
	Drunk
}
