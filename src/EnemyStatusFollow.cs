using System.Collections;
using UnityEngine;
using WelbeVel.UI;

/// <summary>
/// Per-enemy status that sits over its target on screen and switches to an edge arrow when the
/// target is off screen.
/// </summary>
public class EnemyStatusFollow : EnemyStatus
{
    [SerializeField] GameObject OnScreenUI;
    [SerializeField] GameObject OffScreenUI;
    [SerializeField] RectTransform DirectionalArrow;

    public Vector2 screenScale = new Vector2(0.89f, 0.67f);
    Transform targetTransform;
    RectTransform thisRect, scaleRect;
    RectTransform canvasRect;
    Camera curCam;
    Vector3 pos, screenPos = Vector3.zero;
    Vector3 localScale = Vector3.one;
    public Vector3 verticaloffset = new Vector3(0, -5, 0);
    bool init;

    private bool isVisible = true;

    protected override void Awake()
    {
        base.Awake();

        thisRect = GetComponent<RectTransform>();
        canvasRect = thisRect.root.GetComponent<RectTransform>();
        scaleRect = OnScreenUI.GetComponent<RectTransform>();
        curCam = Camera.main;
        init = false;
        // The container stays hidden for the first frame, and any target set before then is hidden
        // too, so the panel does not show before it is in place.
        Container.SetActive(false);
        StartCoroutine(EnableContainer());
    }

    IEnumerator EnableContainer()
    {
        yield return null;
        Container.SetActive(true);
        init = true;
    }

    /// <summary>
    /// Does not call the base, so this panel ignores global target changes and only follows the
    /// target given to SetTarget.
    /// </summary>
    protected override void OnEnable()
    {
        EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
    }

    protected override void OnDisable()
    {
        EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
    }

    void LateUpdate()
    {
        // Uses the target's localPosition as a world point, which matches only when the target has
        // no parent offset.
        var distance = Vector3.Distance(curCam.transform.position, targetTransform.localPosition);
        // Shrinks with distance: full size up to 200 units, down to 0.4 from 530 units on; at 475
        // units the scale is 1 - 0.5 = 0.5.
        var multipler = 1 - Mathf.Clamp((distance - 200) / 550, 0, 0.6f);

        localScale.x = multipler;
        localScale.y = multipler;
        scaleRect.localScale = localScale;

        Vector3 UIpos = new Vector2(0, 0);
        pos = curCam.WorldToViewportPoint(targetTransform.position + verticaloffset); //Get the enemy position in viewport space.
        // Behind the camera the viewport point is mirrored through the centre, so reflecting it
        // back keeps the arrow on the correct side; such an enemy is always off screen.
        bool behindCamera = pos.z < 0;
        if (behindCamera)
        {
            pos = new Vector3(1f - pos.x, 1f - pos.y, -pos.z);
        }

        pos = new Vector2(pos.x - 0.5f, pos.y - 0.5f); //Calculate how far from the center the enemy is (0.5f, 0.5f).
        float angle;

        if (behindCamera || Mathf.Abs(pos.x) > 0.5f || Mathf.Abs(pos.y) > 0.5f)
        {
            OffScreenUI.SetActive(true);
            OnScreenUI.SetActive(false);

            //Found out that only one of the axis can be larger than the boundaries and only on the magnitude of 0.5f of the position is allowed to exceed those boundaries.

            if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
            {
                // Scales so the larger axis sits exactly on the edge; (0.9, 0.2) from the centre
                // becomes (0.5, 0.11).
                float d = 0.5f / Mathf.Abs(pos.x);
                pos *= d;
            }
            else
            {
                float d = 0.5f / Mathf.Abs(pos.y);
                pos *= d;
            }

            pos = new Vector2(pos.x + 0.5f, pos.y + 0.5f); //Move it back to the viewport center (0.5f, 0.5f)
            // Off-screen positions are pulled in by screenScale so the indicator stays inside the
            // visible edge.
            UIpos = new Vector2((pos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x, (pos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y); // Calculate the position of the UI. 
        }
        else
        {
            OffScreenUI.SetActive(false);
            OnScreenUI.SetActive(true);

            pos = new Vector2(pos.x + 0.5f, pos.y + 0.5f); //Move it back to the viewport center (0.5f, 0.5f)
            UIpos = new Vector2(pos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, pos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f); // Calculate the position of the UI.
        }

        thisRect.anchoredPosition = UIpos; //Apply position;

        // Atan2(x, y) measures from straight up, and the sign is flipped because positive z
        // rotation turns anticlockwise.
        angle = 57.29578f * Mathf.Atan2(thisRect.anchoredPosition.x, thisRect.anchoredPosition.y); //Calculate needed angle for arrow
        DirectionalArrow.eulerAngles = new Vector3(0, 0, -angle); //Apply angle
    }

    public void SetTarget(Transform target)
    {
        targetTransform = target;
        EventManager_OnTargetChanged(target);

        ShipInfo shipInfo = target.GetComponentInChildren<ShipInfo>();

        if (shipInfo != null)
        {
            verticaloffset = shipInfo.StatusUIOffset;
        }
    }

    void EventManager_OnEnemyKilled(Transform enemy)
    {
        if (enemy == targetTransform)
        {
            // The panel hides instead of being destroyed when its own target dies.
            gameObject.SetActive(false);
        }
    }

    protected override void EventManager_OnTargetChanged(Transform item)
    {
        base.EventManager_OnTargetChanged(item);

        if (!init) { Container.SetActive(false); }
    }
}
