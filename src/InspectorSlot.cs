/*
 * Shows one equipment item's tier, level, experience bar and the one stat that matches its type,
 * and previews what combining another item into it would give. UpdateItem stores the item in data
 * and picks curType and curStat. SetComparison, SetCompareColors and ResetColors all read that
 * state, so UpdateItem must run first for previews and colours to match the shown item.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Equipment;

public class InspectorSlot : ItemSlot
{
    [Header("Equipment")]
    public Text Tier;
    public Stat Damage;
    public Stat Health;
    public Stat Speed;
    public Stat Crew;
    public Stat Slots;
    public GameObject CombineSelected;
    public Image ExperienceBar;
    public Text LevelPreview;
    public Image ExperiencePreview;
    public RectTransform layoutGroup;
    /// <summary>
    /// Indexed directly by tier, so a tier must lie from 0 to 10; tier 3 gives "III".
    /// </summary>
    private string[] RomanNumerals = new string[] {"0","I","II","III","IV","V","VI","VII","VIII","IX","X"};

    private EquipmentData data;
    private EquipmentType curType;
    private Stat curStat;

    protected override void Awake()
    {
        base.Awake();

        // Skips Reset when UpdateItem already assigned an item before Awake ran, so that item
        // stays visible.
        if (data != null)
            return;

        Reset();
    }

    public override void UpdateItem(ItemData item)
    {
        base.UpdateItem(item);

        bool hasData = item != null && !item.IsEmpty;
        if (!hasData) data = null;
        else data = (EquipmentData) item;

        // Hides the stat shown for the previous item; when the new item is empty, curStat keeps
        // that old reference, already hidden.
        if (curStat != null)
            curStat.Container.SetActive(false);

        if (hasData)
        {
            Tier.text = I2.Loc.ScriptLocalization.Get("General/Tier").ToUpper() + " " + ToRoman(data.Tier);
            Level.text = "LVL " + data.Level.ToString();
            // Multiplying by 1f makes the division floating point, so 30 experience against a 120
            // upgrade cost fills a quarter of the bar instead of none.
            ExperienceBar.fillAmount = data.Experience * 1f / data.CurrentUpgradeValue();

            curType = data.Type;
            int value = data.GetStats(data.Level);

            // Only Cannon, Sail and Hull pick a stat; any other type shows no stat.
            switch (curType)
            {
                case EquipmentType.Cannon:
                    curStat = Damage;
                    break;
                case EquipmentType.Sail:
                    curStat = Speed;
                    break;
                case EquipmentType.Hull:
                    curStat = Health;
                    break;
                default:
                    curStat = null;
                    break;
            }

            if (curStat != null) curStat.SetMainText(value);
        }

        Tier.gameObject.SetActive(hasData);
        Level.gameObject.SetActive(hasData);
        ExperienceBar.gameObject.SetActive(hasData);
    }

    public override void SetComparison(bool state, ItemData item)
    {
        LevelPreview.gameObject.SetActive(false);

        // Turning the comparison off restores the bar to the item's real experience and clears the
        // stat preview and the combine marker.
        if (!state)
        {
            ExperiencePreview.gameObject.SetActive(false);
            if (data != null) ExperienceBar.fillAmount = data.Experience * 1f / data.CurrentUpgradeValue();
            if (curStat != null) curStat.ResetPreview();
            if (CombineSelected != null) CombineSelected.SetActive(false);
            return;
        }

        ExperiencePreview.gameObject.SetActive(true);

        if (data != null)
        {
            int foundLevel;
            int foundPartialXP;
            // Runs the other item's value through the upgrade simulation, which returns the level
            // reached and the experience left over within that level.
            data.PreviewUpgrade(item.GetValue(), out foundLevel, out foundPartialXP);

            // Example: level 2 reaching level 4 shows "+2"; a value too small to level up gives 0
            // and hides the label.
            int levelDelta = foundLevel - data.Level;
            if (levelDelta > 0)
            {
                LevelPreview.gameObject.SetActive(true);
                LevelPreview.text = "+" + levelDelta;
            }
            else
            {
                LevelPreview.gameObject.SetActive(false);
            }

            // After a level-up the current bar is emptied, because the leftover experience belongs
            // to the new level and only the preview bar shows it.
            if (foundLevel > data.Level)
                ExperienceBar.fillAmount = 0;
            else
                ExperienceBar.fillAmount = data.Experience * 1f / data.CurrentUpgradeValue();

            // Measured against the cost of the reached level, not the current one, so 50 leftover
            // experience toward a 200 cost fills a quarter.
            ExperiencePreview.fillAmount = foundPartialXP * 1f / data.CurrentUpgradeValue(foundLevel);

            if (levelDelta > 0)
            {
                int deltaStats = data.GetDeltaStats(foundLevel);
                if (curStat != null) curStat.SetPreviewText(deltaStats);
                // Recalculates the layout at once so the changed preview text is laid out in this
                // frame.
                if (layoutGroup != null) LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup);
            }
        }

        if (CombineSelected != null) CombineSelected.SetActive(true);
    }

    /// <summary>
    /// Colours the matching stat by comparing this item's value with otherData's. It reads data, so
    /// it needs an item set by UpdateItem, and any other type changes nothing.
    /// </summary>
    public void SetCompareColors(EquipmentData otherData)
    {
        switch (curType)
        {
            case EquipmentType.Cannon:
                Damage.SetColorValue(data.Damage, otherData.Damage);
                break;
            case EquipmentType.Sail:
                Speed.SetColorValue(data.Speed, otherData.Speed);
                break;
            case EquipmentType.Hull:
                Health.SetColorValue(data.Health, otherData.Health);
                break;
        }
    }

    public void ResetColors()
    {
        switch (curType)
        {
            case EquipmentType.Cannon:
                Damage.ResetColor();
                break;
            case EquipmentType.Sail:
                Speed.ResetColor();
                break;
            case EquipmentType.Hull:
                Health.ResetColor();
                break;
        }
    }

    public override void Reset()
    {
        base.Reset();

        Tier.gameObject.SetActive(false);
        Level.gameObject.SetActive(false);
        ExperienceBar.gameObject.SetActive(false);

        if (LevelPreview != null) LevelPreview.gameObject.SetActive(false);
        if (ExperiencePreview != null) ExperiencePreview.gameObject.SetActive(false);
        if (curStat != null) curStat.Container.SetActive(false);
    }

    private string ToRoman(int amount)
    {
        return RomanNumerals[amount];
    }
}
