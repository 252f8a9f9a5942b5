/*
 * Button handlers that grant enough experience for the next level, or a large amount of hard
 * currency.
 */
using UnityEngine;
using WelbeVel;
using static Database;
using UnityEngine.Events;

public class LevelUpCheatREMOVETHIS : MonoBehaviour
{
    public void LevelUpCheat()
    {
        Singleton<Account>.Instance.GainExperience(RewardManager.GetExperienceForLevelUp(Singleton<Account>.Instance.Level)); //calculate exp to next level
    }

    public void FreeMoney()
    {
        // Adds through the property setter directly, not through AddCurrency.
        Singleton<Account>.Instance.HardCurrency += 10000000;
    }

}
