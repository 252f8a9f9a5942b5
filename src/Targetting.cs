/*
 * Picks a lock-on target by casting a ray from the camera through the screen-centre marker on each
 * physics step. In LateUpdate it pins a crosshair and health bar over that target until the target
 * dies, drifts too far from the centre, or leaves range. FixedUpdate only finds targets, while
 * LateUpdate tracks and releases them, using curTarget, curHealth, distance and targetSize. Each
 * change or release is announced through EventManager.TargetChanged. Other code can ask for the
 * crosshair's screen position or the current target through callback requests.
 */
using UnityEngine;
using UnityEngine.UI;

public class Targetting : MonoBehaviour
{
    #region Variables
    public LayerMask TargetLayer;
    public RectTransform AimCrosshair;
    /// <summary>
    /// The crosshair's last screen position, which LateUpdate measures against the centre to decide
    /// when to release the target.
    /// </summary>
    Vector3 PreviousAimCrosshairPos;
    public RectTransform Center;
    public RectTransform TargetHealth;
    public Image HealthBar;
    public Text Name;

    protected Transform curTarget;
    protected Health curHealth;
    protected Camera mainCam;
    protected float distance;
    protected Image aim;
    protected float targetSize;

    /// <summary>
    /// Pixels between the target's screen point and the health bar.
    /// </summary>
    protected float targetHealthOffset = 20;
    /// <summary>
    /// World distance used for both the raycast length and the release range.
    /// </summary>
    protected float lockonRange = 750f;
    #endregion

    #region Unity Methods
    void OnEnable()
    {
        EventManager.OnRequestTargettingLocation += EventManager_OnRequestTargettingLocation;
        EventManager.OnRequestTarget += EventManager_OnRequestTarget;

        TargetHealth.gameObject.SetActive(false);
        // Sets the starting point for the drift test before any target exists.
        PreviousAimCrosshairPos = AimCrosshair.transform.position;
    }

    void OnDisable()
    {
        EventManager.OnRequestTargettingLocation -= EventManager_OnRequestTargettingLocation;
        EventManager.OnRequestTarget -= EventManager_OnRequestTarget;
    }

    // Use this for initialization
    void Start()
    {
        mainCam = Camera.main;
        aim = AimCrosshair.GetComponent<Image>();
    }
    #endregion

    #region Event Methods
    private void EventManager_OnRequestTargettingLocation(System.Action<Vector2> callback)
    {
        callback(AimCrosshair.transform.position);
    }

    private void EventManager_OnRequestTarget(System.Action<Transform> callback)
    {
        callback(curTarget);
    }
    #endregion

    #region Methods
    private void FixedUpdate()
    {
        // Only colliders on TargetLayer within lockonRange can be hit.
        if (Physics.Raycast(mainCam.ScreenPointToRay(Center.transform.position), out RaycastHit hit, lockonRange, TargetLayer))
        {
            // Comparing root transforms means hits on different child colliders of one ship do not
            // repeat the setup below.
            if (curTarget != hit.collider.transform.root)
            {
                curTarget = hit.collider.transform.root;

                var ship = curTarget.GetComponent<CharacterShip>();
                if (ship != null)
                {
                    // If the root has no CharacterShip, targetSize keeps the previous target's
                    // value.
                    targetSize = ship.ShipSize;
                    if (ship.Data != null)
                    {
                        Name.gameObject.SetActive(true);
                        Name.text = ship.Data.UIFriendlyName;
                    }
                    else
                    {
                        Name.gameObject.SetActive(false);
                    }
                }

                // A size of zero would make the drift threshold zero, so 25 is used instead.
                if (targetSize == 0)
                {
                    targetSize = 25;
                }

                curHealth = curTarget.GetComponent<Health>();
                TargetHealth.gameObject.SetActive(true);

                // Color follows the layer of the collider that was hit, not the root's layer.
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Ally"))
                {
                    aim.color = Color.green;
                    HealthBar.color = Color.green;
                }
                else
                {
                    aim.color = Color.red;
                    HealthBar.color = Color.red;
                }

                EventManager.TargetChanged(curTarget);
            }

            // Refreshed on every hit, so when the ray misses, the last hit distance is kept for
            // LateUpdate.
            distance = hit.distance;
        }
    }

    /// <summary>
    /// Clears the lock, hides the health bar, returns the crosshair to centre and announces a null
    /// target.
    /// </summary>
    private void ResetTarget()
    {
        curTarget = null;
        curHealth = null;
        TargetHealth.gameObject.SetActive(false);
        AimCrosshair.position = Center.position;
        PreviousAimCrosshairPos = AimCrosshair.position;
        aim.color = Color.white;
        EventManager.TargetChanged(curTarget);
    }

    private void LateUpdate()
    {
        if (curTarget != null && curHealth != null)
        {
            // Nearer hits give a larger value. A hit at 375 gives 750 / 375 = 2, and one at 750
            // gives 1.
            var scalar = (1f / distance) * lockonRange;

            // Release happens on death, on drift, or on range. Drift divides the squared pixel gap
            // between crosshair and centre by scalar and compares it with 120 × targetSize. With
            // size 25 and scalar 2, a gap above about 77 px (6000 > 3000) releases. Range compares
            // the camera-to-target squared distance with 750² = 562500.
            if (!curHealth.IsAlive() || ((PreviousAimCrosshairPos - Center.position).sqrMagnitude / scalar) > (120f * targetSize) || (curTarget.position - mainCam.transform.position).sqrMagnitude > lockonRange * lockonRange)
            {
                ResetTarget();
                return;
            }

            var screenPos = (Vector2)mainCam.WorldToScreenPoint(curTarget.transform.position);

            // With scalar 2 the bar sits 20 + 20 = 40 px above the target's screen point.
            TargetHealth.position = new Vector3(screenPos.x, screenPos.y + targetHealthOffset + scalar * 10, 0);
            HealthBar.fillAmount = curHealth.CurrentHealth / curHealth.StartHealth;

            // The crosshair follows the target, so the next frame's drift test measures how far
            // the target has moved from the screen centre.
            PreviousAimCrosshairPos = new Vector3(screenPos.x, screenPos.y + scalar * 5, 0);
            AimCrosshair.position = PreviousAimCrosshairPos;
        }
        else if (curTarget != null || curHealth != null || TargetHealth.gameObject.activeInHierarchy == true)
        {
            ResetTarget();
        }
    }
    #endregion
}
