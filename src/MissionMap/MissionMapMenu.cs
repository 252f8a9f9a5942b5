/*
 * Base for mission map pop-up menus: opening shows MenuRoot and raises the OpenMenu event, while
 * both answers only hide MenuRoot, so subclasses override them to do more.
 */
using UnityEngine;

namespace MissionMap
{
	public class MissionMapMenu : MonoBehaviour
	{
		public GameObject MenuRoot;

	    public virtual void OnMenuYes()
		{
			MenuRoot.SetActive( false );
		}

		public virtual void OnMenuNo()
		{
			MenuRoot.SetActive( false );
		}
	    protected virtual void OnOpenMenu(Transform item)
	    {
	        MenuRoot.SetActive( true );
            MissionMapEvents.OpenMenu();
	    }

	    protected virtual void OnOpenMenu()
	    {
	        MenuRoot.SetActive( true );
            MissionMapEvents.OpenMenu();
	    }
	}

}
