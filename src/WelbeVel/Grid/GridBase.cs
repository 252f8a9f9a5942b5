/*
 * Maps world positions onto a grid of Size cells, each Scale units wide, on the object's local x/z
 * plane, where cell i spans local i to i+1 times Scale.
 */
using UnityEngine;

namespace WelbeVel.Grid
{
public abstract class GridBase : MonoBehaviour
{
	public float Scale = 1f;
	public IntVector2 Size = new IntVector2();

	public IntVector2 GetGridIndex (Vector3 worldPosition, bool clamp = true)
	{
		Vector3 localPosition = transform.InverseTransformPoint(worldPosition);
		localPosition /= Scale;
		// Subtracting 0.5 and rounding picks the containing cell: with Size.x 10, Scale 1 and
		// local x 3.7, u is 3.2/9 and the index is 3. Clamping keeps each index between 0 and Size
		// minus 1.
		float u = (localPosition.x-0.5f) / (Size.x-1);
		float v = (localPosition.z-0.5f) / (Size.y-1);

		u = clamp ? Mathf.Clamp01(u) : u;
		v = clamp ? Mathf.Clamp01(v) : v;
		
		return new IntVector2
		{
			x = Mathf.RoundToInt((Size.x-1) * u),
			y = Mathf.RoundToInt((Size.y-1) * v)
		};
	}
	
	public Vector2 GetLocalMidPoint()
	{
		return Size * Scale/2f;
	}

	public Vector2 GetWorldMidPoint()
	{
		Vector2 mid = GetLocalMidPoint();
		Vector3 world = transform.TransformPoint(new Vector3(mid.x, 0, mid.y));
		return new Vector2(world.x, world.z);
	}
	
	public bool PointInGrid (Vector3 worldPosition)
	{
		Vector3 localPosition = transform.InverseTransformPoint(worldPosition);
		localPosition /= Scale;
		float u = localPosition.x / Size.x;
		float v = localPosition.z / Size.y;

		// The strict comparisons treat points exactly on the grid edge as outside.
		if (u > 0 && u < 1 && v > 0 && v < 1)
		{
			return true;
		}
		
		return false;
	}

	public bool PointInGrid (IntVector2 index)
	{

		return true;
	}
	
	
	public Vector3 GetWorldPoint (Vector3 worldPosition)
	{
		return GetWorldPoint (GetGridIndex (worldPosition, false));
	}
	
	/// <summary>
	/// Returns the cell centre, so index 3 with Scale 2 maps to local 7.
	/// </summary>
	public Vector3 GetWorldPoint (IntVector2 index)
	{
		Vector2 pos = new Vector2();
		pos.x = index.x + 0.5f;
		pos.y = index.y + 0.5f;

		pos *= Scale;
		return transform.TransformPoint(new Vector3(pos.x, 0, pos.y));
	}

	protected virtual void OnDrawGizmos()
	{
		Vector3 size = new Vector3();
		size.x = Scale;
		size.z = Scale;
		Gizmos.DrawWireCube(transform.position, size);
	}
}
}
