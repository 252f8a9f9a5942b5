using UnityEngine;

namespace WelbeVel.UI
{
	public class WorldUIObject : MonoBehaviour, IWorldUIObject
	{
		[SerializeField]
		protected GameObject _UIPrefab;
		public GameObject UIPrefab { get { return _UIPrefab; } }

		protected Transform _transform;
		public Transform ObjTransform { get { return _transform; } }
		
		// registers the object with widget drawer
		protected void Awake()
		{
			_transform = transform;
			WorldItemsUIDrawer.Instance.RegisterItem(this);
		}

		// enables the UI object with the drawer
		protected virtual void OnEnable()
		{
			WorldItemsUIDrawer.Instance.EnableItem(this, true);
		}

		// disables the UI object with the drawer
		protected virtual void OnDisable()
		{
			if(WorldItemsUIDrawer.Instance != null)
			{
				WorldItemsUIDrawer.Instance.EnableItem(this, false);
			}
		}

		private void OnDestroy()
		{
			Destroy();
		}

		// removes object from the drawer
		protected virtual void Destroy()
		{
			if(WorldItemsUIDrawer.Instance != null)
				WorldItemsUIDrawer.Instance.RemoveItem(this);
		}
	}
}
