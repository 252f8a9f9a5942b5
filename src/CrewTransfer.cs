/*
 * Drives the two crew sliders of a boarding screen. Each slider fraction becomes a whole number of
 * crew, and both counts are sent out through WarehouseEvents. Setup waits for two events: one
 * registers the player's ship inventory and the other the defeated ship's. Each handler reads its
 * ship from the GameManager found in OnEnable, and only when both have arrived does Initialize
 * capture the crew counts and maxima. From then on, every slider change recomputes and sends out
 * the amounts again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrewTransfer : MonoBehaviour
{
    [Serializable]
    public class CrewTransferScreen
    {
        public Text CrewAmount;
        public Slider CrewSlider;
    }
    public CrewTransferScreen PlayerScreen, EnemyScreen;
    private GameObject PlayerShip, DefeatedShip;
    private bool playerRegisterd, enemyRegisterd;
    private float playerCrewAmount, defeatedShipCrewAmount;
    private int playerCrewTransferAmount, defeatedCrewTransferAmount;
    private float playerCrewAmountMax, defeatedShipCrewAmountMax;
    private float playerSliderValue, defeatedShipSliderValue;
    private int playerFreeCrewSlots;
    private Health playerHealth, defeatedShipHealth;
    private GameManager gm;

    /// <summary>
    /// Needs both Health components set by the register handlers. The player's maximum comes from
    /// its Player component, while the defeated ship's maximum is its starting crew.
    /// </summary>
    private void Initialize()
    {
        playerCrewAmount = playerHealth.CurrentCrew;
        defeatedShipCrewAmount = defeatedShipHealth.CurrentCrew;
        playerCrewAmountMax = this.PlayerShip.GetComponent<Player>().MaxCrew;
		defeatedShipCrewAmountMax = defeatedShipHealth.StartCrew;
        playerFreeCrewSlots = Mathf.FloorToInt(playerCrewAmountMax - playerCrewAmount);
        OnValueChanged();
    }

    void OnEnable()
    {
        // An object named GameManager must exist in the scene before any register event arrives,
        // because both handlers dereference gm.
        gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        WarehouseEvents.OnRegisterShipInventory += OnRegisterShipInventory;
        WarehouseEvents.OnRegisterWarehouseInventory += OnRegisterWarehouseInventory;
    }

    void OnDisable()
    {
        WarehouseEvents.OnRegisterShipInventory -= OnRegisterShipInventory;
        WarehouseEvents.OnRegisterWarehouseInventory -= OnRegisterWarehouseInventory;
    }

    /// <summary>
    /// Called whenever the crew slider value changes
    /// </summary>
    public void OnValueChanged()
    {
		defeatedShipSliderValue = EnemyScreen.CrewSlider.value;
		// The fraction is applied to the ship's current crew and floored: slider 0.5 with 7 crew
		// gives 3, shown as 3/max.
		defeatedCrewTransferAmount = Mathf.FloorToInt(defeatedShipSliderValue * defeatedShipCrewAmount);

        playerSliderValue = PlayerScreen.CrewSlider.value;
        playerCrewTransferAmount = Mathf.FloorToInt(playerSliderValue * playerCrewAmount);

		EnemyScreen.CrewAmount.text = defeatedCrewTransferAmount.ToString() + "/" + Mathf.FloorToInt(defeatedShipCrewAmountMax);
        PlayerScreen.CrewAmount.text = playerCrewTransferAmount.ToString() + "/" + Mathf.FloorToInt(playerCrewAmountMax);

		WarehouseEvents.BoardingDefeatedCrewTransferAmount(defeatedCrewTransferAmount, (int)defeatedShipCrewAmountMax);
        WarehouseEvents.BoardingPlayerCrewTransferAmount(playerCrewTransferAmount);
    }

    private void OnRegisterWarehouseInventory(Inventory item)
    {
        this.DefeatedShip = gm.Target.gameObject;
		defeatedShipHealth = DefeatedShip.GetComponent<Health>();
        this.enemyRegisterd = true;
        // Whichever registration arrives second triggers Initialize; the first one only stores its
        // ship.
        if(this.playerRegisterd && this.PlayerShip != null && this.enemyRegisterd && this.DefeatedShip != null)
        {
            Initialize();
        }
    }

    private void OnRegisterShipInventory(Inventory item)
    {
        this.PlayerShip = gm.Player.gameObject;
        playerHealth = PlayerShip.GetComponent<Health>();
        this.playerRegisterd = true;
        if(this.playerRegisterd && this.PlayerShip != null && this.enemyRegisterd && this.DefeatedShip != null)
        {
            Initialize();
        }
    }
}
