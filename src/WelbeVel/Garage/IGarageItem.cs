/*
 * Internal contract for garage entries, told when they are selected, along with an index, or
 * deselected.
 */
using UnityEngine;

namespace WelbeVel.Garage
{
	internal interface IGarageItem
	{
		void OnSelect(bool select, int index);

		void OnDeselect();

	}
}
