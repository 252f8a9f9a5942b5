/*
 * Keeps screen-space UI icons pinned over world objects on the mission map. Locations register
 * through MissionMapEvents: an icon is built from the location's prefab or assembled in code with
 * an image, name text and outline, and every icon gets a quest marker. Each LateUpdate projects
 * every target's world position into this UI's coordinates and fades icons near the player. Zoom
 * events rescale sizes and font sizes, quest, main-quest and inventory events show or hide quest
 * markers except on icons marked constant, and localization events refresh the names. Start must
 * obtain the player before the first LateUpdate, which reads the player's position.
 */
using UnityEngine;
using System.Collections.Generic;
using static Database;
using WelbeVel.Hub;
using WelbeVel.Quests;
using UnityEngine.UI;

namespace MissionMap
{
	public class MissionMapIcons : MonoBehaviour
	{
		/// <summary>
		/// The colours, fonts and font sizes apply only to icons built in code; prefab icons keep
		/// their own styling. QuestSprite is used for any icon that has no quest marker of its own.
		/// </summary>
		public Color IslandNameColor = Color.white;
		public Color SettlementNameColor = Color.white;
		public Color NameOutlineColor = Color.black;
		public Sprite QuestSprite;

		/// <summary>
		/// Name font size is interpolated by actualZoom: the Min value when the zoom value is 1,
		/// the Max value when it is 0.
		/// </summary>
		public float SettlementFontSizeMin = 18f;
		public float SettlementFontSizeMax = 23f;
		public float IslandFontSizeMin = 15f;
		public float IslandFontSizeMax = 20f;

		public Font SettlementNameFont;
		public Font IslandNameFont;

		/// <summary>
		/// The root object's RectTransform; its sizeDelta defines the coordinate space LateUpdate
		/// maps viewport positions into.
		/// </summary>
		private RectTransform ViewportRect;
		private List<MapIconUI> mapIcons = new List<MapIconUI>();

		private Camera mainCam;
		/// <summary>
		/// Multiplier for pixel sizes and offsets, 1 - 0.5 * zoom, so zoom 0 gives 1 and zoom 1
		/// gives 0.5. It starts at 0 in Awake, so code-built icons registered before the first zoom
		/// event have zero size until one arrives.
		/// </summary>
		private float scaledZoom;
		/// <summary>
		/// Equals 1 - zoom and drives the font size; it starts at 0, which selects the minimum font
		/// size.
		/// </summary>
		private float actualZoom;

		private bool mainQuestAvailable;

		private const float ZOOM_SCALE = 0.5f;
		private const float QUEST_ITEM_SIZE = 60f;
		private const float QUEST_POS_X = 0f;
		private const float QUEST_POS_Y = 6f;
		private const float NAME_POS_Y = 0f;

		/// <summary>
		/// Holds only the value from the most recently registered location.
		/// </summary>
		private bool constantQuestRequirement;

		/// <summary>
		/// Icons whose location always shows a quest marker; every quest-refresh handler skips them
		/// so their marker stays on.
		/// </summary>
		private HashSet<MapIconUI> constantQuestIcons = new HashSet<MapIconUI>();

		#region Unity Functions
		/// <summary>
		/// Each subscription here is undone in OnDisable; because the events are static, a handler
		/// left attached would keep being called after this component is disabled. Both hub quest
		/// events share one refresh handler.
		/// </summary>
		private void OnEnable()
		{
			MissionMapEvents.OnRegisterMapIcon += OnRegisterMapIcon;
			MissionMapEvents.OnRemoveMapIcon += OnRemoveMapIcon;
			HubEvents.OnQuestListUpdated += HubEvents_OnQuestListUpdated;
			HubEvents.OnMainQuestUpdated += HubEvents_OnQuestListUpdated;

			MissionMapEvents.OnCameraZoom += OnCameraZoom;
			MissionMapEvents.OnNewMainQuestAvailible += OnNewMainQuestAvailible;
			HubEvents.OnInventoryUpated += OnInventoryUpated;

			I2.Loc.LocalizationManager.OnLocalizeEvent += SetLocalizationText;
		}

