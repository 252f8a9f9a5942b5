using UnityEngine;
using WelbeVel.Equipment;

public class EquipmentSlot : ItemSlot
{
	[SerializeField]
	public GameObject GreenArrow;

	[SerializeField]
	public GameObject RedArrow;

	[SerializeField]
	public GameObject Equal;

	private CanvasGroup canvasGroup;

	protected override void Awake()
	{
		base.Awake();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public override void UpdateItem(ItemData item)
	{
		base.UpdateItem(item);
	}

	/// <summary>
	/// Compares by GetValue: the green arrow means item is worth more than the current slot item,
	/// the red arrow less. An empty slot makes the difference -1, showing green.
	/// </summary>
	public override void SetComparison(bool state, ItemData item)
	{
		if (!state)
		{
			GreenArrow.SetActive(value: false);
			Equal.SetActive(value: false);
			RedArrow.SetActive(value: false);
			return;
		}
		int valueDifference = -1;
		if (CurItem != null)
		{
			EquipmentData comparedEquipment = (EquipmentData)item;
			EquipmentData currentEquipment = (EquipmentData)CurItem;
			valueDifference = currentEquipment.GetValue() - comparedEquipment.GetValue();
		}
		GreenArrow.SetActive((valueDifference < 0) ? true : false);
		Equal.SetActive((valueDifference == 0) ? true : false);
		RedArrow.SetActive((valueDifference > 0) ? true : false);
	}

	public override void TogglePreview(bool state, bool active)
	{
		base.TogglePreview(state, active);
		// Slots in preview state are marked incompatible and drawn half transparent.
		isCompatible = !state;
		base.gameObject.SetActive(active);
		canvasGroup.alpha = (state ? 0.5f : 1f);
	}
}
