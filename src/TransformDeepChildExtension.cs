/*
 * Searches a transform's hierarchy for a named object. Direct children are checked first, then
 * each child's subtree depth first, and the first match or null is returned.
 */
using UnityEngine;

public static class TransformDeepChildExtension {
	public static Transform FindDeepChild(this Transform aParent, string aName)
	{
		Transform result = aParent.Find(aName); 
		if (result != null) return result;
		foreach(Transform child in aParent)
		{
			result = child.FindDeepChild(aName);
			if (result != null) return result;
		}
		return null;
	}
}