		private void OnDisable()
		{
			MissionMapEvents.OnRegisterMapIcon -= OnRegisterMapIcon;
			MissionMapEvents.OnRemoveMapIcon -= OnRemoveMapIcon;
			HubEvents.OnQuestListUpdated -= HubEvents_OnQuestListUpdated;
			HubEvents.OnMainQuestUpdated -= HubEvents_OnQuestListUpdated;
			MissionMapEvents.OnCameraZoom -= OnCameraZoom;
			MissionMapEvents.OnNewMainQuestAvailible -= OnNewMainQuestAvailible;
			HubEvents.OnInventoryUpated -= OnInventoryUpated;

			I2.Loc.LocalizationManager.OnLocalizeEvent -= SetLocalizationText;
		}

		private void Awake()
		{
			mainCam = Camera.main;
			ViewportRect = this.transform.root.GetComponent<RectTransform>();
			scaledZoom = 0f;
		}

		private Transform playerTransform;

		/// <summary>
		/// Requested in Start, not Awake, and stored once. LateUpdate dereferences it every frame,
		/// so a player provider must already be subscribed to OnRequestPlayer when this runs.
		/// </summary>
		private void Start()
		{
			playerTransform = MissionMapEvents.RequestPlayer();
		}
		#endregion Unity Functions

		/// <summary>
		/// Re-evaluates every non-constant icon's quest marker against QuestManager.
		/// </summary>
		private void HubEvents_OnQuestListUpdated()
		{
			int mapIconCount = mapIcons.Count;

			for (int i = 0; i < mapIconCount; i++)
			{
				MapIconUI _mapIcon = mapIcons[i];

				// A destroyed Unity object compares equal to null, so icons destroyed elsewhere
				// are skipped instead of throwing.
				if (_mapIcon != null)
				{
					bool containsLocation = QuestManager.IsLocationRequiredByQuest(_mapIcon.LocationID);

					if (!constantQuestIcons.Contains(_mapIcon))
					{
						_mapIcon.QuestRect.gameObject.SetActive(QuestManager.IsLocationRequiredByQuest(_mapIcon.LocationID));
					}
				}
			}
		}

