/*
 * Keeps the shown damage, health and speed totals and writes them to their Stat widgets. SetStats
 * overwrites the totals and SetStatsDelta adds to them; both redraw. The preview methods touch
 * only the preview texts and leave the totals alone. The second SetStats builds the totals from a
 * ship's upgrade minimums plus the stats of its equipped items.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Equipment;

public class EquipmentStats : MonoBehaviour
{
	public WelbeVel.Equipment.Stat Damage;

	public WelbeVel.Equipment.Stat Health;

	public WelbeVel.Equipment.Stat Reload;

	public WelbeVel.Equipment.Stat Speed;

	public WelbeVel.Equipment.Stat Handling;

	public WelbeVel.Equipment.Stat Crew;

	protected int _damage;

	protected int _health;

	protected int _speed;

	/// <summary>
	/// Set by SetPreview, so ResetPreview does nothing when no preview is shown.
	/// </summary>
	private bool active;

	private float baseReload;

	private float baseCrew;

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		baseCrew = 0f;
		baseReload = 0f;
	}

	public void SetStats(int _dam, int _hea, int _spe)
	{
		_damage = _dam;
		_health = _hea;
		_speed = _spe;
		Refresh();
	}

	public void SetStatsDelta(int _dam, int _hea, int _spe)
	{
		_damage += _dam;
		_health += _hea;
		_speed += _spe;
		Refresh();
	}

	public void SetPreview(int _dam, int _hea, int _spe)
	{
		Damage.SetPreviewText(_dam);
		Health.SetPreviewText(_hea);
		Speed.SetPreviewText(_spe);
		active = true;
	}

	/// <summary>
	/// A zero amount hides the text; 3 shows "+3" in green and -2 shows "-2" in red.
	/// </summary>
	private void SetPreviewText(Text text, float amount)
	{
		text.gameObject.SetActive((amount != 0f) ? true : false);
		if (amount == 0f)
		{
			return;
		}
		string label;
		if (amount > 0f)
		{
			label = "+" + amount;
			text.color = Color.green;
		}
		else
		{
			label = amount.ToString();
			text.color = Color.red;
		}
		text.text = label;
	}

	public void ResetPreview()
	{
		if (active)
		{
			Damage.ResetPreview();
			Health.ResetPreview();
			Speed.ResetPreview();
			active = false;
		}
	}

	protected virtual void Refresh()
	{
		Damage.SetMainText(_damage);
		Health.SetMainText(_health);
		Speed.SetMainText(_speed);
	}

	public void Show()
	{
		Damage.Show();
		Health.Show();
		Speed.Show();
	}

	public void Hide()
	{
		Damage.Hide();
		Health.Hide();
		Speed.Hide();
	}

	public void SetStats(PlayerShipData curShipData, ItemData[] equipment)
	{
		int num = curShipData.ShipMaxUpgrade.Length;
		GlobalStats globalStats = Singleton<Database>.Instance.GlobalStats;
		int[] array = new int[6];
		for (int i = 0; i < num; i++)
		{
			ShipUpgrade shipUpgrade = curShipData.ShipMaxUpgrade[i];
			// Index 4 is the slot count, not a stat, so it is skipped.
			if (i != 4)
			{
				array[i] = Mathf.RoundToInt(shipUpgrade.Min * ((float)globalStats.ShipStats[i].Value / 10f));
			}
		}
		// Crew base is the fixed BASE_CREW plus the ship's crew stat at index 3.
		baseCrew = EquipmentManager.BASE_CREW + array[3];
		num = equipment.Length;
		for (int i = 0; i < num; i++)
		{
			EquipmentData equipmentData = (EquipmentData)equipment[i];
			// Null or empty slots add nothing, and each item adds only the stat its type governs.
			if (equipmentData == null || equipmentData.IsEmpty)
			{
				continue;
			}
			switch (equipmentData.Type)
			{
			case EquipmentType.Cannon:
				array[0] += equipmentData.Damage;
				break;
			case EquipmentType.Sail:
				array[2] += equipmentData.Speed;
				break;
			case EquipmentType.Hull:
				array[1] += equipmentData.Health;
				break;
			}
		}
		SetStats(array[0], array[1], array[2]);
	}
}
