/*
 * Movable object contract with settable speed, direction and gravity vectors.
 */
using UnityEngine;

public interface IDirectionMover
{
		float Speed{ get; set; }

		Vector3 Direction { get; set; }

		Vector3 Gravity{ get; set; }
}