		private void OnRegisterMapIcon(Transform iconLocation, Location location, Vector2 offset)
		{
			MapIconUI _mapIcon = null;

			if (location.MapIconPrefab != null)
			{
				// The prefab path sets no sizes and no name text here; such icons are rescaled
				// only through their own CameraZoom.
				GameObject iconObj = GameObject.Instantiate(location.MapIconPrefab.gameObject, this.transform);
				_mapIcon = iconObj.GetComponent<MapIconUI>();
	
				RectTransform iconRect = iconObj.transform as RectTransform;

				_mapIcon.Target = iconLocation;
				_mapIcon.IconSize = location.IconSize;
				_mapIcon.Offset = offset;
				mapIcons.Add(_mapIcon);
			}
			else
			{
				// With no prefab, the icon is assembled from code: an Image for the sprite plus a
				// child Text with an Outline for the name.
				GameObject iconObj = new GameObject("MapIcon", new System.Type[]{typeof(RectTransform), typeof(Image)});
				iconObj.transform.SetParent(this.transform, false);
				DefaultMapIconUI defaultMapIcon = iconObj.AddComponent<DefaultMapIconUI>();
				_mapIcon = defaultMapIcon;
                RectTransform iconRect = iconObj.transform as RectTransform;

                defaultMapIcon.Target = iconLocation;
				defaultMapIcon.IconSize = location.IconSize;
				defaultMapIcon.Offset = offset;
				// Size is the integer value of IconSize times scaledZoom; for example, an IconSize
				// of 64 at scaledZoom 0.8 gives 51.2 by 51.2.
				iconRect.sizeDelta = new Vector2((((int)defaultMapIcon.IconSize) * scaledZoom), (((int)defaultMapIcon.IconSize) * scaledZoom));
				mapIcons.Add(defaultMapIcon);

				defaultMapIcon.Image = iconObj.GetComponent<Image>();
				if (location.SpriteIcon != null)
				{
					defaultMapIcon.Image.sprite = location.SpriteIcon;
				}
				else
				{
					// Without a sprite the Image is disabled, but the object still carries the
					// name text and the quest marker.
					defaultMapIcon.Image.enabled = false;
				}
				iconRect.sizeDelta = new Vector2((((int)defaultMapIcon.IconSize) * scaledZoom), (((int)defaultMapIcon.IconSize) * scaledZoom));
				defaultMapIcon.Image.raycastTarget = false;
				defaultMapIcon.Image.preserveAspect = true;

				defaultMapIcon.Offset = offset;

				GameObject nameObj = new GameObject("NameText", new System.Type[]{typeof(RectTransform), typeof(Text), typeof(Outline)});
				nameObj.transform.SetParent(iconObj.transform);
				defaultMapIcon.NameText = nameObj.GetComponent<Text>();
				defaultMapIcon.NameText.raycastTarget = false;
				defaultMapIcon.NameText.enabled = false;
				// Hub and Settlement share settlement styling, Island uses island styling, and any
				// other type shows no name.
				switch (location.LocationType)
				{
					case LocationType.Hub:
					case LocationType.Settlement:
						defaultMapIcon.DisplayName = true;
						defaultMapIcon.FontSizeMin = SettlementFontSizeMin;
						defaultMapIcon.FontSizeMax = SettlementFontSizeMax;
						defaultMapIcon.NameText.color = SettlementNameColor;
						defaultMapIcon.NameText.font = SettlementNameFont;
						break;
					case LocationType.Island:
						defaultMapIcon.DisplayName = true;
						defaultMapIcon.FontSizeMin = IslandFontSizeMin;
						defaultMapIcon.FontSizeMax = IslandFontSizeMax;
						defaultMapIcon.NameText.color = IslandNameColor;
						defaultMapIcon.NameText.font = IslandNameFont;
						break;
					default:
						defaultMapIcon.DisplayName = false;
						break;

				}

				if (defaultMapIcon.DisplayName)
				{
					defaultMapIcon.NameText.enabled = true;
					defaultMapIcon.LocationID = location.LocationID;
					defaultMapIcon.NameText.text = GetGameplayNames.GetLocationName(location.LocationID);
					// Example: with settlement sizes 18 to 23 and actualZoom 0.6, the size is 18 +
					// 5 * 0.6 = 21.
					defaultMapIcon.NameText.fontSize = Mathf.RoundToInt(defaultMapIcon.FontSizeMin + ((defaultMapIcon.FontSizeMax - defaultMapIcon.FontSizeMin) * actualZoom));
					defaultMapIcon.NameText.alignment = TextAnchor.LowerCenter;
					defaultMapIcon.NameText.horizontalOverflow = HorizontalWrapMode.Overflow;
					defaultMapIcon.NameText.verticalOverflow = VerticalWrapMode.Overflow;
					defaultMapIcon.NameRect = nameObj.GetComponent<RectTransform>();
					defaultMapIcon.NameRect.pivot = new Vector2(0.5f, 0f);
					// The pivot is bottom-centre and the default anchors are centred, so a y of
					// half the icon size puts the name's bottom edge on the icon's top edge;
					// IconSize 64 at scaledZoom 0.8 gives 25.6.
					defaultMapIcon.NameRect.anchoredPosition = new Vector2(0f * scaledZoom, ((int)defaultMapIcon.IconSize / 2f) * scaledZoom);
					defaultMapIcon.NameRect.localScale = new Vector3(1f, 1f, 1f);

					defaultMapIcon.Outline = nameObj.GetComponent<Outline>();
					defaultMapIcon.Outline.effectColor = NameOutlineColor;
				}
			}

			// Shared by both paths; these fields are set after construction so prefab icons
			// receive them too.
			_mapIcon.LocationType = location.LocationType;
			_mapIcon.LocationID = location.LocationID;
			_mapIcon.ShopData = location.ShopData;

			// Overwritten on every registration; each icon's own requirement is kept in
			// constantQuestIcons.
			constantQuestRequirement = location.ConstantQuestRequirement;
			if (constantQuestRequirement)
			{
				constantQuestIcons.Add(_mapIcon);
			}

			//Quest Icon For All
			if (_mapIcon.QuestRect == null)
			{
				GameObject questObj = new GameObject("MapIcon", new System.Type[]{typeof(RectTransform), typeof(Image)});
				questObj.transform.SetParent(_mapIcon.transform, false);
				RectTransform questRect = questObj.GetComponent<RectTransform>();
				Image questImage = questObj.GetComponent<Image>();

				questImage.sprite = QuestSprite;
				// Pivot and anchors at the top-right corner pin the marker to the icon's
				// top-right, shifted up by QUEST_POS_Y * scaledZoom.
				questRect.pivot = new Vector2(1f, 1f);
				questRect.anchorMax = new Vector2(1f, 1f);
				questRect.anchorMin = new Vector2(1f, 1f);
				questRect.sizeDelta = new Vector2((QUEST_ITEM_SIZE) * scaledZoom, (QUEST_ITEM_SIZE) * scaledZoom);
				questRect.anchoredPosition = new Vector2(QUEST_POS_X * scaledZoom, QUEST_POS_Y * scaledZoom);
				questImage.raycastTarget = false;
				questImage.preserveAspect = true;

				_mapIcon.QuestRect = questRect;
			}

			// A constant-requirement marker is always shown; otherwise it is shown only while
			// QuestManager says a quest requires the location.
			if (constantQuestRequirement)
			{
				_mapIcon.QuestRect.gameObject.SetActive(true);
			}
			else
			{
				_mapIcon.QuestRect.gameObject.SetActive(QuestManager.IsLocationRequiredByQuest(location.LocationID));
			}
				

			// Called last, once the target, offset, location data and quest marker are all in
			// place.
			_mapIcon.UpdateMapIcon();

		}

