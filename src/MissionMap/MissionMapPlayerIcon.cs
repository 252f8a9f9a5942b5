/*
 * Places screen-space markers on a canvas every frame for the player ship, the port, a convoy's
 * delivery settlement and an escorted ally. Each target's world position is projected by the main
 * camera to viewport space and centred on zero. It is then either mapped straight to canvas
 * coordinates or, when off screen, pushed out along its direction to the viewport edge and scaled
 * by screenScale. Mission map events switch the settlement and ally targets on and off, and they
 * suspend the player marker while the camera moves to a target.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Quests;

namespace MissionMap
{
	public class MissionMapPlayerIcon : MonoBehaviour
	{
		public RectTransform PlayerIcon;
		public GameObject IconOffScreen;
		public GameObject IconOnScreen;
		public RectTransform PlayerArrow;

	    public RectTransform PortIcon;
	    public RectTransform PortArrow;

        public RectTransform SettlementIcon;
        public RectTransform SettlementArrow;

        public RectTransform AllyHealthBar;
        public Image AllyHealthImage;
	    public Vector3 AllyHealthOffset = new Vector3(0,-40,0);

		public GameObject SettlementOnScreen;
        public GameObject SettlementOffScreen;

		/// <summary>
		/// Per-axis multiplier applied only to edge-clamped, off-screen positions; on-screen
		/// positions are not scaled.
		/// </summary>
		public Vector2 screenScale;

		private Transform playerTransform;
        private Transform portTransform;
        private Transform settlementTransform;
		private Transform allyTransform;
        
		private RectTransform canvasRect;
		private Camera mainCam;
		private CameraTarget cameraTarget;
        private bool showSettlementQuest;
		private bool showAllyHealth;

		private void OnEnable()
		{
			MissionMapEvents.OnCameraTargetChanged += OnCameraTargetChanged;
			MissionMapEvents.OnSpawnConvoyAttackers += this.MissionMapEvents_OnSpawnConvoyAttackers;
			MissionMapEvents.OnRegisterAlly += this.MissionMapEvents_OnRegisterAlly;
			MissionMapEvents.OnDespawnAlly += this.MissionMapEvents_OnDespawnAlly;
		    // OnDespawnAlly has two handlers here: one hides the ally bar, and OnConvoyComplete
		    // clears the settlement target.
		    MissionMapEvents.OnDespawnAlly += this.OnConvoyComplete;
		}

	    private void OnDisable()
		{
			MissionMapEvents.OnCameraTargetChanged -= OnCameraTargetChanged;
			MissionMapEvents.OnSpawnConvoyAttackers -= this.MissionMapEvents_OnSpawnConvoyAttackers;
			MissionMapEvents.OnRegisterAlly -= this.MissionMapEvents_OnRegisterAlly;
			MissionMapEvents.OnDespawnAlly -= this.MissionMapEvents_OnDespawnAlly;
		    MissionMapEvents.OnDespawnAlly -= this.OnConvoyComplete;
		}

		private void Start()
		{
			// Update reads this transform's position every frame unless the camera target is
			// MoveToTarget.
			playerTransform = MissionMapEvents.RequestPlayer();
            // The port is optional: with no object tagged MissionMapPort, portTransform stays null
            // and Update keeps the port icon hidden.
            GameObject portObject = GameObject.FindGameObjectWithTag("MissionMapPort");
            if (portObject != null)
			{
                portTransform = portObject.transform;
			}
            
            // Canvas size comes from the root of the player icon's hierarchy, so that root must
            // carry a RectTransform whose sizeDelta is the canvas size.
            canvasRect = PlayerIcon.root.GetComponent<RectTransform>();
			mainCam = Camera.main;
            // Both player markers start hidden; the first Update shows whichever one fits the
            // player's position.
            IconOffScreen.SetActive(false);
            IconOnScreen.SetActive(false);
		}

		void Update()
		{
            // Player Icon values
			Vector3 actualPos = new Vector2(0, 0);
			Vector3 viewportPos;
			// While the camera travels to a target, the player marker is neither moved nor
			// toggled; OnCameraTargetChanged has already hidden it.
			if (cameraTarget != CameraTarget.MoveToTarget)
			{
				viewportPos = mainCam.WorldToViewportPoint(playerTransform.position);
                // Points behind the camera project mirrored through the centre, so reflecting them
                // back keeps the arrow on the correct side; they are always off screen.
                bool behindCamera = viewportPos.z < 0;
                if (behindCamera)
                    viewportPos = new Vector3(1f - viewportPos.x, 1f - viewportPos.y, -viewportPos.z);
				// Shifts so the screen centre is the origin; on-screen points then lie within -0.5
				// to 0.5 on each axis.
				viewportPos = new Vector2(viewportPos.x - 0.5f, viewportPos.y - 0.5f);

                if (behindCamera || Mathf.Abs(viewportPos.x) > 0.5f || Mathf.Abs(viewportPos.y) > 0.5f)
				{
                    IconOffScreen.SetActive(true);
                    IconOnScreen.SetActive(false);
					// Scaling by the larger axis puts the point on the viewport border along the
					// same direction from the centre. Example: centred (0.8, 0.1) is scaled by
					// 0.5/0.8 = 0.625 to (0.5, 0.0625) and shifted back to (1.0, 0.5625); on an
					// 800 by 600 canvas that gives (400 * screenScale.x, 37.5 * screenScale.y).
					if (Mathf.Abs(viewportPos.x) > Mathf.Abs(viewportPos.y))
						viewportPos = viewportPos * (0.5f / Mathf.Abs(viewportPos.x));
					else
						viewportPos = viewportPos * (0.5f / Mathf.Abs(viewportPos.y));
					viewportPos = new Vector2(viewportPos.x + 0.5f, viewportPos.y + 0.5f);
					actualPos = new Vector2((viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x, (viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y);
				}
				else
				{
                    IconOffScreen.SetActive(false);
                    IconOnScreen.SetActive(true);
					viewportPos = new Vector2(viewportPos.x + 0.5f, viewportPos.y + 0.5f);
					// On screen, the viewport point maps linearly onto the canvas with its centre
					// at zero, and screenScale is not applied.
					actualPos = new Vector2(viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
				}

				PlayerIcon.anchoredPosition = actualPos;
				// 57.29578 converts radians to degrees. Atan2 with x first measures the angle
				// clockwise from the canvas up axis, and it is negated because a positive Z
				// rotation turns counterclockwise. A marker at (400, 0) gives 90, so the arrow
				// gets Z = -90.
				float angle = 57.29578f * Mathf.Atan2(PlayerIcon.anchoredPosition.x, PlayerIcon.anchoredPosition.y);
				PlayerArrow.eulerAngles = new Vector3(0, 0, -angle);
			}

            // Port Icon values.
            if (portTransform != null)
			{
                // The port uses the same projection and reflection as the player, but it is shown
                // only while the port is off screen; there is no on-screen port marker.
                viewportPos=mainCam.WorldToViewportPoint(portTransform.position);

                bool behindCamera = viewportPos.z < 0;
                if (behindCamera)
                    viewportPos = new Vector3(1f - viewportPos.x, 1f - viewportPos.y, -viewportPos.z);
                viewportPos=new Vector2(viewportPos.x - 0.5f, viewportPos.y - 0.5f);

                if(behindCamera || Mathf.Abs(viewportPos.x) > 0.5f || Mathf.Abs(viewportPos.y) > 0.5f)
				{
                    PortIcon.gameObject.SetActive(true);
					if (Mathf.Abs(viewportPos.x) > Mathf.Abs(viewportPos.y))
						viewportPos = viewportPos * (0.5f / Mathf.Abs(viewportPos.x));
					else
						viewportPos = viewportPos * (0.5f / Mathf.Abs(viewportPos.y));
					viewportPos = new Vector2(viewportPos.x + 0.5f, viewportPos.y + 0.5f);
					actualPos = new Vector2((viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x, (viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y);
				}
				else
				{
                    PortIcon.gameObject.SetActive(false);
				}
			}
            else if(PortIcon.gameObject.activeSelf)
            {
                PortIcon.gameObject.SetActive(false);
            }

		    // The position and arrow are written every frame, whether or not the port icon is
		    // active.
		    PortIcon.anchoredPosition = actualPos;
            float portIconAngle = 57.29578f * Mathf.Atan2(PortIcon.anchoredPosition.x, PortIcon.anchoredPosition.y);
            PortArrow.eulerAngles = new Vector3(0, 0, -portIconAngle);

		    // The settlement marker needs both the quest flag and a resolved transform; like the
		    // player marker, it has on-screen and off-screen forms.
		    if (showSettlementQuest && settlementTransform != null)
		    {
                if (!SettlementIcon.gameObject.activeSelf)
                {
                    SettlementIcon.gameObject.SetActive(true);
                }
                viewportPos = mainCam.WorldToViewportPoint(settlementTransform.position);

                bool behindCamera = viewportPos.z < 0;
                if (behindCamera)
                    viewportPos = new Vector3(1f - viewportPos.x, 1f - viewportPos.y, -viewportPos.z);
                viewportPos = new Vector2(viewportPos.x - 0.5f, viewportPos.y - 0.5f);

                if (behindCamera || Mathf.Abs(viewportPos.x) > 0.5f || Mathf.Abs(viewportPos.y) > 0.5f)
                {
                    SettlementOffScreen.SetActive(true);
                    SettlementOnScreen.SetActive(false);
                    if (Mathf.Abs(viewportPos.x) > Mathf.Abs(viewportPos.y))
                        viewportPos = viewportPos * (0.5f / Mathf.Abs(viewportPos.x));
                    else
                        viewportPos = viewportPos * (0.5f / Mathf.Abs(viewportPos.y));
                    viewportPos = new Vector2(viewportPos.x + 0.5f, viewportPos.y + 0.5f);
                    actualPos = new Vector2((viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f) * screenScale.x, (viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f) * screenScale.y);
                }
                else
                {
                    SettlementOffScreen.SetActive(false);
                    SettlementOnScreen.SetActive(true);
                    viewportPos = new Vector2(viewportPos.x + 0.5f, viewportPos.y + 0.5f);
                    actualPos = new Vector2(viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
                }
		    }
            else if(SettlementIcon.gameObject.activeSelf)
            {
                SettlementIcon.gameObject.SetActive(false);
            }

            SettlementIcon.anchoredPosition = actualPos;
            var settlementIconAngle = 57.29578f * Mathf.Atan2(SettlementIcon.anchoredPosition.x, SettlementIcon.anchoredPosition.y);
            SettlementArrow.eulerAngles = new Vector3(0, 0, -settlementIconAngle);

		    if (showAllyHealth && allyTransform != null)
		    {
		        viewportPos = mainCam.WorldToViewportPoint(allyTransform.position);

		        bool behindCamera = viewportPos.z < 0;

		        viewportPos = new Vector2(viewportPos.x - 0.5f, viewportPos.y - 0.5f);

                // The ally bar has no edge form: it is hidden while the ally is off-screen or
                // behind the camera.
                if(behindCamera || Mathf.Abs(viewportPos.x) > 0.5f || Mathf.Abs(viewportPos.y) > 0.5f)
				{
					if (AllyHealthBar.gameObject.activeSelf)
					{
                        AllyHealthBar.gameObject.SetActive(false);
					}
				}
				else
				{
					if (!AllyHealthBar.gameObject.activeSelf)
					{
                        AllyHealthBar.gameObject.SetActive(true);
					}
					viewportPos = new Vector2(viewportPos.x + 0.5f, viewportPos.y + 0.5f);
					actualPos = new Vector2(viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
                    // The offset is in canvas units; the default (0, -40, 0) puts the bar 40 units
                    // below the ally's projected point.
                    AllyHealthBar.anchoredPosition = actualPos + AllyHealthOffset;
				}
		    }
            else if(AllyHealthBar.gameObject.activeSelf)
            {
                AllyHealthBar.gameObject.SetActive(false);
            }
		}

		private void OnCameraTargetChanged(CameraTarget target)
		{
			cameraTarget = target;
			// The markers must be hidden here because Update skips the player section entirely
			// while in this state.
			if (cameraTarget == CameraTarget.MoveToTarget)
			{
                IconOffScreen.SetActive(false);
                IconOnScreen.SetActive(false);
			}
		}

		public void OnIconClicked()
		{
			// Forwards a click on the player marker to the mission map event hub.
			MissionMapEvents.PlayerClicked();
		}

		public void OnPortClicked()
		{
			MissionMapEvents.PortClicked();
		}

	    private void MissionMapEvents_OnSpawnConvoyAttackers(SettlementConvoyQuest item)
	    {
	        // The settlement is looked up from the quest's delivery location; a null result keeps
	        // the settlement marker off.
	        settlementTransform = MissionMapEvents.RequestSettlementLocation(item.DeliveryLocation);
	        showSettlementQuest = settlementTransform != null;
	    }

		private void MissionMapEvents_OnRegisterAlly(Transform ally)
		{
			showAllyHealth = true;
			// The fill is taken once at registration from PlayerData.ConvoyHealthModifier; Update
			// moves the bar but does not refresh the fill.
			AllyHealthImage.fillAmount = PlayerData.ConvoyHealthModifier;
			allyTransform = ally;
		}

		private void MissionMapEvents_OnDespawnAlly(Transform ally)
		{
			showAllyHealth = false;
			allyTransform = null;
            AllyHealthBar.gameObject.SetActive(false);
		}

		private void OnConvoyComplete(Transform item)
		{
			settlementTransform = null;
            showSettlementQuest = false;
		}
	}
}
