/*
 * Button handler that logs an Endless game-mode event and asks LoadInScenes to load endless mode;
 * RequireComponent ensures the UIButton that Awake looks up is present.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Analytics;

[RequireComponent(typeof(UIButton))]
public class PlayEndless : MonoBehaviour {

	protected UIButton UIButton;

	protected virtual void Awake() {
		UIButton = GetComponent<UIButton>();
		UIButton.onClick.AddListener(OnClick);
	}

	protected virtual void OnClick() {
		AnalyticsManager.CreateEvent("GameModes", "Endless");
		Singleton<LoadInScenes>.Instance.LoadEndless();
	}

}