		/// <summary>
		/// The icon is deactivated, not destroyed, and removed from both collections so that later
		/// refreshes and LateUpdate no longer touch it.
		/// </summary>
		private void OnRemoveMapIcon(Transform iconTransform)
		{
			int index = mapIcons.FindIndex(x => x.Target == iconTransform);

			if (index != -1)
			{
				mapIcons[index].gameObject.SetActive(false);
				constantQuestIcons.Remove(mapIcons[index]);
				mapIcons.RemoveAt(index);
			}
		}

		/// <summary>
		/// Viewport coordinates run from 0 to 1 and are shifted to be centred. For example, (0.75,
		/// 0.5) on a 1920 by 1080 rect gives (480, 0); the offset is then added, scaled by zoom.
		/// </summary>
		private void LateUpdate()
		{
			for (int i = 0; i < mapIcons.Count; i++)
			{
				Vector2 viewportPos = mainCam.WorldToViewportPoint(mapIcons[i].Target.position);
				Vector2 proportionalPos = new Vector2(viewportPos.x * ViewportRect.sizeDelta.x - (ViewportRect.sizeDelta.x * 0.5f), viewportPos.y * ViewportRect.sizeDelta.y - (ViewportRect.sizeDelta.y * 0.5f));
				(mapIcons[i].transform as RectTransform).anchoredPosition = proportionalPos + (mapIcons[i].Offset * scaledZoom);

				// Comparing squared distances against 100² (10000) avoids a square root. Icons
				// within 100 units of the player fade toward half alpha at a rate of
				// unscaledDeltaTime * 4, so the fade continues while Time.timeScale is 0.
				if (Vector3.SqrMagnitude(playerTransform.position - mapIcons[i].Target.position) < Mathf.Pow(100f, 2f))
				{
					mapIcons[i].SetAlpha(Mathf.Lerp(mapIcons[i].GetAlpha(), 0.5f, Time.unscaledDeltaTime * 4f));
					continue;
				}
				else
				{
					mapIcons[i].SetAlpha(Mathf.Lerp(mapIcons[i].GetAlpha(), 1f, Time.unscaledDeltaTime * 4f));
					continue;
				}
			}
		}

