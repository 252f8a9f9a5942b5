/*
 * When its menu opens, applies this object's camera setting and target to the scene's ShopCamera,
 * found once and cached, if one exists.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;

public class UICamera : MonoBehaviour, IMenuOpen 
{
	public CameraSetting CameraSetting;
	public Transform Target;

	protected ShopCamera _shopCamera;

	public void MenuOpen()
	{
		if(_shopCamera == null)
		{
			_shopCamera = FindObjectOfType<ShopCamera>();
		}

		if(_shopCamera != null)
		{
			_shopCamera.SetCameraSettings(this.CameraSetting, Target);
		}
	}
	
}
