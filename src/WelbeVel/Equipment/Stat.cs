/*
 * One stat line in the UI: a main value text, a container shown whenever a value is set, and a
 * signed, colored preview text that Show and Hide toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Equipment
{
	[Serializable]
	public class Stat
	{
		public GameObject Container;

		public Text MainText;

		public Text Preview;

		private float _curAmount;

		private float _previewAmount;

		private GameObject prevgo;

		private GameObject PreviewGO
		{
			get
			{
				// Caches the preview's GameObject on first use.
				if (prevgo == null)
				{
					prevgo = Preview.gameObject;
				}
				return prevgo;
			}
		}

		public void SetMainText(float amount)
		{
			SetMainText(amount.ToString());
			_curAmount = amount;
		}

		public void SetMainText(string text)
		{
			MainText.text = text;
			if (Container != null)
			{
				Container.SetActive(value: true);
			}
		}

		/// <summary>
		/// A zero amount hides the preview and keeps the last stored amount. Otherwise 4 shows "
		/// +4" in green and -4 shows " -4" in red, and flip swaps the two colors.
		/// </summary>
		public void SetPreviewText(float amount, bool flip = false)
		{
			PreviewGO.SetActive((amount != 0f) ? true : false);
			if (!(amount == 0f))
			{
				_previewAmount = amount;
				string text;
				if (amount > 0f)
				{
					text = " +" + amount;
					Preview.color = ((!flip) ? Color.green : Color.red);
				}
				else
				{
					text = " " + amount;
					Preview.color = ((!flip) ? Color.red : Color.green);
				}
				Preview.text = text;
			}
		}

		public void ResetPreview()
		{
			PreviewGO.SetActive(value: false);
			_previewAmount = 0f;
		}

		public void Show()
		{
			// The preview is shown again only while it still holds a nonzero amount.
			if (_previewAmount != 0f)
			{
				PreviewGO.SetActive(value: true);
			}
		}

		public void Hide()
		{
			PreviewGO.SetActive(value: false);
		}

		public void SetColorValue(int curValue, int otherValue)
		{
			MainText.color = GetColor(curValue, otherValue);
		}

		public void ResetColor()
		{
			MainText.color = GetColor(0, 0);
		}

		/// <summary>
		/// Green when the first value is larger, white when the two are equal, red when it is
		/// smaller; ResetColor passes 0 and 0 to get white.
		/// </summary>
		private Color GetColor(int value1, int value2)
		{
			if (value1 > value2)
			{
				return new Color(0.13f, 0.85f, 0.13f);
			}
			if (value1 == value2)
			{
				return new Color(1f, 1f, 1f);
			}
			return new Color(0.85f, 0.13f, 0.13f);
		}
	}
}
