/*
 * Shows two floating info badges over map ships: one for the enabled ship nearest the player or
 * the screen centre, and one for the ship the player has targeted. Ships arrive through
 * MissionMapEvents registration disabled, and only become candidates once a show event enables
 * them. Each frame Update picks the nearest enabled ship, then places each badge in canvas space
 * over its ship, turns it to point at the player, scales it by the camera zoom and fills it from
 * the ship's MapShip data. previousTarget and previousPlayerTarget remember which ship each badge
 * last faded in for, so FadeIn plays only on a real change. The target badge is hidden whenever
 * the nearest badge already shows the same ship.
 */
namespace MissionMap
{
    using System.Collections.Generic;
    using UnityEngine;

    public class MissionMapShipInfo : MonoBehaviour
    {
        /// <summary>
        /// Instantiated twice in Awake, so it must carry both a RectTransform and a
        /// MissionMapShipInfoUI component.
        /// </summary>
        public GameObject ShipInfoPrefab;

        /// <summary>
        /// Holds one entry per registration, and entries are never removed; shipCount grows in step
        /// with its Count, and every loop here is bounded by it.
        /// </summary>
        private List<ShipInfo> shipInfo = new List<ShipInfo>();

        private int shipCount;

        /// <summary>
        /// target is the ship on the nearest badge this frame, and playerTarget is the ship set by
        /// OnShipTargeted; both hold ship root transforms.
        /// </summary>
        private Transform target;
        private Transform playerTarget;
        /// <summary>
        /// Each holds the ship its badge last faded in for (or was told to treat as shown), so
        /// comparing against it suppresses repeated fades.
        /// </summary>
        private Transform previousTarget;
        private Transform previousPlayerTarget;

        private RectTransform infoRect;
        private RectTransform targetInfoRect;

        private RectTransform canvasRect;
        private MissionMapShipInfoUI shipInfoUI;
        private MissionMapShipInfoUI targetShipInfoUI;

        private Camera mainCam;

        /// <summary>
        /// While true, Update skips the search and keeps whatever target already holds.
        /// </summary>
        private bool targetLockOn;

        private Transform player;
        /// <summary>
        /// Uniform scale for both badges, computed in OnCameraZoom and reapplied by Update each
        /// frame a badge is shown.
        /// </summary>
        private float currentZoom;
        private const float ZOOM_SCALE = 0.4f;


        private void OnEnable()
        {
            // Every subscription here is undone in OnDisable, so a disabled component receives no
            // map events.
            MissionMapEvents.OnRegisterShip += OnRegisterShip;
            MissionMapEvents.OnShipBecameInactive += OnHideIndividualShipInfo;
            MissionMapEvents.OnShipBecameActive += OnShowIndividualShipInfo;
            MissionMapEvents.OnShipTargeted += OnShipTargeted;
            MissionMapEvents.OnShipTargetReleased += OnTargetReleased;
            MissionMapEvents.OnCameraZoom += OnCameraZoom;
            MissionMapEvents.OnTutorialDisableShipInfo += OnTutorialDisableShipInfo;
        }


        private void OnDisable()
        {
            MissionMapEvents.OnRegisterShip -= OnRegisterShip;
            MissionMapEvents.OnShipBecameInactive -= OnHideIndividualShipInfo;
            MissionMapEvents.OnShipBecameActive -= OnShowIndividualShipInfo;
            MissionMapEvents.OnShipTargeted -= OnShipTargeted;
            MissionMapEvents.OnShipTargetReleased -= OnTargetReleased;
            MissionMapEvents.OnCameraZoom -= OnCameraZoom;
            MissionMapEvents.OnTutorialDisableShipInfo -= OnTutorialDisableShipInfo;
        }


        private void Awake()
        {
            // The root's RectTransform size converts viewport coordinates to anchored positions,
            // so the root is expected to be the canvas.
            canvasRect = transform.root.GetComponent<RectTransform>();
            mainCam = Camera.main;
            // Both badges are spawned hidden under this object; passing false keeps the prefab's
            // local layout instead of its world position.
            infoRect = Instantiate(ShipInfoPrefab, transform, false).GetComponent<RectTransform>();
            infoRect.gameObject.SetActive(false);
            shipInfoUI = infoRect.GetComponent<MissionMapShipInfoUI>();

            targetInfoRect = Instantiate(ShipInfoPrefab, transform, false).GetComponent<RectTransform>();
            targetInfoRect.gameObject.SetActive(false);
            targetShipInfoUI = targetInfoRect.GetComponent<MissionMapShipInfoUI>();
        }


