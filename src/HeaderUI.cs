/*
 * Runs the garage header that shows the player's level and experience, the current ship name, the
 * current commander and a combined stat bonus, and slides open and closed. Awake and OnEnable
 * attach handlers to language changes and to the account's ship, commander, sail and gun
 * selections, and each of these handlers refreshes the commander and ship texts. OnDestroy and
 * OnDisable detach them. Start records the closed position and copies the level text and image
 * into static fields, so UpdateLevel and UpdateExp can be called without an instance.
 * ToggleHeader, OpenHeader and CloseHeader tween the panel between CloseLocation and OpenLocation
 * and keep the escape handler and close panel in step.
 */
using UnityEngine;
using UnityEngine.UI;

using WelbeVel;
using DG.Tweening;
using WelbeVel.Garage;
using WelbeVel.Analytics;
using WelbeVel.IAP;

using I2.Loc;

public class HeaderUI : MonoBehaviour
{
	[Header("Stats")]
	public Text TotalLevelText;
	/// <summary>
	/// Static copies written in Start; with several instances, the last one started receives level
	/// and experience updates.
	/// </summary>
	private static Text staticLevelText;
	public Image TotalLevelImage;

	private static Image staticlevelImage;
	public Text ShipName;
	public Text StatBonusText;

	[Header("Commander")]
	public Text Description;
	public Text CommanderName;
	public Image CommanderImage;
	protected GaragePlayer _CurrentPlayer;
	protected GarageMenu _garageMenu;

	[Header("Tween")]
	public RectTransform HeaderTween;
	public GameObject HeaderContent;
	public GameObject ClosePanel;
	public Ease Ease;
	public Vector3 OpenLocation;
	[Space]
	public Transform Arrow;
	protected Vector3 CloseLocation;

	protected Tween tween;
	protected bool headerOpen;
	public float Duration = 0.5f;

	protected bool hasLoggedAnalytics;

	protected virtual void Awake()
	{
		EventManager.OnLanguageChanged += OnLanguageChanged;

		if (HeaderContent != null)
			HeaderContent.SetActive(false);
	}

	protected virtual void OnDestroy()
	{
		EventManager.OnLanguageChanged -= OnLanguageChanged;
	}

	protected virtual void Start()
	{
		// The closed position is wherever the panel sits at start, so the scene lays it out
		// closed.
		CloseLocation = HeaderTween.anchoredPosition3D;
		_garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
		OnAccountChanged();
		
		staticlevelImage = TotalLevelImage;
		staticLevelText = TotalLevelText;
		// The level is shown as the account's Level plus one.
		UpdateLevel(Account.Instance.Level+1);
		UpdateExp();
	}

	protected void OnEnable()
	{
		Account.Instance.CurrentShipId.OnChanged += OnAccountChanged;
		Account.Instance.CurrentCommandorIndex.OnChanged += OnAccountChanged;
		Account.Instance.CurrentSailUpgradeId.OnChanged += OnAccountChanged;
		Account.Instance.CurrentGunUpgradeId.OnChanged += OnAccountChanged;
		ClosePanel.SetActive(false);
		// Reloaded on each enable so the first-toggle event is logged once across sessions.
		hasLoggedAnalytics = PlayerPrefs.GetInt("HasLoggedHeaderToggle", 0) == 1;
	}

	protected void OnDisable()
	{
		Account.Instance.CurrentShipId.OnChanged -= OnAccountChanged;
		Account.Instance.CurrentCommandorIndex.OnChanged -= OnAccountChanged;
		Account.Instance.CurrentSailUpgradeId.OnChanged -= OnAccountChanged;
		Account.Instance.CurrentGunUpgradeId.OnChanged -= OnAccountChanged;

		if (_CurrentPlayer != null)
			_CurrentPlayer.OnShipStatsChanged -= UpdateShipStats;
	}

	protected virtual void OnAccountChanged()
	{
		SetCommanderStats();

		if (_CurrentPlayer != null)
			_CurrentPlayer.OnShipStatsChanged -= UpdateShipStats;

		UpdateShipStats();
	}

	protected virtual void OnLanguageChanged()
	{
		SetCommanderStats();
		UpdateShipStats();
	}

