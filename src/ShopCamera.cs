/*
 * Orbits a shop camera around a target transform, sitting Distance back along a rotation taken
 * from the target plus an offset. SetCameraSettings and UpdateCameraSettings record a starting
 * pose and restart two 0-to-1 tweens; each frame Update blends from that pose to the target's pose
 * by one tween's value and eases Distance toward the setting's distance by the other's. With touch
 * input on, horizontal drag spins the target around its y axis. CameraSetting holds the parameters
 * of one view.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.UI;
using DG.Tweening;

[System.Serializable]
public class CameraSetting {
	public float Distance;
	public float DurationOffset;
	public float DurationDistance;
	public bool UseTouchInput = true;
	
	public Vector3 RotationOffset;
	public Vector3 PositionOffset;
	
	public bool ResetCameraTargetSwitch;
	
	[Space]
	public bool IgnorePitch;
	public bool IgnoreYaw;
	public bool IgnoreRoll;
	
	public Ease Ease = Ease.InOutQuint;
}

public class ShopCamera : MonoBehaviour {
	
	public Transform Target;
	public CameraTouchPanel TouchPanel;
	
	public CameraSetting CurrentCameraSettings;
	
	public float Distance;
	
	protected Vector3 _oldTargetPosition;
	protected Quaternion _oldTargetRotation;
	
	protected Vector3 _currentTargetPosition;
	protected float _currentOffset;
	/// <summary>
	/// Slot 0 drives _currentOffset, the pose blend; slot 1 drives _currentDuration, the distance
	/// lerp factor.
	/// </summary>
	protected Tweener[] _tweens = new Tweener[2];
	
	protected float _currentDuration = 1.0f;
	protected Quaternion _currentRotation = Quaternion.identity;
	
	public void SetCameraSettings(CameraSetting cameraSetting, Transform target)
	{
		CurrentCameraSettings = cameraSetting;
		
		KillAllTweens();

		_tweens[0] = DOVirtual.Float(0,1,cameraSetting.DurationOffset, (offset) => {
			
			_currentOffset = offset;
			
		}).SetEase(cameraSetting.Ease).SetUpdate(true);
		
		_tweens[1] = DOVirtual.Float(0,1,cameraSetting.DurationDistance, (duration) => {
			
			_currentDuration = duration;
			
		}).SetEase(cameraSetting.Ease).SetUpdate(true);
		
		// Clears the target's local rotation, undoing any spin left from earlier dragging.
		if (target != null && cameraSetting.ResetCameraTargetSwitch)
		{
			target.localRotation = Quaternion.identity;
		}

		if (target != null && Target == null)
		{
			// Seeds the current rotation from the new target only when no target was set before.
			_currentRotation = target.rotation * Quaternion.Euler(cameraSetting.RotationOffset);
			_currentTargetPosition = target.position + (_currentRotation * Vector3.back * Distance);
			
			_oldTargetRotation = _currentRotation;
			_oldTargetPosition = target.position;
		}
			
		// Switching from an existing target blends from the last pose Update computed; otherwise
		// from the camera itself, taking as pivot the point Distance in front of it, so the move
		// starts where the camera stands.
		if (Target != null)
		{
			_oldTargetRotation = _currentRotation;
			_oldTargetPosition = _currentTargetPosition;
			
		} else {
			
			_oldTargetRotation = transform.rotation;
			_oldTargetPosition = transform.position - (transform.rotation * Vector3.back * Distance);
		}
		
		// Assigned last because the branches above test the previous target.
		Target = target;
	}
	
	public void UpdateCameraSettings(CameraSetting cameraSetting)
	{
		CurrentCameraSettings = cameraSetting;
		
		KillAllTweens();

		_tweens[0] = DOVirtual.Float(0,1,cameraSetting.DurationOffset, (offset) => {
			
			_currentOffset = offset;
			
		}).SetEase(cameraSetting.Ease).SetUpdate(true);
		
		_tweens[1] = DOVirtual.Float(0,1,cameraSetting.DurationDistance, (duration) => {
			
			_currentDuration = duration;
			
		}).SetEase(cameraSetting.Ease).SetUpdate(true);
		
		// The target is kept and the blend restarts from the current pose, so a settings change
		// glides instead of jumping.
		if (Target != null)
		{
			_oldTargetRotation = _currentRotation;
			_oldTargetPosition = _currentTargetPosition;
		}
	}
	
	
	void Update()
	{
		if (Target != null && TouchPanel != null && CurrentCameraSettings != null)
		{
			if (CurrentCameraSettings.UseTouchInput) {
				
				Vector3 eulerAngles = Target.eulerAngles;
				
				// Each frame's horizontal drag force is added straight to the target's yaw.
				eulerAngles.y += TouchPanel.DragForce.x;
				
				Target.rotation = Quaternion.Euler(eulerAngles);
			}
			
			Vector3 positionOfTarget = GetTargetPosition();
			
			// At blend 0 the pivot is the saved old position and at 1 it follows the target fully.
			_currentTargetPosition = Vector3.Lerp(_oldTargetPosition, GetTargetPosition(), _currentOffset);
			// Lerps from the distance already moved, so it closes in faster than linear; e.g. from
			// 10 toward 6 at factor 0.5 gives 8 this frame, and factor 1 lands on 6.
			Distance = Mathf.Lerp(Distance, CurrentCameraSettings.Distance, _currentDuration);

			_currentRotation = Quaternion.Slerp(_oldTargetRotation, GetTargetRotation() * Quaternion.Euler(CurrentCameraSettings.RotationOffset), _currentOffset);
			
			// Placed Distance behind the pivot along the current rotation, so the camera faces the
			// pivot.
			transform.position = _currentTargetPosition + (_currentRotation * Vector3.back * Distance);
			transform.rotation = _currentRotation;
		}
	}

	protected Vector3 GetTargetPosition()
	{
		if (Target != null) {
			
			return Target.position + CurrentCameraSettings.PositionOffset;
			
		}
		
		return Vector3.zero;
	}
	
	protected Quaternion GetTargetRotation()
	{
		if (Target != null)
		{
			// Ignore flags zero the matching Euler angles; with pitch and roll ignored only the
			// yaw remains, so the camera follows the spin but not tilt.
			if (CurrentCameraSettings.IgnorePitch || CurrentCameraSettings.IgnoreYaw || CurrentCameraSettings.IgnoreRoll)
			{
				Vector3 targetRotation = Target.eulerAngles;
				
				targetRotation.x = CurrentCameraSettings.IgnorePitch ? 0 : targetRotation.x;
				targetRotation.y = CurrentCameraSettings.IgnoreYaw ? 0 : targetRotation.y;
				targetRotation.z = CurrentCameraSettings.IgnoreRoll ? 0 : targetRotation.z;
				
				return Quaternion.Euler(targetRotation);
				
			} else {
				
				return Target.rotation;
			}
		}
			
		return Quaternion.identity;
	}

	protected void KillAllTweens()
	{
		foreach (Tweener tween in _tweens) 
		{
		    if (tween != null)
			{
				tween.Kill();
			}
		}	
	}
}