        private void Start()
        {
            // Fetched once; when it is null, Update returns before touching either badge.
            player = MissionMapEvents.RequestPlayer();
        }


        private void Update()
        {
            if (!targetLockOn)
            {
                target = null;
                // minDist starts at infinity so the first enabled ship always wins; with no
                // enabled ship target stays null and the nearest badge hides.
                float minDist = float.PositiveInfinity;

                // With a free camera, ships are ranked by distance from the screen centre rather
                // than from the player.
                if (MissionMapEvents.RequestCameraTargetType() == CameraTarget.Free)
                {
                    Vector2 screenPosA = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
                    // As in the player branch, both badges stay as they were when there is no player.
                    if (player == null) return;
                    for (int i = 0; i < shipCount; i++)
                    {
                        if (!shipInfo[i].Enabled) continue;

                        // Subtracting (0.5, 0.5) centres viewport space, e.g. a ship at viewport
                        // (0.7, 0.5) scores 0.2² = 0.04.
                        Vector2 screenPosB = (Vector2)mainCam.WorldToViewportPoint(shipInfo[i].Target.position) -
                                             new Vector2(0.5f, 0.5f);
                        // The strict comparison keeps the earlier-registered ship on a tie.
                        if (minDist > screenPosB.sqrMagnitude)
                        {
                            screenPosA = screenPosB;
                            minDist = screenPosB.sqrMagnitude;
                            target = shipInfo[i].Target;
                        }
                    }
                }
                else
                {
                    Vector3 worldPosA = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                    if (player == null) return;
                    for (int i = 0; i < shipCount; i++)
                    {
                        if (!shipInfo[i].Enabled) continue;

                        // Squared world distance orders ships the same as true distance without a
                        // square root.
                        if (minDist > (shipInfo[i].Target.position - player.position).sqrMagnitude)
                        {
                            worldPosA = shipInfo[i].Target.position;
                            minDist = (worldPosA - player.position).sqrMagnitude;
                            target = shipInfo[i].Target;
                        }
                    }
                }
            }

            if (target == null)
            {
                infoRect.gameObject.SetActive(false);
            }
            else
            {
                // A newly nearest ship fades in unless it is the player's target; the branch at
                // the end of Update then sets previousTarget for that case.
                if (target != previousTarget && target != playerTarget)
                {
                    shipInfoUI.FadeIn();
                    previousTarget = target;
                }

                infoRect.gameObject.SetActive(true);
                // Viewport 0..1 maps to offsets from the canvas centre, e.g. x 0.75 on a 1920-wide
                // canvas gives 0.75 × 1920 − 960 = 480.
                Vector2 enp = mainCam.WorldToViewportPoint(target.position);

                enp = new Vector2(
                    enp.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
                    enp.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));

                // player is dereferenced here. Both search branches return earlier when it is
                // missing.
                Vector2 pp = mainCam.WorldToViewportPoint(player.position);

                pp = new Vector2(
                    pp.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
                    pp.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));

                infoRect.anchoredPosition = enp;
                infoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);

