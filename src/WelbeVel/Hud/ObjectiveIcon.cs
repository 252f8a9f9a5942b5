/*
 * Drives a HUD marker for a world objective. It owns a screen icon cloned from a prefab, a
 * direction arrow and four text slots, of which at most one shows the distance. It joins
 * HudObjective on Start and OnEnable and leaves it on OnDisable and OnDestroy. Callers set
 * alignment, arrow angle and distance through the public setters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace WelbeVel.Hud {
	public class ObjectiveIcon : MonoBehaviour {
		public UnityEngine.UI.Image UIIconPrefab;
		protected UnityEngine.UI.Image _UIIcon;
		public UnityEngine.Vector2 ScreenOffset;
		public UnityEngine.UI.Text TextLeft;
		public UnityEngine.UI.Text TextRight;
		public UnityEngine.UI.Text TextTop;
		public UnityEngine.UI.Text TextBottem;
		public UnityEngine.UI.Image Arrow;
		public Single AngleOffset;
		public Single HideIconDistance = 20F;
		public ObjectiveIcon.HideType HideIcon;
		protected UnityEngine.UI.Text _currentText;
		public UnityEngine.UI.Image UIIcon {
			get {
				if (_UIIcon == null) {
					// The icon is created on first access as a child of this object and reused
					// after that.
					_UIIcon = Instantiate(UIIconPrefab, transform);
				}
				return _UIIcon;
			}
		}
		public void SetTextAlignment(Alignment textAlignment) {
			if (TextLeft != null) {
				// Each alignment shows the text on the opposite side: Right activates TextLeft and
				// Top activates TextBottem, while None hides all four.
				TextLeft.gameObject.SetActive(textAlignment == Alignment.Right);
			}
			if (TextRight != null) {
				TextRight.gameObject.SetActive(textAlignment == Alignment.Left);
			}
			if (TextTop != null) {
				TextTop.gameObject.SetActive(textAlignment == Alignment.Bottem);
			}
			if (TextBottem != null) {
				TextBottem.gameObject.SetActive(textAlignment == Alignment.Top);
			}
			// There is no case for None, so _currentText keeps whatever value it had before.
			switch (textAlignment) {
				case Alignment.Right:
					_currentText = TextLeft;
					break;
				case Alignment.Left:
					_currentText = TextRight;
					break;
				case Alignment.Bottem:
					_currentText = TextTop;
					break;
				case Alignment.Top:
					_currentText = TextBottem;
					break;
			}
		}
		public void SetArrowRotation(Single angle) {
			if (Arrow != null) {
				// Rotates about the Z axis; for example, angle 90 with AngleOffset -90 gives 0
				// degrees.
				Arrow.transform.rotation = Quaternion.Euler(new Vector3(0F, 0F, angle + AngleOffset));
			}
		}
		public void SetArrowActive(Boolean value) {
			if (Arrow != null) {
				Arrow.gameObject.SetActive(value);
			}
		}
		public void SetUnit(string unitType, Single distance) {
			if (_currentText != null) {
				// For example, distance 12.6 with unitType "m" gives "13 m".
				_currentText.text = Mathf.Round(distance).ToString() + " " + unitType;
			}
			switch (HideIcon) {
				case ObjectiveIcon.HideType.HideIcon:
					// The icon is shown only beyond HideIconDistance: with the default 20, a
					// distance of exactly 20 hides it.
					UIIcon.gameObject.SetActive(distance > HideIconDistance);
					break;
				case ObjectiveIcon.HideType.HideUnitText:
					if (_currentText != null) {
						_currentText.gameObject.SetActive(distance > HideIconDistance);
					}
					break;
			}
		}
		protected virtual void Start() {
			SetTextAlignment(Alignment.None);
			HudObjective.Instance.RegisterIcon(this);
		}
		protected virtual void OnEnable() {
			if (UIIcon != null) {
				UIIcon.gameObject.SetActive(true);
			}
			if (HudObjective.Instance != null) {
				HudObjective.Instance.RegisterIcon(this);
			}
		}
		protected virtual void OnDisable() {
			if (HudObjective.Instance != null) {
				HudObjective.Instance.RemoveIcon(this);
			}
		}
		protected virtual void OnDestroy() {
			if (HudObjective.Instance != null) {
				HudObjective.Instance.RemoveIcon(this);
			}
			if (UIIcon != null) {
				Destroy(UIIcon.gameObject);
			}
		}
		protected virtual void OnDrawGizmos() {
			Gizmos.DrawIcon(transform.position, "Icon_Objective.png", true);
		}
		/// <summary>
		/// Chooses what SetUnit hides when the objective is within HideIconDistance.
		/// </summary>
		public enum HideType : Int32 {
			None,
			HideIcon,
			HideUnitText
		}
	}
}
