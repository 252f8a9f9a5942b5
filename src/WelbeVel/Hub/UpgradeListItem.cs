/*
 * A list row for an upgrade that fills in name, description, effect text, icon and two column
 * titles, each setter skipping UI elements that are not assigned. The name and the last boost
 * array are kept so that OnLanguageChanged can localize them again; names are looked up under the
 * "Hub/" key prefix.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace WelbeVel.Hub
{
    public class UpgradeListItem : BuySelectListItem
    {
        [Header("Upgrade Item")]
        public Text NameText;
        public Text DescriptionText;
        public Text EffectText;
        public Image IconImage;
        [Header("Titles")]
        public Text Column1TitleText;
        public Text Column2TitleText;

        private string itemName;
        private Boost[] boost;
        /// <summary>
        /// Re-applies the stored name and boosts in the new language. Before SetName runs, itemName
        /// is null and the lookup key is just "Hub/".
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            NameText.text = I2.Loc.ScriptLocalization.Get("Hub/" + itemName);

            SetItemDescription(boost);
        }

        public void Column1Title(string value)
        {
            if (Column1TitleText)
            {
                Column1TitleText.text = value;
            }
        }
        public void Column2Title(string value)
        {
            if (Column2TitleText)
            {
                Column2TitleText.text = value;
            }
        }

        /// <summary>
        /// Stores the name only when NameText is assigned.
        /// </summary>
        public void SetName(string name)
        {
            if (NameText != null)
            {
                this.itemName = name;
                NameText.text = I2.Loc.ScriptLocalization.Get("Hub/" + itemName);
            }
        }
        public void SetDescription(string description)
        {
            if (DescriptionText != null)
            {
                DescriptionText.text = description;
            }
        }
        /// <summary>
        /// Builds one line for each nonzero boost: the localized "Header/" type label, then the
        /// value scaled by the global sails strength and rounded. For example, value 0.5 with
        /// strength 40 gives ": + 20". Boosts are stored only when EffectText exists and the array
        /// is not null.
        /// </summary>
        public void SetItemDescription(Boost[] _boost)
        {
            if (EffectText == null || _boost == null)
            {
                return;
            }
            this.boost = _boost;

            string sb = string.Empty;
            foreach (var item in _boost)
            {
                if (item.Value != 0)
                {
                    sb += I2.Loc.ScriptLocalization.Get("Header/" + item.Type.ToString()) + ": + " + Mathf.RoundToInt(item.Value * Singleton<Database>.Instance.GlobalStats.SailsUpgradeStrength) + "\n";
                }
            }

            EffectText.text = sb;
        }
        /// <summary>
        /// Sets the raw text without storing boosts, so a later language change shows the last
        /// boost array again instead of this string.
        /// </summary>
        public void SetItemDescription(string value)
        {
            if (EffectText != null)
            {
                EffectText.text = value;
            }
        }
        /// <summary>
        /// A null sprite leaves the current icon in place.
        /// </summary>
        public void SetIcon(Sprite sprite)
        {
            if (IconImage != null && sprite != null)
            {
                IconImage.sprite = sprite;
            }
        }
    }
}
