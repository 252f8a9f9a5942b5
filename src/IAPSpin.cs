/*
 * Spins rotationPivot about its Y axis whenever the touch panel reports a drag.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel;

public class IAPSpin : MonoBehaviour {

	[SerializeField]
	private Transform rotationPivot;
	[SerializeField]
	private TouchPanelUniform touchPanel;
	
	private bool tweenComplete;
	private bool doSpin;
	[SerializeField]
	private float rotationFactor = 1000.0f;
	[SerializeField]
	private float maxRotationSpeed = 1.0f;

	private float maxAngleLocked = 80.0f;
	private float lockedRotationFactor = -5000;
	private void Awake() {

        tweenComplete = false;
        doSpin = true;

		touchPanel.OnDragChanged.AddListener(OnDrag);
	}

	public void ResetRotation() {
		rotationPivot.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        touchPanel.ResetForce();
	}

	public void OnDrag(Vector2 value) {
		// Squares the drag's x with its sign kept, scales it by rotationFactor and clamps it. With
		// the defaults, x = 0.02 gives 0.4 degrees, and x = 0.05 gives 2.5, clamped to 1.
		float spinAngle = Mathf.Clamp(value.x*value.x*Mathf.Sign(value.x)*rotationFactor, -maxRotationSpeed, maxRotationSpeed);
		rotationPivot.localEulerAngles = new Vector3(0.0f, rotationPivot.localEulerAngles.y+spinAngle, 0.0f);
	}
}
