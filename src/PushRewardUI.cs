/*
 * Shows the first pending push reward from PushNotificationReward.RewardData and lets the player
 * claim it. A claim disables the button and runs the reward's ClaimReward; on completion the entry
 * is removed, the list saved and the display redrawn. Rewards are therefore shown one at a time
 * until the list is empty and the menu closes, and the display also refreshes when the language
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using WelbeVel.UI;
using UnityEngine.Events;
using WelbeVel.Quests;

public class PushRewardUI : MonoBehaviour
{
    [SerializeField]
    protected UIButton _claimButton;
    [SerializeField]
    protected Text _nameText;
    [SerializeField]
    protected Text _amountText;
    [SerializeField]
    protected Image _icon;
    [SerializeField]
    protected PushRewardData PushRewardData;

    [SerializeField, MenuName]
    protected string _menuName;

    protected QuestReward _currentReward;

    protected virtual void OnEnable()
    {
        UpdateUI();
        _claimButton.onClick.AddListener(OnRewardClaimed);
        EventManager.OnLanguageChanged += UpdateUI;
    }

    protected virtual void OnDisable()
    {
        _claimButton.onClick.RemoveListener(OnRewardClaimed);
        EventManager.OnLanguageChanged -= UpdateUI;
    }

    protected virtual void UpdateUI()
    {
        // With nothing pending, or below with a key that matches no reward, the menu closes
        // instead of showing.
        if(PushNotificationReward.RewardData == null || PushNotificationReward.RewardData.Count == 0)
        {
            MenuManager.Instance.CloseMenu(_menuName);
            _claimButton.Interactable = false;
            return;
        }

        PushNotificationRewardData data = PushNotificationReward.RewardData[0];
        _currentReward = PushRewardData.GetReward(data.Key);
        if (_currentReward == null)
        {
            MenuManager.Instance.CloseMenu(_menuName);
            _claimButton.Interactable = false;
            return;
        }

        int amount = 0;
        // A value of "5" shows "X5"; a non-number shows no text and passes an amount of 0 on.
        if (int.TryParse(data.Value, out amount))
        {
            _amountText.text = "X" + amount;
        }
        else
        {
            _amountText.text = string.Empty;
        }
       
        string key = GetKeyValue(data.Key);

        if (_icon != null)
            _icon.sprite = _currentReward.GetIcon(key, amount);

        if (_nameText != null)
            _nameText.text = _currentReward.GetName(key, amount);

        _claimButton.Interactable = true;
    }

    protected string GetKeyValue(string key)
    {
        string[] split = key.Split('_');
        // "gem_blue" gives "blue", "a_b_c" gives "b", and a key without an underscore gives an
        // empty string.
        if (split == null || split.Length == 1) return string.Empty;
        return split[1];
    }

    protected virtual void OnRewardClaimed()
    {
        // Disabled first so a second tap cannot start another claim while this one runs.
        _claimButton.Interactable = false;

        if (_claimButton != null && PushNotificationReward.RewardData.Count > 0)
        {
            PushNotificationRewardData data = PushNotificationReward.RewardData[0];

            int amount = 0;
            int.TryParse(data.Value, out amount);

            string key = GetKeyValue(data.Key);

            _currentReward.ClaimReward(_claimButton.transform.position, amount, key, OnRewardClaimedCompleted);
        }
    }

    protected virtual void OnRewardClaimedCompleted()
    {
        // Index 0 is the entry UpdateUI displayed and OnRewardClaimed claimed.
        PushNotificationReward.RewardData.RemoveAt(0);
        PushNotificationReward.Save();
        UpdateUI();
    }
}
