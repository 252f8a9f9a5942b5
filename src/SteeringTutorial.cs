/*
 * Runs a steering tutorial that waits for the player to sail a set distance, then for about three
 * seconds of device tilt, and then reveals the target and radar. The final page advances when the
 * mission completes. Update is the only driver: it accumulates distance, subscribes the tilt
 * handlers once past the threshold, and times the tilting.
 */
using UnityEngine;
using DG.Tweening;

public class SteeringTutorial : UIPageSequence
{
    Player player;
    TouchPanel tp;

    /// <summary>
    /// Running distance estimate in units of speed times seconds. It grows only while the player
    /// moves forward and stops growing once it passes 300.
    /// </summary>
    float DistanceChecker;

    public GameObject Target;

    bool IsMovingScreen;
    float ScreenTimer;
    

    // Use this for initialization
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOffByName("Radar");
            GUIInputController.Instance.TurnOffByName("MissionObjectives");
            GUIInputController.Instance.TurnOffByName("Status");
            GUIInputController.Instance.TurnOffByName("Targetting");
            GUIInputController.Instance.TurnOffByName("NewControls/Fire");
            GUIInputController.Instance.TurnOffByName("NewControls/Power-Ups");
            GUIInputController.Instance.TurnOffByName("NewControls/Pauze");

            Transform t = GUIInputController.Instance.transform.Find("NewControls/TouchScreen");
            if (t != null)
            {
                tp = t.GetComponent<TouchPanel>();
            }
        }

        Target.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(player != null)
        {
            if (player.CurrentSpeed > 0 && DistanceChecker < 300)
            {
                // At a speed of 20 and a frame time of 0.02 s, the distance grows by 0.4 per
                // frame, so passing 300 takes 750 frames, or 15 seconds. Rotation runs once, on
                // the frame the total first passes 300.
                DistanceChecker += player.CurrentSpeed * Time.deltaTime;

                if (DistanceChecker > 300)
                {
                    Rotation();
                }

            }
        }
    

        if (IsMovingScreen)
        {
            // ScreenTimer is never reset, so the three seconds add up across separate tilting
            // spells and need not be continuous.
            ScreenTimer += Time.deltaTime;

            if(ScreenTimer > 3)
            {
                ShowRadar();
                IsMovingScreen = false;
            }
        }
    }

    void Rotation()
    {
        EventManager.OnYAccelerationChanged += OnTilt;

        EventManager.OnXAccelerationChanged += OnTilt;
    }

    void OnTilt(float v)
    {
        // Any nonzero reading on either axis counts as tilting, and a zero reading on either axis
        // stops the timer.
        IsMovingScreen = (Mathf.Abs(v) > 0);
    }

    void ShowRadar()
    {
        Target.SetActive(true);
        EventManager.OnYAccelerationChanged -= OnTilt;

        EventManager.OnXAccelerationChanged -= OnTilt;

        if (GUIInputController.Instance != null)
        {
            GUIInputController.Instance.TurnOnByName("Radar");
        }

        MissionEvents.OnMissionComplete += OnComplete;
    }

    void OnComplete()
    {
        Next();
        MissionEvents.OnMissionComplete -= OnComplete;
    }

    /// <summary>
    /// Every subscription is removed here, whichever stage was reached.
    /// </summary>
    void OnDisable()
    {
        MissionEvents.OnMissionComplete -= OnComplete;

        EventManager.OnYAccelerationChanged -= OnTilt;

        EventManager.OnXAccelerationChanged -= OnTilt;
    }
}
