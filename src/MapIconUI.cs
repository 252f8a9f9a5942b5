/*
 * Base UI for one map icon. It holds the icon's placement and location data and shows one quest
 * image per requested quest category. It scales itself with the camera zoom and fades through an
 * optional CanvasGroup. SetQuestIcon keeps a list of quest icons that only grows: it reuses
 * entries it already has and instantiates QuestIconPrefab only for categories it has not seen yet.
 * The other virtual members are hooks for subclasses, and the base UpdateMapIcon does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.Tools;

public class MapIconUI : MonoBehaviour
{
    [Header("MapIconUI")]
    public CanvasGroup CanvasGroup;
    public MinMax ZoomScale;
    public RectTransform QuestRect;
    public GameObject QuestIconPrefab;

    /// <summary>
    /// Every quest icon created so far, hidden or shown. Entries are never removed, so each
    /// category is instantiated at most once per icon.
    /// </summary>
    protected List<QuestIcon> _questIcons = new List<QuestIcon>();

    public Vector2      Offset { get; set; }
    public Transform    Target { get; set; }
    public ShopData     ShopData { get; set; }
    public MapIconSize  IconSize { get; set; }
    public LocationType LocationType { get; set; }
    public LocationID   LocationID { get; set; }

    public virtual void UpdateMapIcon()
    {
    }

    public virtual void SetQuestIcon(QuestCategoryType[] questCategory)
    {
        // Collects the icons that stay visible after the first pass, so the second pass can tell
        // which requested categories still need an image.
        List<QuestIcon> headerQuestIcon = new List<QuestIcon>();

        for (int i = 0; i < _questIcons.Count; i++)
        {
            if (questCategory.Contains(_questIcons[i].QuestCategory))
            {
                _questIcons[i].Icon.gameObject.SetActive(true);
                headerQuestIcon.Add(_questIcons[i]);
            }
            else
            {
                _questIcons[i].Icon.gameObject.SetActive(false);
            }
        }

        // Creates an image for each requested category that has none yet. Each new entry goes into
        // headerQuestIcon right away, so a category listed twice in the array, for example { A, A
        // }, produces only one new icon.
        for (int j = 0; j < questCategory.Length; j++)
        {
            if (headerQuestIcon.Find(a => a.QuestCategory == questCategory[j]) == null)
            {
                QuestIcon retrievedQuestIcon    = new QuestIcon();
                retrievedQuestIcon.QuestCategory= questCategory[j];
                var QuestRectChild              = Instantiate(QuestIconPrefab, transform);
                retrievedQuestIcon.Icon         = QuestRectChild.GetComponent<Image>();
                _questIcons.Add(retrievedQuestIcon);
                headerQuestIcon.Add(retrievedQuestIcon);
            }
        }
    }

    public class QuestIcon
    {
        public Image Icon;
        public QuestCategoryType QuestCategory;
    }
    #region Zoom In/Out Map Reference

    public virtual void CameraZoom(float value)
    {
        // Scales uniformly by whatever ZoomScale gives for the zoom value, so the icon grows and
        // shrinks with the map camera.
        transform.localScale = Vector3.one * ZoomScale.Lerp(value);
    }

    #endregion

    public virtual void SetAlpha(float alpha)
    {
        // Out-of-range input is clamped first. For example, 1.5 becomes 1 and -0.2 becomes 0.
        alpha = Mathf.Clamp01(alpha);
        if (CanvasGroup != null)
        {
            CanvasGroup.alpha = alpha;
        }
    }

    public virtual float GetAlpha()
    {
        if (CanvasGroup != null)
        {
            return CanvasGroup.alpha;
        }
        else
        {
            // With no CanvasGroup assigned the icon reports itself as fully transparent, and
            // SetAlpha quietly does nothing.
            return 0f;
        }
    }
}
