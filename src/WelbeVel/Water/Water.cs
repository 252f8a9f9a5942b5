/*
 * Follows Target, which player registration sets, moving each frame to Target plus offset snapped
 * to multiples of Scale on x and z while keeping its own height.
 */
using UnityEngine;

namespace WelbeVel.Water
{
	public class Water : MonoBehaviour {

		public bool EnableDebug;
		[Header("Grid Settings")]
		public Transform Target;
		public Vector3 offset;

		public float Scale = 1.0f;

		public Vector3 GetPointIndex(Vector3 worldPosition)
		{
			Vector3 pos = new Vector3();
			// Snaps to the nearest multiple of Scale: with Scale 2, an x of 5.3 gives round(2.65)
			// = 3, so 6.
			pos.x = Mathf.RoundToInt(worldPosition.x/Scale) * Scale;
			pos.z = Mathf.RoundToInt(worldPosition.z/Scale) * Scale;
			pos.y = transform.position.y;

			return pos;

		}
		

		protected void Awake()
		{
			EventManager.OnRegisterPlayer += OnRegisterPlayer;

		}

		protected void OnDestroy()
		{
			EventManager.OnRegisterPlayer -= OnRegisterPlayer;
		}

		protected void OnRegisterPlayer(Transform trans)
		{
			Target = trans;
		}

		protected virtual void Update () 
		{
			if (Target != null)
			{
				transform.position = GetPointIndex(Target.position + offset);
			}
		}

		protected virtual void OnDrawGizmos()
		{
			if (EnableDebug)
			{
				Vector3 size = new Vector3();
				size.x = Scale;
				size.z = Scale;
				Gizmos.DrawWireCube(transform.position + offset, size);
			}
		}
	}
}
