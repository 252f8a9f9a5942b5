/*
 * Equipment reward card: SetItem casts the item to EquipmentTreasure and tints the Glow image with
 * that item's color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.MiniGames.Treasury
{
    public class EquipmentCardFx : Cardfx
    {
        [Header("Equipment")]
        public Image Glow;

        public override void SetItem(TreasureItem item)
        {
            EquipmentTreasure eq = (EquipmentTreasure)item;
            Glow.color = eq.GetColor();
        }
    }
}
