/*
 * Runs a treasure island mission. It shows the map picture for PlayerData.CurrentTreasureID, shows
 * the collect UI while the player is at the treasure, and updates a distance indicator of bars,
 * ship icons and a sound as EventManager reports distance bands. Handlers are added in OnEnable
 * and removed in OnDisable, and Start then asks EventManager to begin the treasure mission.
 * OnCollectTreasure records the treasure as collected, drops its map from the active maps and
 * completes the mission.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;

/// <summary>
/// Controls treasure island missions
/// </summary>
public class HiddenTreasureMission : MonoBehaviour
{
    public GameObject ShowTreasureUI;
    public Image TreasureMapImage;
    public GameObject TreasureMapObject;

    /// <summary>
    /// This starts at None, so the first distance event of any band updates the indicator and plays
    /// its sound.
    /// </summary>
    private TreasureDistance treasureDistance;

    public AudioClip CloseSound;
    public AudioClip MediumFarSound;

    private float ClosePitch = 1;
    private float MediumPitch = 1.25f;
    private float FarPitch = 1;

    public GameObject BarClose;
    public GameObject BarMedium;
    public GameObject BarFar;

    public GameObject ShipClose;
    public GameObject ShipMedium;
    public GameObject ShipFar;

    void Awake()
    {
        // The collect UI stays hidden until the enter event. The map image is set only when a
        // quest exists for the current ID; otherwise TreasureMapObject is left as the scene placed
        // it.
        ShowTreasureUI.SetActive(false);
        Database.TreasureQuest data = Database.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID);
        if (data != null)
        {
            TreasureMapImage.sprite = Database.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID).TreasureData.TreasureLocationSprite;
            TreasureMapObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        EventManager.OnPlayerTreasureEnter += OnPlayerTreasureEnter;
        EventManager.OnPlayerTreasureExit += OnPlayerTreasureExit;

        EventManager.OnTreasureCloseDistance += EventManager_OnTreasureCloseDistance;
        EventManager.OnTreasureMediumDistance += EventManager_OnTreasureMediumDistance;
        EventManager.OnTreasureFarDistance += EventManager_OnTreasureFarDistance;
    }

    private void OnDisable()
    {
        EventManager.OnPlayerTreasureEnter -= OnPlayerTreasureEnter;
        EventManager.OnPlayerTreasureExit -= OnPlayerTreasureExit;

        EventManager.OnTreasureCloseDistance -= EventManager_OnTreasureCloseDistance;
        EventManager.OnTreasureMediumDistance -= EventManager_OnTreasureMediumDistance;
        EventManager.OnTreasureFarDistance -= EventManager_OnTreasureFarDistance;
    }

    void Start()
    {
        // Unity runs OnEnable before Start, so the handlers are already subscribed when the
        // mission starts.
        EventManager.StartTreasureMission();
    }

    void OnPlayerTreasureEnter()
    {
        if (ShowTreasureUI != null)
        {
            ShowTreasureUI.SetActive(true);
        }
    }

    void OnPlayerTreasureExit()
    {
        if (ShowTreasureUI != null)
        {
            ShowTreasureUI.SetActive(false);
        }
    }

    public void OnCollectTreasure()
    {
        // The treasure is recorded and its map removed before MissionComplete fires.
        Account.Instance.CollectedTreasures.Property.Add(PlayerData.CurrentTreasureID);

        Account.Instance.ActiveTreasureMaps.Property.Remove(PlayerData.CurrentTreasureID);

        MissionEvents.MissionComplete();
    }

    void EventManager_OnTreasureFarDistance()
    {
        // Each distance handler acts only when the band changes, so repeated events for the same
        // band neither redraw nor replay the sound.
        if (treasureDistance != TreasureDistance.Far)
        {
            treasureDistance = TreasureDistance.Far;

            BarClose.SetActive(false);
            BarMedium.SetActive(false);
            // Far shows one bar, Medium two and Close all three, with a single ship icon matching
            // the band.
            BarFar.SetActive(true);

            ShipClose.SetActive(false);
            ShipMedium.SetActive(false);
            ShipFar.SetActive(true);

            // Far and Medium play the same clip and are told apart only by FarPitch and
            // MediumPitch.
            AudioManager.Instance.PlayOneShot(MediumFarSound, 2.5f, SoundType.FX, FarPitch);
        }
    }

    void EventManager_OnTreasureMediumDistance()
    {
        if (treasureDistance != TreasureDistance.Medium)
        {
            treasureDistance = TreasureDistance.Medium;

            BarClose.SetActive(false);
            BarMedium.SetActive(true);
            BarFar.SetActive(true);

            ShipClose.SetActive(false);
            ShipMedium.SetActive(true);
            ShipFar.SetActive(false);

            AudioManager.Instance.PlayOneShot(MediumFarSound, 2.5f, SoundType.FX, MediumPitch);
        }
    }

    void EventManager_OnTreasureCloseDistance()
    {
        if (treasureDistance != TreasureDistance.Close)
        {
            treasureDistance = TreasureDistance.Close;

            BarClose.SetActive(true);
            BarMedium.SetActive(true);
            BarFar.SetActive(true);

            ShipClose.SetActive(true);
            ShipMedium.SetActive(false);
            ShipFar.SetActive(false);

            AudioManager.Instance.PlayOneShot(CloseSound, 1.5f, SoundType.FX, ClosePitch);
        }
    }

    enum TreasureDistance
    {
        /// <summary>
        /// None is the default value of treasureDistance, so no band counts as current until the
        /// first distance event.
        /// </summary>
        None = 0,
        Far = 1,
        Medium = 2,
        Close = 3,
    }
}
