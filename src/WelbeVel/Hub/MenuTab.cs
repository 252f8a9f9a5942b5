/*
 * An abstract ScriptableObject base for hub menu tabs. Its menu data is hidden from the inspector,
 * and by default each MenuPrefab read creates a new empty GameObject.
 */
using System;
using UnityEngine;

namespace WelbeVel.Hub
{
	[Serializable]
	public abstract class MenuTab : ScriptableObject
	{
		[HideInInspector]
		public MenuBaseData MenuBaseData;

		public virtual GameObject MenuPrefab
		{
			get
			{
				return new GameObject();
			}
		}
	}
}
