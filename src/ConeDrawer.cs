/*
 * Each frame, including in edit mode, runs the Water update, then sends the inverse of Point's
 * local-to-world matrix to Material.
 */
using UnityEngine;
using WelbeVel.Water;

[ExecuteInEditMode]
public class ConeDrawer : Water
{
    public Transform Point;
	public Material Material;

	protected override void Update()
	{
		base.Update();

		if (Material != null) {
			Material.SetMatrix("_Transform", Point.localToWorldMatrix.inverse);
		}
	}
}
