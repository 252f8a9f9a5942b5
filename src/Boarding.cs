/*
 * Runs the boarding fight and its on-screen crew display. A boarding trigger with true stores the
 * enemy, turns on per-frame placement and fades the window in; FixedUpdate then keeps the window
 * and two crew frames near a point between the ships. InitiateCombat copies both crew counts and
 * starts PlayRisk, which removes one crew member per step until one side runs out or the enemy
 * surrenders, and then BoardingComplete shows the end screen or kills the player. LeaveShip,
 * TakeAll and SendToDock report to WarehouseEvents, and the crew-transfer event turns the
 * send-to-dock button on or off. The player must be registered before boarding starts, because the
 * labels and the placement read it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;
using WelbeVel;
using WelbeVel.UI;

public class Boarding : MonoBehaviour {

    private Health curEnemy;
    private Health player;

    private Transform _enemy;
    private Transform _player;

    public Stats[] StatWindows;
    public RectTransform Window;
    public RectTransform EndScreen;

    public UIButton SendToDockButton;

    private Camera mainCam;
    private bool active;

    private CanvasGroup canvasGroup;

    private float screenHeight;

    Vector3 up;
    Vector3 upMultiplied;

    Vector3 middle;
    Vector3 screenPoint;
    Vector3 playerDir;
    Vector3 enemyDir;

    /// <summary>
    /// These are working copies of the crew counts. PlayRisk lowers them step by step and never
    /// reads them back from Health.
    /// </summary>
    private float pcrew;
    private float ecrew;

    [System.Serializable]
    public class Stats {
        public RectTransform Frame;
        public Text Crew;
    }

    void OnEnable () {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
        EventManager.OnBoardingTriggered += EventManager_OnBoardingTriggered;
        EventManager.OnBoardingIsOver += EventManager_OnBoardingIsOver;
        WarehouseEvents.OnBoardingDefeatedCrewTransferAmount += WarehouseEvents_OnBoardingDefeatedCrewTransferAmount;
    }

    void OnDisable () {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
        EventManager.OnBoardingTriggered -= EventManager_OnBoardingTriggered;
        EventManager.OnBoardingIsOver -= EventManager_OnBoardingIsOver;
        WarehouseEvents.OnBoardingDefeatedCrewTransferAmount -= WarehouseEvents_OnBoardingDefeatedCrewTransferAmount;
    }

    void Awake () {
        canvasGroup = GetComponent<CanvasGroup>();
        // This is the vertical lift, in pixels, for the window and frames; a 1080-pixel screen
        // gives about 327.
        screenHeight = Screen.height / 3.3f;
        up = Vector3.up;
        // Only y is scaled, so upMultiplied ends up as (0, screenHeight, 0).
        upMultiplied = up;
        upMultiplied.y = up.y * screenHeight;
    }

    void Start () {
        Window.gameObject.SetActive(false);
    }

    void EventManager_OnRegisterPlayer (Transform item) {
        _player = item;
        player = item.GetComponent<Health>();
    }

    void EventManager_OnBoardingTriggered (bool state, Health enemy) {

        if(state) {
            curEnemy = enemy;
            _enemy = enemy.transform;
            Initialize();
        }

        else {
            active = false;
            ToggleWindow(false);
        }
    }

    void Initialize () {

        mainCam = Camera.main;

        active = true;

        SetCrewLabels(true, true);

        ToggleWindow(true);
    }

    void FixedUpdate () {

        if(active) {

            // The anchor point is a quarter of the way from the player to the enemy; a player at x
            // 0 and an enemy at x 8 gives x 2.
            middle = (_player.position + ((_enemy.position - _player.position) / 4));
            screenPoint = mainCam.WorldToScreenPoint(middle);

            Window.transform.position = new Vector3(screenPoint.x, screenPoint.y + screenHeight, 0);

            // Each vector is the unit screen direction from a ship toward the anchor, scaled to
            // 100 pixels. Frame 0, which shows the player's crew, is pushed past the anchor away
            // from the enemy.
            playerDir = (screenPoint - mainCam.WorldToScreenPoint(_player.position)).normalized;
            enemyDir = (screenPoint - mainCam.WorldToScreenPoint(_enemy.position)).normalized;
            playerDir.x *= 100;
            playerDir.y *= 100;
            playerDir.z *= 100;
            enemyDir.x *= 100;
            enemyDir.y *= 100;
            enemyDir.z *= 100;

            StatWindows[0].Frame.position = screenPoint + enemyDir + upMultiplied;
            StatWindows[1].Frame.position = screenPoint + playerDir + upMultiplied;
        }
    }

    void SetCrewLabels (bool updatePlayer, bool updateEnemy) {

        var sb = new StringBuilder();

        // Frame 0 shows the player's crew in green and frame 1 the enemy's crew in red, each
        // written as current/start.
        sb.Append("Crew <color=green>");
        sb.Append(player.CurrentCrew);
        sb.Append("</color>/");
        sb.Append(player.StartCrew); 

        StatWindows[0].Crew.text = sb.ToString();

        sb = new StringBuilder();

        sb.Append("Crew <color=red>");
        sb.Append(curEnemy.CurrentCrew);
        sb.Append("</color>/");
        sb.Append(curEnemy.StartCrew);

        StatWindows[1].Crew.text = sb.ToString();
    }

    void ToggleWindow (bool state) {
        float time = 0.3f;

        if(state) {
            Window.gameObject.SetActive(state);
            // Alpha is set to 0 before the fade so that the window always fades in from fully
            // transparent.
            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1, time);
        }

        else {
            // On hiding, the window is deactivated only when the 0.3 s fade has finished.
            canvasGroup.DOFade(0, time).OnComplete(() => {
                Window.gameObject.SetActive(state);
            });
        }
    }

    public void InitiateCombat () {

        pcrew = player.CurrentCrew;
        ecrew = curEnemy.CurrentCrew;

        StartCoroutine("PlayRisk");
    }

    IEnumerator PlayRisk () {
        bool surrender = false;
        // The enemy surrenders after losing a tenth of its starting crew in one streak; 40 crew
        // gives a limit of 4.
        float surrenderLimit = ecrew / 10;
        // The delay per step grows with the total crew, so 40 + 60 crew gives 0.1 s.
        WaitForSeconds wait = new WaitForSeconds((ecrew + pcrew) / 1000);
        float lastEnemyHealth = -1;

        while(!surrender  && (pcrew > 0 && ecrew > 0)) {

            yield return wait;

            float playerKillRate = ecrew / pcrew;
            float enemyKillRate = pcrew / ecrew;

            // With the player at 60 and the enemy at 40, the two rates are 0.667 and 1.5. Their
            // sum times 10 is cut to 21, and the integer Random.Range excludes its upper end, so
            // kill is one of 0.0 to 2.0. Sixteen of those 21 values are at or below 1.5 and cost
            // the enemy a man.
            float kill = Random.Range(0, (int)((playerKillRate + enemyKillRate) * 10)) / 10f;

            if(kill <= enemyKillRate) { //probabilidade matar
                curEnemy.TakeDamage(1, ProjectileType.Scatter);
                ecrew--;

                // The baseline is the enemy count after the first loss in a streak, and it resets
                // to -1 when the player loses a man. With a limit of 4, the enemy surrenders after
                // five enemy losses in a row.
                if(lastEnemyHealth == -1) {
                    lastEnemyHealth = ecrew;
                }

                if(lastEnemyHealth - ecrew >= surrenderLimit) {
                    surrender = true;
                }

                SetCrewLabels(false, true);
            } else {
                player.TakeDamage(1, ProjectileType.Scatter);
                pcrew--;
                lastEnemyHealth = -1;
                SetCrewLabels(true, false);
            }
        }

        // The loop also ends when the player's crew reaches zero, and that case counts as a loss.
        var won = surrender || ecrew <= 0;
        BoardingComplete(won);

        yield return null;
    }

    void EventManager_OnBoardingIsOver () {
        MissionEvents.ObjectiveComplete();
    }

    public void BoardingComplete (bool state) {

        EventManager.BoardingComplete(state);

        if(state) {
            Window.gameObject.SetActive(false);
            EndScreen.gameObject.SetActive(true);
        }

        else {
            EventManager.PreKillPlayer();
        }
    }

    public void LeaveShip () {

        WarehouseEvents.BoardingLeave();

        // Damage equal to the enemy's current health is dealt before the UI closes.
        curEnemy.TakeDamage(curEnemy.CurrentHealth, ProjectileType.Cannonball);

        Close();
    }

    public void TakeAll () {
        WarehouseEvents.BoardingTakeAll();
    }

    void WarehouseEvents_OnBoardingDefeatedCrewTransferAmount (int curCrew, int maxCrew) {

        if(curEnemy == null) {
            return;
        }

        // The dock button can be pressed only when the transferred crew is at or below this
        // threshold, which is derived from the enemy's starting crew.
        float percentage = (100 / curEnemy.StartCrew) * (curEnemy.StartCrew / 3);

        if(curCrew <= percentage) {
            SendToDockButton.Interactable = true;
        }

        else {
            SendToDockButton.Interactable = false;
        }
    }

    public void SendToDock () {

        WarehouseEvents.BoardingSendToDock();

        // The enemy is unregistered through its transform before its GameObject is destroyed.
        EventManager.UnregisterEnemy(_enemy);
        Destroy(curEnemy.gameObject);

        Close();

        MissionEvents.MissionComplete();
    }

    void Close () {
        
        Window.gameObject.SetActive(false);
        EndScreen.gameObject.SetActive(false);

        EventManager.TargetChanged(null);
        
        // Clearing active stops FixedUpdate from moving the frames once the window is closed.
        active = false;
    }
}
