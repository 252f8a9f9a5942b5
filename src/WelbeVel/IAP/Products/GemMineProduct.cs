/*
 * On purchase, forces a protected-time update before touching saved timers. It then loads,
 * refills, activates and saves the gem mine data, and resets and saves the mine's treasure timer.
 */
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.TimeTools;

namespace WelbeVel.IAP.Products
{
	public class GemMineProduct : DefaultProduct
	{
        protected override void ProductPurchase()
        {
            ProtectedTime.ForceTimeUpdate();
            
            var mineData = GemMineSaveData.Load();
            mineData.GenerateGems(3, 5, true);
            mineData.SetActive(24);
            GemMineSaveData.Save(mineData); 
            
            var treasureData = GemMineTreasureSaveData.Load();
            treasureData.ResetTime();
            GemMineTreasureSaveData.Save(treasureData);
        }
	}
}
