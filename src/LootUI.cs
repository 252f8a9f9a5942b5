/*
 * Holds references to one loot entry's icon, amount label and quest-requirement object.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class LootUI : MonoBehaviour {
    public Image Icon;
    public Text Amount;
    public GameObject QuestRequirement;
}
