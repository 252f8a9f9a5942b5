/*
 * Places a status marker for a remote player on the UI canvas: an on-screen tag above the player,
 * or an edge marker with a directional arrow when the player is outside the view. Initialize binds
 * the player transform, its Health and its network id, and each health hit passes the health
 * fraction to the base Status. Each Update scales the marker by camera distance, projects the
 * player into viewport space and converts that point to canvas units.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

public class NetworkPlayerStatus : Status
{
    private string networkID;
    public string NetworkID { get { return networkID; } }

    private Transform player;
    private Health health;

    [SerializeField]
    private GameObject OnScreenUI;
    [SerializeField]
    private GameObject OffScreenUI;
    [SerializeField]
    private RectTransform DirectionalArrow;

    public Text DisplayName;

    private RectTransform thisRect;
    private RectTransform canvasRect;
    private Camera curCam;
    private Vector3 pos;
    /// <summary>
    /// Set only in Start, once the canvas RectTransform is known; until then Update does nothing.
    /// </summary>
    private bool init;
    /// <summary>
    /// Markers belonging to the local player are never positioned or scaled.
    /// </summary>
    private bool localPlayer = false;
    /// <summary>
    /// Pulls the edge marker's position toward the canvas centre on each axis, keeping it inside
    /// the visible border.
    /// </summary>
    public Vector2 screenScale = new Vector2(0.89f, 0.67f);

    protected override void Awake()
    {
        base.Awake();
        thisRect = GetComponent<RectTransform>();
        curCam = Camera.main;

        init = false;
    }

    protected virtual void Start()
    {
        canvasRect = thisRect.root.GetComponent<RectTransform>();

        init = true;
    }

    public void Initialize(Transform _player, bool _localPlayer, string _id)
    {
        networkID = _id;
        player = _player;
        health = _player.GetComponent<Health>();

        localPlayer = _localPlayer;

        health.OnHit += Health_OnHit;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (health != null)
        {
            health.OnHit -= Health_OnHit;
        }
    }

    public void UpdateScore(NetworkScores score)
    {

    }

    private void Health_OnHit()
    {
        HealthChanged(health.CurrentHealth / health.StartHealth);
    }

    private Vector3 screenPos = Vector3.zero;
    private Vector3 localScale = Vector3.one;

    public Vector3 verticaloffset = new Vector3(0, -5, 0);
    private bool isVisible = true;
    private void Update()
    {
        if (!init || localPlayer || player == null)
            return;

        float dis = Vector3.Distance(curCam.transform.localPosition, player.localPosition);
        // Scale falls linearly from 1 at the camera to 0.4 at 45 units or more: at 30 units, 30/75
        // = 0.4, which gives a scale of 0.6.
        float scal = 1 - Mathf.Clamp((dis / 75), 0, 0.6f);
        localScale.x = scal; localScale.y = scal;

        thisRect.localScale = localScale;

        Vector3 viewportPoint = Vector3.zero;
        Vector3 screenPoint = curCam.WorldToViewportPoint(player.position + verticaloffset);

        //Flip the point if it's behind the camera
        bool behindCamera = screenPoint.z < 0.0f;
        if (behindCamera)
        {
            // Points behind the camera come out mirrored; reflecting them through the screen centre
            // brings them to the side the player is actually on.
            screenPoint = new Vector3(1.0f - screenPoint.x, 1.0f - screenPoint.y, -screenPoint.z);
        }

        // Recentres the point so the visible area spans -0.5 to 0.5 on each axis; z is dropped
        // here.
        screenPoint = new Vector3(screenPoint.x - 0.5f, screenPoint.y - 0.5f);
        // A player behind the camera is never on screen, so it always gets the edge marker.
        if (behindCamera || Mathf.Abs(screenPoint.x) > 0.5f || Mathf.Abs(screenPoint.y) > 0.5f)
        {
            OffScreenUI.SetActive(true);
            OnScreenUI.SetActive(false);
            if (Mathf.Abs(screenPoint.x) > Mathf.Abs(screenPoint.y)) //which axis is closer to the border?
            {
                // Dividing by the larger axis puts the point on the border while keeping its
                // direction: (0.9, 0.2) becomes (0.5, 0.11).
                float scaledouble = 0.5f / Mathf.Abs(screenPoint.x);
                screenPoint *= scaledouble;
            }
            else
            {
                float scaledouble = 0.5f / Mathf.Abs(screenPoint.y);
                screenPoint *= scaledouble;
            }

            screenPoint = new Vector3(screenPoint.x + 0.5f, screenPoint.y + 0.5f);
            // Converts to canvas units around the centre, then applies screenScale: on a canvas
            // 1000 wide, x = 1.0 gives (1000 - 500) * 0.89 = 445.
            viewportPoint = new Vector2((screenPoint.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x, (screenPoint.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y);
        }
        else
        {
            OffScreenUI.SetActive(false);
            OnScreenUI.SetActive(true);
            screenPoint = new Vector3(screenPoint.x + 0.5f, screenPoint.y + 0.5f);
            viewportPoint = new Vector2(screenPoint.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, screenPoint.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f); //convert it to UI values
        }

        thisRect.anchoredPosition = viewportPoint;

        // Atan2(x, y) gives the angle from the up axis in radians, converted here to degrees;
        // negating it turns the arrow from the centre toward the marker.
        float angle = 57.29578f * Mathf.Atan2(thisRect.anchoredPosition.x, thisRect.anchoredPosition.y);

        DirectionalArrow.eulerAngles = new Vector3(0, 0, -angle); //rotate it
    }

    public void OnTargetVisibilityChanged(bool state)
    {
        // Deactivating the object also stops Update until the marker is shown again.
        gameObject.SetActive(state);
    }
}
