/*
 * Shows the leave-battle screen and charges a fee for leaving, which the player can get waived. On
 * enable it wires the four buttons and either returns straight to the mission map when there is no
 * current enemy, or runs SetUI to show the fee and the matching buttons. A gem purchase or a
 * rewarded video sets _bribePaid and redraws the screen. Leaving saves ally health on convoy
 * quests, subtracts the fee unless it was waived, and loads the mission map. Listeners are added
 * in OnEnable and removed in OnDisable, so enabling the screen again does not stack duplicate
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Quests;
using WelbeVel.Ads;
using WelbeVel.UI;

public class AbandonBattleUI : MonoBehaviour {

    public Text[] BribeCostText;

    public GameObject RemoveBribeDisableButton;

    public GameObject GlowFx;

    public UIButton FreeLeaveAreaButton;
    public UIButton PayLeaveAreaButton;
    public UIButton VideoAdBribeButton;
    public UIButton GemBribeButton;

    /// <summary>
    /// This class only ever sets this to true, so a waiver lasts for the rest of the component's
    /// life, including later enables.
    /// </summary>
    protected bool _bribePaid;

    protected void OnEnable () {

        if(VideoAdBribeButton != null) {
            VideoAdBribeButton.onClick.AddListener(OnClickVideoAdBribe);
        }

        if(FreeLeaveAreaButton != null) {
            FreeLeaveAreaButton.onClick.AddListener(OnClickLeaveArea);
        }

        if(PayLeaveAreaButton != null) {
            PayLeaveAreaButton.onClick.AddListener(OnClickLeaveArea);
        }

        if(GemBribeButton != null) {
            GemBribeButton.onClick.AddListener(OnClickGemBribe);
        }

        // With no current enemy the screen is left at once for the mission map, and SetUI does not
        // run.
        if(PlayerData.CurrentEnemy == null) {
            Singleton<LoadInScenes>.Instance.LoadMissionMap();
        }

        else {
            SetUI();
        }
    }

    protected void OnDisable () {

        if(VideoAdBribeButton != null) {
            VideoAdBribeButton.onClick.RemoveListener(OnClickVideoAdBribe);
        }

        if(FreeLeaveAreaButton != null) {
            FreeLeaveAreaButton.onClick.RemoveListener(OnClickLeaveArea);
        }

        if(PayLeaveAreaButton != null) {
            PayLeaveAreaButton.onClick.RemoveListener(OnClickLeaveArea);
        }

        if(GemBribeButton != null) {
            GemBribeButton.onClick.RemoveListener(OnClickGemBribe);
        }
    }

    protected void SetUI () {

        int bribeFee = CalcBribe();

        // A zero fee counts as already paid, so the free button shows instead of the pay, video
        // and gem buttons. For example, 9 hard currency gives 9 / 10 = 0.
        if(bribeFee <= 0) {
            _bribePaid = true;
        }

        foreach(var bribeCostText in BribeCostText) {

            if(bribeCostText != null) {
                // A paid fee shows a coloured 0; otherwise the fee appears with a minus sign, so
                // 250 hard currency shows "-25".
                bribeCostText.text = _bribePaid ? "<Color=#F1DAA6FF>0</Color>" : "-" + bribeFee;
            }
        }

        if(FreeLeaveAreaButton != null) {
            FreeLeaveAreaButton.gameObject.SetActive(_bribePaid);
        }

        if(PayLeaveAreaButton != null) {
            PayLeaveAreaButton.gameObject.SetActive(!_bribePaid);
        }

        if(VideoAdBribeButton != null) {
            VideoAdBribeButton.gameObject.SetActive(!_bribePaid);
        }

        if(GemBribeButton != null) {
            // The gem button is still shown while the fee is unpaid, but it can be pressed only
            // when the IAP currency balance is above zero.
            GemBribeButton.Interactable = Account.Instance.IapCurrencyProperty.Property > 0;
            GemBribeButton.gameObject.SetActive(!_bribePaid);
        }

        if(RemoveBribeDisableButton != null) {
            RemoveBribeDisableButton.SetActive(_bribePaid);
        }

        if(GlowFx != null) {
            GlowFx.SetActive(!_bribePaid);
        }
    }

    protected int CalcBribe () {

        // Integer division rounds toward zero, so 1234 gives 123 and any balance under 10 gives 0.
        return Account.Instance.HardCurrency / 10;
    }

    protected void OnClickGemBribe () {

        // The waiver costs 1 IAP currency, and the fee is marked paid and the UI redrawn only when
        // PurchaseItem reports success.
        if(Account.Instance.IapCurrencyProperty.PurchaseItem(1, GemBribeButton.transform.position, string.Empty)) {

            _bribePaid = true;

            SetUI();
        }
    }

    protected void OnClickVideoAdBribe () {

        // The state changes only inside the callback passed to ShowRewardVideo, not when the
        // button is clicked.
        VideoAdHandler.ShowRewardVideo(() => {

            _bribePaid = true;

            SetUI();
        });
    }

    protected void OnClickLeaveArea () {

        Quest questData = QuestManager.GetCurrentSettlementQuestData();

        if(questData != null) {

            SettlementQuestMissionData missionData = questData.QuestData as SettlementQuestMissionData;

            // GetType compared with typeof matches only SettlementConvoyQuest itself, not
            // subclasses of it.
            if(missionData != null && missionData.SettlementQuestData.GetType() == typeof(SettlementConvoyQuest)) {
                EventManager.SaveAllyHealth();
            }
        }

        // The fee is worked out again from the current balance, so it equals the shown amount only
        // if the balance has not changed since SetUI ran.
        if(!_bribePaid) {
            Account.Instance.HardCurrencyProperty.SubtractCurrency(CalcBribe());
        }

        Singleton<LoadInScenes>.Instance.LoadMissionMap();
    }
}
