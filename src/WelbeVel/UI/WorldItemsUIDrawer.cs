/*
 * Pairs each registered world object with a UI instance parented here. Every LateUpdate moves each
 * instance to its object's position projected through MainCamera. Instances are hidden when
 * disabled or when their object is behind the camera. Visible instances are reordered so that
 * nearer objects draw on top.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace WelbeVel.UI
{
	// 'Bundles' UI to its rightful place, respecting depth (order toward camera)
public class WorldItemsUIDrawer : MonoBehaviour 
{
	public static WorldItemsUIDrawer _instance;
	public static WorldItemsUIDrawer Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<WorldItemsUIDrawer>();
			}
			return _instance;
		}
	}
	protected List<UIObject> _UIObjects = new List<UIObject>();

	
	public Camera HudCamera;
	public Camera MainCamera;
	
	protected Canvas _canvas;
	
	protected class UIObject
	{
		public IWorldUIObject WorldUIObject;
		public RectTransform UIRect;
		public float dist;
		public bool isEnabled = true;
	}
	
	protected virtual void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		
		_canvas = GetComponentInParent<Canvas>();
	}
	
	public void RegisterItem(IWorldUIObject worldUIObject)
	{
		UIObject _uiObject = new UIObject();
		_uiObject.WorldUIObject = worldUIObject;
		
		_uiObject.UIRect = Instantiate(worldUIObject.UIPrefab, transform).transform as RectTransform;

		// A prefab whose root has no RectTransform yields null here, and the item is then not
		// tracked.
		if (_uiObject.UIRect == null)
		{
			return;
		}

		_uiObject.UIRect.localScale = Vector3.one;
		_uiObject.UIRect.rotation = Quaternion.identity;
		_uiObject.UIRect.anchoredPosition = Vector2.zero;
		_uiObject.UIRect.gameObject.SetActive(false);
		
		IWorldUITarget worldUITarget = _uiObject.UIRect.GetComponent<IWorldUITarget>();
		if(worldUITarget != null)
		{
			worldUITarget.Target = worldUIObject.ObjTransform;
		}
		
		_UIObjects.Add(_uiObject);
	}
	
	public void EnableItem(IWorldUIObject worldUIObject, bool value)
	{
		UIObject _uiObject = _UIObjects.Find(a=>a.WorldUIObject == worldUIObject);
		if(_uiObject != null)
		{
			_uiObject.isEnabled = value;
			_uiObject.UIRect.gameObject.SetActive(value);
		}
	}
	
	public void RemoveItem(IWorldUIObject worldUIObject)
	{
		int index = _UIObjects.FindIndex(a=>a.WorldUIObject == worldUIObject);
		if(index != -1)
		{
			if(_UIObjects[index].UIRect != null)
			{
				Destroy(_UIObjects[index].UIRect.gameObject);
			}
			_UIObjects.RemoveAt(index);
		}
	}
	
	protected virtual void LateUpdate()
	{
		for(int i = 0; i < _UIObjects.Count; i++)
		{
			UIObject _uiObject = _UIObjects[i];
			if(_uiObject == null || _uiObject.UIRect == null || _uiObject.WorldUIObject == null)
			{
				// Entries whose UI or world object is gone are dropped, and i steps back so the
				// next entry is not skipped.
				_UIObjects.RemoveAt(i);
				i--;
				continue;
			}
			
			Vector3 pos = MainCamera.WorldToViewportPoint(_uiObject.WorldUIObject.ObjTransform.position);
			
			// Using the canvas plane distance as depth places the UI on the canvas when converted
			// through HudCamera; without HudCamera a screen point is used.
			pos.z = _canvas.planeDistance;
			
			Vector3 dir = (MainCamera.transform.position - _uiObject.WorldUIObject.ObjTransform.position);
			// dir points from the object to the camera, so a negative dot product with the
			// camera's forward means the object is in front.
			if(_uiObject.isEnabled && Vector3.Dot(dir, (MainCamera.transform.rotation * Vector3.forward)) < 0)
			{
				_uiObject.dist = dir.sqrMagnitude;
				_uiObject.UIRect.position = HudCamera == null ? MainCamera.ViewportToScreenPoint(pos) : HudCamera.ViewportToWorldPoint(pos);
				_uiObject.UIRect.gameObject.SetActive(true);
			}
			else
			{
				_uiObject.UIRect.gameObject.SetActive(false);
			}
		}
		
		int index = 0;
		// The farthest item gets sibling index 0 and is drawn first, and hidden items keep their
		// last distance.
		var order = _UIObjects.OrderByDescending(x => x.dist);
		foreach(UIObject uiObject in order)
		{
			uiObject.UIRect.SetSiblingIndex(index);
			index ++;
		}
	}
}
}
