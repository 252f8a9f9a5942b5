/*
 * Shows one upgrade slot's stat for a ship as a level label, a "current / max" text and three fill
 * bars animated with DOTween. Subclasses decide which ship is shown: enabling subscribes to the
 * account's change event and calls the OnAccountChanged hook at once, and the chosen ship's data
 * reaches UpdateSlider. UpdateSlider caches the slot's global stat, the ship's upgrade data and
 * the slot info, which SetUpgradeLevel later reads. Each bar keeps its own tweener, killed before
 * a new fill starts so fills never run against each other.
 */
using WelbeVel;
using WelbeVel.UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class ShipStatsBaseUI : MonoBehaviour {
	
	[Header("Ship Stats Base")]
	public Text Level;
	public Text BarValue;
	public Image Captain;
	public Image LevelSliderCurrent;
	public Image LevelSliderUpgrade;
	public UpgradeSlotType SlotType;
	public Ease Ease;
	public int LevelNumberSize = 18;
	public float FillDuration = 0.5f; 
	
	protected Tweener _currentBarTween;
	protected Tweener _upgradeBarTween;
	protected Tweener _commanderTween;
	protected ShipStats shipStats;
	protected ShipStatistics shipStatistics;
	protected ShipUpgrade shipUpgrade;
	protected UpgradeSlotInfo shipStatsUpgrade;
	protected GlobalStats _globalStats;
	
	protected virtual void Awake () 
	{
		if (LevelSliderCurrent != null) 
		{
			LevelSliderCurrent.fillAmount = 0;
		}
		
		if (LevelSliderUpgrade != null) 
		{
			LevelSliderUpgrade.fillAmount = 0;
		}
		
		// Cached here because UpdateSlider reads it, and Awake runs before OnEnable, which may
		// already reach UpdateSlider through OnAccountChanged.
		_globalStats = Database.Instance.GlobalStats;
	}

	protected virtual void OnEnable()
	{
		Account.Instance.OnChanged += OnAccountChanged;
		
		// Called right away so the display is filled on enable instead of waiting for the next
		// account change.
		OnAccountChanged();
	}
	
	protected virtual void OnDisable()
	{
		Account.Instance.OnChanged -= OnAccountChanged;
	}

	/// <summary>
	/// Empty hook: the base class shows nothing until a subclass supplies a ship here.
	/// </summary>
	protected virtual void OnAccountChanged () {
		
	}

	public virtual void UpdateSlider(GaragePlayer garagePlayer)
	{
		if (garagePlayer != null) {
		
			UpdateSlider(garagePlayer.ShipSaveStats, garagePlayer.PlayerShipData);
		}
		
	}
	
	protected virtual void UpdateSlider(ShipStats shipStats, PlayerShipData playerShipData) {
		
		if (shipStats == null || playerShipData == null) {
			return;
		}

		shipStatistics = _globalStats.GetShipStats(SlotType);
		shipUpgrade    = playerShipData.GetShipStats(SlotType);
		shipStatsUpgrade = shipStats.GetUpgrade(SlotType);
		// shipResult is the stat at the slot's current Level01 fraction, while numMaxLevel uses
		// fraction 1, so the text reads the current value over the value at full upgrade.
		float shipResult = RewardManager.GetShipUpgrade(shipUpgrade,shipStatistics,shipStatsUpgrade.Level01);
		float commanderBoost = RewardManager.GetCommanderBoost(SlotType);
		int numResult = Mathf.RoundToInt(shipResult + commanderBoost);
		int numMaxLevel = Mathf.RoundToInt(RewardManager.GetShipUpgrade(shipUpgrade,shipStatistics,1));
		
		if (this.Level != null && shipStats != null) {
			//Shows Level Text
			this.Level.text = "LVL<Size=" + LevelNumberSize + ">" + (shipStats.GetUpgrade (SlotType).Level + 1) + "</size>";
		}
		
		if (this.BarValue != null) {
			this.BarValue.text = Mathf.RoundToInt(shipResult).ToString() + " / " + numMaxLevel.ToString();		
		}		
		
		// Both fills are ratios of shipStatistics.Value; the commander bar adds the boost, e.g.
		// result 40, boost 10, Value 100 gives 0.4 and 0.5.
		SetCurrentLevelSlider(shipResult / shipStatistics.Value);
		SetCommanderSlider((shipResult + commanderBoost) / shipStatistics.Value);		
	}
	
	public virtual void SetCurrentLevelSlider(float value)
	{			
		if (_currentBarTween != null) 
		{
			_currentBarTween.Kill();
		}
		
		value = Mathf.Clamp01(value);
		
		_currentBarTween = LevelSliderCurrent.DOFillAmount(value, FillDuration).SetUpdate(true).SetEase(Ease);
	}
	
	public virtual void SetUpgradeLevel(int Level)
	{
		// Returns until UpdateSlider has cached the slot data this method needs.
		if (shipUpgrade == null || shipStatistics == null) {
			return;
		}
		
		float newValue = 0;
		// The level is clamped to 0..4 and mapped to a fraction Level / 4, so 3 becomes 0.75
		// before being turned into a fill ratio; the fill starts after 0.2 s, lasts 0.7 s and
		// ignores the time scale.
		Level = Mathf.Clamp(Level,0,4);
		newValue = RewardManager.GetShipUpgrade(shipUpgrade,shipStatistics,Level / 4f) / (shipStatistics != null ? shipStatistics.Value : 1);
		
		if (_upgradeBarTween != null) 
		{
			_upgradeBarTween.Kill();
		}
		
		_upgradeBarTween = LevelSliderUpgrade.DOFillAmount(newValue, 0.7f).SetUpdate(true).SetDelay(0.2f).SetEase(Ease);
	}
	
	protected virtual void SetCommanderSlider(float level)
	{
		if (_commanderTween != null) 
		{
			_commanderTween.Kill();
		}
		
		_commanderTween = Captain.DOFillAmount(level, FillDuration).SetUpdate(true).SetEase(Ease);
	}
}
