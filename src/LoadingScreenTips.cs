/*
 * Picks loading-screen tips at random and redraws any pick that equals lastTip. OnEnable shows a
 * localized tip by building a key from the chosen index. The static GetTip returns the English
 * text from Tips and stores its index in lastTip, which all instances share.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.Tools;
using WelbeVel.Utility;

public class LoadingScreenTips : MonoBehaviour

{
	/// <summary>
	/// The array index doubles as the number in OnEnable's localization key, so the 14 entries map
	/// to keys Tip 0 to Tip 13.
	/// </summary>
	private static string[] Tips =
	{  "Upgrading your Port buildings gives you access to more options and perks."
	 , "You get a Daily Reward and a Daily Spin every time you log in on a new day!"
         ,"You can double your reward in the Result Screen by watching a video ad!",
        "Use the side guns of your ship to maximize damage against your opponent.",
        "You can customize your own unique ships with flags and sail designs in the Atelier!",
        "Store your goods in the Warehouse to make sure that your ship can take on new looted cargo.",
        "Visit the Blacksmith for Cannon Upgrades and unique Ammo types.",
        "If you are missing some resources for a Quest, you can always use the Market to find what you need.",
        "Starter Packs are available for purchase to boost new players.",
        "Check out the Headquarters for new available Quests and Daily Missions.",
        "Remember to upgrade your ships in the Shipyard to reach their full potential!",
        "Some ships come with unique bonuses that gives you more loot in the game. Check them out!",
        "The Chain Shot ammo damages the opponent's sails, reducing their speed",
        "Flaming Shots grants additional bonus damage to enemies.",
    };
    /// <summary>
    /// -1 matches no index, so the first draw in either method accepts any tip.
    /// </summary>
    private static int lastTip = -1;
    public Text text;
     
    private int adCounter = 0;
    private void OnEnable()
        {
			string ms = string.Empty;
			int tip = -1;
			// Random.Range with int bounds excludes the upper bound, so tip is always a valid
			// index. The loop redraws only while it equals lastTip.
			while (tip == -1 || tip == lastTip) {
				tip = UnityEngine.Random.Range (0, Tips.Length);
			} 
			// Example: tip 3 reads the key "Loading Screen/Tip 3".
			ms = ScriptLocalization.Get ("Loading Screen/Tip " + tip);
			text.text =  ms;

        }

	public static string GetTip(){
		int tip = -1;
		while (tip == -1 || tip == lastTip) {
			tip = UnityEngine.Random.Range (0, Tips.Length);
		} 
		lastTip = tip;
		return Tips [tip];
	}

}
