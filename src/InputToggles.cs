/*
 * Each physics step, switches off any toggle that is on while no finger touches the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputToggles : MonoBehaviour
{
	public UnityEngine.UI.Toggle[] Toggles;


	void FixedUpdate () {
		
		foreach(var toggle in Toggles)
		{
			if(toggle == null) continue;
			if(toggle.isOn && Input.touchCount == 0)
			{
				toggle.isOn = false;
			}
		}
	}
}
