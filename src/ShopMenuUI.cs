/*
 * Hides this panel's GameObject when its close button handler is called.
 */
using UnityEngine;

	public class ShopMenuUI : MonoBehaviour 
	{
		public void OnCloseButton()
		{
			gameObject.SetActive(false);
		}
	}
