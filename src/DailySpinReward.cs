/*
 * A quest reward asset that grants extra spins on the daily wheel. Claiming adds the amount to the
 * live DailySpin object's count and saves it when one is found in the scene, and otherwise updates
 * the stored count directly. It then runs the completion callback after a short delay.
 */
using I2.Loc;
using UnityEngine;
using WelbeVel.SpinTheWheel;
using DG.Tweening;
using WelbeVel.Quests;

[System.Serializable]
[CreateAssetMenu(fileName = "Daily Spin Reward", menuName = "Warships/Rewards/DailySpinReward")]
public class DailySpinReward : QuestReward
{
    [SerializeField]
    protected Sprite _sprite;
    [SerializeField, TermsPopup]
    protected string _name = "Daily Spins/Free Spin Reward";
    [SerializeField]
    protected int _amount = 1;


    public override string Key => "DailySpin";

    public override string Name => ScriptLocalization.Get(_name);
    public override string Amount => _amount.ToString();

    public override Sprite Icon
    {
        get
        {
            return _sprite;
        }
    }

    public override void ClaimReward(Vector3 UILocation, System.Action onComplete = null)
    {
        ClaimReward(UILocation, _amount, string.Empty, onComplete);
    }
    public override void ClaimReward(Vector3 UILocation, int amount, string key = "", System.Action onComplete = null)
    {
        var dailySpin = Object.FindObjectOfType<DailySpin>();
        if (dailySpin != null)
        {
            dailySpin.SpinCount += amount;
            dailySpin.SaveSpin();
        }
        else
        {
            // With no DailySpin loaded, the stored count is read (2 if the fallback applies) and
            // raised in place, so a stored 3 with amount 1 becomes 4.
            int spinCount = SecurePlayerPrefs.GetInt("SpinTheWheel_SpinCount", 2);
            spinCount += amount;
            SecurePlayerPrefs.SetInt("SpinTheWheel_SpinCount", spinCount);
        }

        if (onComplete != null)
        {
            // SetUpdate(true) runs the half-second delay on unscaled time, so the callback still
            // fires while timeScale is zero.
            DOVirtual.DelayedCall(0.5f, onComplete.Invoke).SetUpdate(true);
        }
    }

}
