/*
 * Shows a floating '+amount label' line whenever EventManager raises OnPickup; the line rises over
 * three seconds, then hides and snaps back. Each new pickup cancels the one on screen, so only the
 * latest message is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using WelbeVel;

public class PickupMessage : MonoBehaviour {

	public Text Message;

	RectTransform rect;
	float tweenHeight;
    float startY;

    Tween moveTween;
	
	void OnEnable () {
		EventManager.OnPickup += EventManager_OnPickup;
		rect = Message.GetComponent<RectTransform>();
        startY = rect.localPosition.y;
        // The rise distance is a tenth of the screen height using integer division, so 1080 and
        // 1085 both give 108.
        tweenHeight = Screen.height / 10;
		Message.gameObject.SetActive(false);

	}

	void OnDisable() {
		EventManager.OnPickup -= EventManager_OnPickup;
	}
	
	void EventManager_OnPickup(PickupType type, float amount) {
		TweenReset();
		// Types without a localized label, such as Speed, DamageIncrease and Missile, show their
		// enum name.
		string value = type.ToString();
		switch(type) {
			case PickupType.Repair:
				value = ScriptLocalization.Get("Special Powers/Repair Label");
				break;
			case PickupType.Speed:
				break;
			case PickupType.DamageIncrease:
				break;
			case PickupType.Gold:
				value = ScriptLocalization.Get("Daily Spins/Gold Reward");
				break;
			case PickupType.Cash:
				value = ScriptLocalization.Get("Daily Spins/Cash Reward");
				break;
			case PickupType.Airstrike:
				value = ScriptLocalization.Get("Special Powers/Airstrike Label");
				break;
			case PickupType.Torpedo:
				value = ScriptLocalization.Get("Special Powers/Torpedo Label");
				break;
			case PickupType.Missile:
				break;
		}
		Message.text = ("+" + amount + " " + value);
		
		Message.gameObject.SetActive(true);
		moveTween = rect.DOLocalMoveY(startY + tweenHeight, 3).OnComplete(TweenReset);
	    
	}

	/// <summary>
	/// Also serves as the tween's completion callback, so it leaves the message hidden and back at
	/// startY.
	/// </summary>
	void TweenReset() {
        if(moveTween != null) {
            moveTween.Kill();
        }
        Message.gameObject.SetActive(false);
        rect.localPosition = new Vector3(rect.localPosition.x, startY, 0);
    }
}
