using UnityEngine;
using DG.Tweening;

/// <summary>
/// Handles forward and backwards tweening of header transform.
/// </summary>
public class TweenHeader : MonoBehaviour 
{
	private DOTweenAnimation tween;

	private bool toggle = false;
	
	void Awake ()
	{
		tween = GetComponent<DOTweenAnimation>();
	}

	public bool ToggleHeader()
	{
		// Each call flips direction, and the return value tells the caller the new state.
		toggle = !toggle;

		if (toggle)
		{
			tween.DOPlayForward();
		}
		else
		{
			tween.DOPlayBackwards();
		}

		return toggle;
	}
}