                // Atan2(dx, dy) measures, in degrees (57.29578 per radian), the direction from
                // badge to player clockwise from up; a player straight below gives 180, so the
                // badge gets z = 0.
                float angle = 57.29578f * Mathf.Atan2(pp.x - infoRect.anchoredPosition.x, pp.y - infoRect.anchoredPosition.y);
                infoRect.eulerAngles = new Vector3(0, 0, -angle + 180);
                // Giving the groups angle + 180 cancels the badge's 180 − angle, leaving each
                // group at its base rotation plus a full turn.
                shipInfoUI.SetCounterRotation(angle + 180);
                // The ship root must have a MapShip component; it is looked up every frame.
                EnemyShipData shipData = target.GetComponent<MapShip>().ShipData;
                shipInfoUI.SetLevel(shipData.Level);
                shipInfoUI.SetLevelBar(shipData.LevelBarAmount);
                shipInfoUI.SetCargo(shipData.CargoAmount, shipData.HasQuestItem());
                shipInfoUI.SetFaction(shipData.Faction, shipData.HasQuestFaction());
            }

            // The target badge hides when nothing is targeted or when the nearest badge already
            // shows that ship.
            if (playerTarget == null || playerTarget == target)
            {
                // Syncing here means that when the nearest badge moves to another ship, the target
                // badge takes over this one without fading in.
                previousPlayerTarget = playerTarget;
                if (target == playerTarget)
                {
                    // Marks the nearest badge as already showing this ship, so if the target is
                    // then released while the ship stays nearest, it does not fade in again.
                    previousTarget = playerTarget;
                }
                targetInfoRect.gameObject.SetActive(false);
            }
            else
            {
                if (playerTarget != previousPlayerTarget)
                {
                    targetShipInfoUI.FadeIn();
                    previousPlayerTarget = playerTarget;
                }

                targetInfoRect.gameObject.SetActive(true);
                Vector2 enp = mainCam.WorldToViewportPoint(playerTarget.position);

                enp = new Vector2(
                    enp.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
                    enp.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));

                Vector2 pp = mainCam.WorldToViewportPoint(player.position);

                pp = new Vector2(
                    pp.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f),
                    pp.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f));

                targetInfoRect.anchoredPosition = enp;
                float angle = 57.29578f * Mathf.Atan2(pp.x - targetInfoRect.anchoredPosition.x, pp.y - targetInfoRect.anchoredPosition.y);
                targetInfoRect.eulerAngles = new Vector3(0, 0, -angle + 180);
                targetShipInfoUI.SetCounterRotation(angle + 180);
                targetInfoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);
                EnemyShipData shipData = playerTarget.GetComponent<MapShip>().ShipData;
                targetShipInfoUI.SetLevel(shipData.Level);
                targetShipInfoUI.SetLevelBar(shipData.LevelBarAmount);
                targetShipInfoUI.SetCargo(shipData.CargoAmount, shipData.HasQuestItem());
                targetShipInfoUI.SetFaction(shipData.Faction, shipData.HasQuestFaction());
            }
        }


        private void OnShowIndividualShipInfo(Transform shipTransform)
        {
            for (int i = 0; i < shipCount; i++)
            {
                // Registration stores the root, so any child transform of a ship identifies it,
                // and every duplicate entry is toggled.
                if (shipTransform.root == shipInfo[i].Target)
                {
                    shipInfo[i].Enabled = true;
                }
            }
        }


        private void OnHideIndividualShipInfo(Transform shipTransform)
        {
            for (int i = 0; i < shipCount; i++)
            {
                if (shipTransform.root == shipInfo[i].Target)
                {
                    shipInfo[i].Enabled = false;
                }
            }
        }


        private void OnRegisterShip(Transform shipTransform)
        {
            // A ship registered twice gets a second entry; new entries stay unselectable until
            // OnShowIndividualShipInfo enables them.
            shipInfo.Add(new ShipInfo());
            shipInfo[shipInfo.Count - 1].Target = shipTransform.root;
            shipInfo[shipInfo.Count - 1].Enabled = false;
            shipCount++;
        }


        private void OnShipTargeted(Transform ship)
        {
            // When the nearest badge is showing the outgoing player target, recording it as
            // previousTarget stops that badge from fading in once the target changes.
            if (target == previousPlayerTarget)
            {
                previousTarget = previousPlayerTarget;
            }
            playerTarget = ship.root;
        }


        private void OnTargetReleased()
        {
            // Clearing previousPlayerTarget too makes the next targeted ship fade in.
            playerTarget = null;
            previousPlayerTarget = null;
        }


        private void OnCameraZoom(float zoom)
        {
            // Zoom 0 gives scale 1 and zoom 1 gives 1 − 0.4 = 0.6.
            currentZoom = 1f - (ZOOM_SCALE * zoom);
            // Applied at once so hidden badges already have the new size when they next appear.
            infoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);
            targetInfoRect.localScale = new Vector3(currentZoom, currentZoom, currentZoom);
        }


        private void OnTutorialDisableShipInfo()
        {
            // Deactivating this object also runs OnDisable, which unsubscribes every map event, so
            // nothing here turns it back on.
            shipInfoUI.gameObject.SetActive(false);
            targetShipInfoUI.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }


        /// <summary>
        /// Target is the ship's root transform, and Enabled decides whether the nearest-ship search
        /// may pick it.
        /// </summary>
        private class ShipInfo
        {
            public Transform Target;
            public bool Enabled;
        }
    }
}
