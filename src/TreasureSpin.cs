using UnityEngine;
using WelbeVel;
using DG.Tweening;

/// <summary>
/// Handles spinning of ship component and treasure header in menu.
/// </summary>
public class TreasureSpin : MonoBehaviour 
{
	[SerializeField]
	private Transform rotationPivot;
	[SerializeField]
	private Treasure[] Treasures;
	[SerializeField]
	private DOTweenAnimation[] SpinTweens;
	[SerializeField]
	private TouchPanelUniform touchPanel;
	
	/// <summary>
	/// The rotation factor.
	/// </summary>
	[SerializeField]
	private float rotationFactor = 1000f;

	/// <summary>
	/// The max speed of rotation.
	/// </summary>
	[SerializeField]
	private float maxRotationSpeed = 1f;

	private bool tweenComplete = false;

	private bool doSpin;

	private bool ignoreTween = false;

	/// <summary>
	/// In locked mode the pivot can swing at most 80 degrees either side.
	/// </summary>
	private float maxAngleLocked = 80f;

	/// <summary>
	/// The negative factor makes locked swings run opposite to the drag direction.
	/// </summary>
	private float lockedRotationFactor = -5000f;
	
	[System.Serializable]
	private class Treasure
	{
		public TreasureID TreasureID;
		public GameObject TreasureObject;
		public bool DoSpin = true;
	}

	void Awake ()
	{
		tweenComplete = false;
		doSpin = true;
		for (int i = 0; i < Treasures.Length; i++)
		{
			// Only the current treasure is shown; spin tweens are frozen if it spins, so touch
			// control takes over.
			if (Treasures[i].TreasureID == PlayerData.CurrentTreasureID)
			{
				if (Treasures[i].TreasureObject != null)
				{
					Treasures[i].TreasureObject.SetActive(true);
				}

				for (int j = 0; j < SpinTweens.Length; j++)
				{
					if (Treasures[i].DoSpin)
					{
						SpinTweens[j].DORewind();
						SpinTweens[j].DOPause();
						SpinTweens[j].enabled = false;
					}
				}

				// A non-spinning treasure needs no intro tween, so input is accepted at once.
				tweenComplete = !Treasures[i].DoSpin;
				doSpin = Treasures[i].DoSpin;
			}
			else if (Treasures[i].TreasureObject != null)
			{
				Treasures[i].TreasureObject.SetActive(false);
			}
		}
	}

	public void SetTreasure(TreasureID treasureID)
	{
		// After a manual switch, Update no longer waits for any tween to complete.
		ignoreTween = true;

		doSpin = true;
		ResetRotation();

		// Rewind all spin tweens
		for (int i = 0; i < SpinTweens.Length; i++)
		{
			SpinTweens[i].DORewind();
			SpinTweens[i].DOPause();
			SpinTweens[i].enabled = false;
		}

		// Determine to spin or not to spin and enable all objects that match treasure ID
		for (int i = 0; i < Treasures.Length; i++)
		{
			if (Treasures[i].TreasureID == treasureID)
			{
				if (Treasures[i].TreasureObject != null)
				{
					Treasures[i].TreasureObject.SetActive(true);
				}
				doSpin = Treasures[i].DoSpin;
			}
			else if (Treasures[i].TreasureObject != null)
			{
				Treasures[i].TreasureObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// When the current tween is complete.
	/// </summary>
	public void TweenComplete()
	{
		tweenComplete = true;
	}
	
	public void ResetRotation()
	{
		rotationPivot.localEulerAngles = new Vector3(0, 0, 0);
		touchPanel.ResetForce();
	}	


	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () 
	{
		// Input is ignored until the intro tween finishes, unless a treasure has been set
		// manually.
		if ((!tweenComplete && !ignoreTween) || touchPanel == null)
		{
			return;
		}

		if (doSpin)
		{
			// Calculate the rotation speed
			float turn = Mathf.Clamp(touchPanel.Force.x * touchPanel.Force.x * Mathf.Sign(touchPanel.Force.x) * rotationFactor, -maxRotationSpeed, maxRotationSpeed);
			
			// Rotate 
			rotationPivot.localEulerAngles = new Vector3(0, rotationPivot.localEulerAngles.y + turn, 0);
		}
		else 
		{
			// Overwrite the angle directly by the touchpanel input with a clamp.
			rotationPivot.localEulerAngles = new Vector3(0, Mathf.Clamp(touchPanel.Force.x * lockedRotationFactor, -maxAngleLocked, maxAngleLocked), 0);
		}
	}

}