		/// <summary>
		/// Example: zoom 0.4 gives scaledZoom 0.8 and actualZoom 0.6, so the quest markers become
		/// 48 by 48 and settlement names use size 21.
		/// </summary>
		private void OnCameraZoom(float zoom)
		{
			scaledZoom = 1f - (ZOOM_SCALE * zoom);
			actualZoom = 1f - zoom;
			for (int i = 0; i < mapIcons.Count; i++)
			{
				DefaultMapIconUI defaultMapIcon = mapIcons[i] as DefaultMapIconUI;

				if (defaultMapIcon != null)
				{
					(mapIcons[i].transform as RectTransform).sizeDelta = new Vector2((((int)mapIcons[i].IconSize) * scaledZoom), (((int)mapIcons[i].IconSize) * scaledZoom));

					if (defaultMapIcon.DisplayName)
					{
						defaultMapIcon.NameRect.anchoredPosition = new Vector2(0f * scaledZoom, ((int)mapIcons[i].IconSize / 2f) * scaledZoom);
						defaultMapIcon.NameText.fontSize = Mathf.RoundToInt(defaultMapIcon.FontSizeMin + ((defaultMapIcon.FontSizeMax - defaultMapIcon.FontSizeMin) * actualZoom));
					}

					mapIcons[i].QuestRect.sizeDelta = new Vector2((QUEST_ITEM_SIZE) * scaledZoom, (QUEST_ITEM_SIZE) * scaledZoom);
					mapIcons[i].QuestRect.anchoredPosition = new Vector2(QUEST_POS_X * scaledZoom, QUEST_POS_Y * scaledZoom);
				}
				else
				{
					// Icons that are not built in code scale themselves from the scaledZoom value.
					mapIcons[i].CameraZoom(scaledZoom);
				}
			}
		}

		/// <summary>
		/// Only the first Hub icon found is affected, and not when it is a constant-requirement
		/// icon.
		/// </summary>
		private void OnNewMainQuestAvailible(bool questAvailible)
		{
			mainQuestAvailable = questAvailible;

			int hubIndex = mapIcons.FindIndex(x => x.LocationType == LocationType.Hub);

			if (hubIndex != -1 && !constantQuestIcons.Contains(mapIcons[hubIndex]))
			{
				mapIcons[hubIndex].QuestRect.gameObject.SetActive(questAvailible);
			}			
		}

		/// <summary>
		/// Same re-evaluation as the quest-list handler, which lets an inventory change alter
		/// whether a location still needs a marker.
		/// </summary>
		private void OnInventoryUpated()
		{
			for (int i = 0; i < mapIcons.Count; i++)
			{
				if (constantQuestIcons.Contains(mapIcons[i]))
				{
					continue;
				}

				mapIcons[i].QuestRect.gameObject.SetActive(QuestManager.IsLocationRequiredByQuest(mapIcons[i].LocationID));
			}
		}

		/// <summary>
		/// Only code-built icons are updated; icons with LocationID.None are skipped, and others
		/// are re-localized even when their name text is disabled.
		/// </summary>
		private void SetLocalizationText()
		{
			for (int i = mapIcons.Count - 1; i >= 0; i--)
			{
				DefaultMapIconUI iconUI = mapIcons[i] as DefaultMapIconUI;

				if (iconUI != null)
				{
					if (iconUI.LocationID != LocationID.None)
					{
						iconUI.NameText.text = GetGameplayNames.GetLocationName(iconUI.LocationID);
					}
				}
			}
		}
    }
}