	protected int CalcBonusPercentage()
	{
		// Adds the average boosts of the sail upgrade, gun upgrade and commander, divides by three
		// even when some are missing, and scales to a whole percent. For 0.1, 0.2 and no
		// commander: 0.3 / 3 * 100 = 10.
		float totalPercent = 0;

		var sailUpgrade = Database.Instance.GetSailUpgrade(Account.Instance.CurrentSailUpgradeId.Property);
		if (sailUpgrade != null)
		{
			totalPercent += sailUpgrade.GetAverageBoosts();
		}

		var gunUpgrade = Database.Instance.GetGunUpgrade(Account.Instance.CurrentGunUpgradeId.Property);
		if (gunUpgrade != null)
		{
			totalPercent += gunUpgrade.GetAverageBoosts();
		}

		var commander = Account.Instance.CurrentCommander;
		if (commander != null)
		{
			totalPercent += commander.GetAverageBoosts();
		}

		return Mathf.RoundToInt((totalPercent / 3f) * 100);
	}

	protected void SetCommanderStats()
	{
		var commander = Account.Instance.CurrentCommander;

		if (commander != null)
		{
			if (CommanderImage != null)
			{
				CommanderImage.sprite = commander.Avatar;
				CommanderImage.color = Color.white;
			}
			if (Description != null)
				Description.text = commander.Description;
			if (CommanderName != null)
				CommanderName.text = commander.Name;
		}
		else
		{
			if (CommanderImage != null)
			{
				CommanderImage.sprite = null;
				// Fully transparent, so the empty image slot draws nothing.
				CommanderImage.color = new Color(0f, 0f, 0f, 0f);
			}
			if (Description != null)
				Description.text = ScriptLocalization.Get("Header/No First Mate");
			if (CommanderName != null)
				CommanderName.text = string.Empty;
		}

		if (StatBonusText != null)
		{
			StatBonusText.text = CalcBonusPercentage().ToString() + "%";
		}
	}

	protected void UpdateShipStats()
	{
		//gathers the needed data
		ShipStats shipData = Account.Instance.CurrentShipSaveData;
		PlayerShipData playerShip = Account.Instance.CurrentPlayerShipData;

		if (ShipName != null && playerShip != null)
			ShipName.text = playerShip.UIFriendlyName;
	}

	public static void UpdateLevel(int level)
	{
		if (staticLevelText != null)
			staticLevelText.text = "LVL " + level.ToString();
	}
	public static void UpdateExp()
	{
		if (staticlevelImage != null)
			staticlevelImage.DOFillAmount(RewardManager.GetExperienceFillAmount(Account.Instance.Level, Account.Instance.Experience), 0.6f);
	}
	#region panel control

	public void ToggleHeader()
	{
		if (headerOpen)
			CloseHeader();
		else
			OpenHeader();

		if (headerOpen && !hasLoggedAnalytics)
		{
			PlayerPrefs.SetInt("HasLoggedHeaderToggle", 1);
			hasLoggedAnalytics = true;
			AnalyticsManager.CreateEvent("Header", "First time toggle");
		}
	}

	public void OpenHeader()
	{
		if (headerOpen)
			return;

		// The running tween is killed first so an open and a close never move the panel at once.
		if (tween != null)
			tween.Kill();

		if (HeaderContent != null)
			HeaderContent.SetActive(true);
		
		// SetUpdate(true) runs the tween on unscaled time, so it still moves while Time.timeScale
		// is zero.
		tween = HeaderTween.DOAnchorPos3D(OpenLocation, Duration).SetEase(Ease).SetUpdate(true);
		ClosePanel.SetActive(true);
		headerOpen = true;

		if (Arrow != null)
			Arrow.transform.eulerAngles = new Vector3(0f,0f,180f);
		
		// Lets the escape handler close the header under key 6; CloseHeader unregisters the same
		// key.
		Singleton<EscapeHandler>.Instance.Register(6, CloseHeader);
	}

	public void CloseHeader()
	{
		if (!headerOpen)
			return;

		if (tween != null)
			tween.Kill();

		tween = HeaderTween.DOAnchorPos3D(CloseLocation, Duration).SetEase(Ease).SetUpdate(true).OnComplete(() =>
		{
			// Content is hidden only when the slide finishes, so it stays visible while moving
			// out.
			HeaderContent.SetActive(false);
		});
		ClosePanel.SetActive(false);
		headerOpen = false;

		if (Arrow != null)
			Arrow.transform.eulerAngles = new Vector3(0f, 0f, 0f);

		Singleton<EscapeHandler>.Instance.UnRegister(6, false);
	}

	#endregion
}
