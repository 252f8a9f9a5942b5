/*
 * On enable, points the scene's ShopCamera, found once and cached, at a camera setting and target.
 */
using UnityEngine;
using System;

public class TutorialHubCamera : MonoBehaviour {

	public CameraSetting CameraSetting;
	public Transform Target;
	public bool ResetCameraToObject;
	public string UICameraName;

	protected ShopCamera _shopCamera;

	public void OnEnable()
	{
		if(_shopCamera == null)
		{
			_shopCamera = FindObjectOfType<ShopCamera>();
		}


		// When ResetCameraToObject is set, the setting comes from the UICamera whose object name
		// equals UICameraName, and nothing changes if none matches.
		if(ResetCameraToObject)
		{
			UICamera[] uiCams = FindObjectsOfType<UICamera>();
			UICamera currentCam = Array.Find(uiCams, a=>a.name == UICameraName);
			if(currentCam != null)
			{
				_shopCamera.SetCameraSettings(currentCam.CameraSetting, currentCam.Target);
			}

		}
		else if(_shopCamera != null)
		{
			_shopCamera.SetCameraSettings(this.CameraSetting, Target);
		}
	}
	
}
