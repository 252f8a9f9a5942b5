using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Equipment;

/// <summary>
/// List cell for one ItemData. A tap toggles selection. A press that moves far enough becomes a
/// drag, reported through onDragStarted, onDragging and onDragEnded.
/// </summary>
public class PartScrollItem : MenuPart<ItemData>
{
    [Header("Item Properties")] public GameObject Holder;
    public Image Icon;
    public Image RarityBorder;
    public GameObject LevelContainer;
    public Text Level;

    PartScroll _rect;
    bool pointerDown;

    // onClick has no event data and obscures ScrollPool.OnItemSelected
    // since pointer events and click event are different, need to handle seperately
    public override void OnPointerDown(PointerEventData eventData = null)
    {
        base.OnPointerDown(eventData);

        pointerDown = true;
        escapeCanceled = false;

        // if the user drags or scrolls, this becomes a drag event
        // if not and we get OnPointerUp, this becomes a select
        StartCoroutine(SetDraggedPosition(eventData));

        // Escape while the pointer is held cancels the press. It runs OnPointerUp with the escape
        // flag set, so neither it nor the real pointer up selects or deselects. It is unregistered
        // in OnPointerUp, and the flag is cleared by the next press.
        Singleton<EscapeHandler>.Instance.Register((int)EscapableMenu.DragMenu, () =>
        {
            escapeCanceled = true;
            OnPointerUp();
        });
    }

    bool escapeCanceled;

    /// <summary>
    /// Pointer up and not dragging: select/deselect
    /// Pointer up and dragging: drag end
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData = null)
    {
        base.OnPointerUp(eventData);

        // if we dragged and let go
        if (dragging)
        {
            if (onDragEnded != null) onDragEnded(eventData);
        }
        else if (escapeCanceled)
        {
            // The press was cancelled: no toggle, also on the real pointer up that follows.
        }
        else  // we didn't drag, but tapped
        {
            if (!Selected) Select();
            else DoDeselect();
        }

        // A drag turns Interactable off, and it is turned back on here.
        Interactable = true;
        // Clearing pointerDown ends the SetDraggedPosition loop, which then resets dragging and
        // dragValue for the next press.
        pointerDown = false;
        Singleton<EscapeHandler>.Instance.UnRegister((int)EscapableMenu.DragMenu, true);
    }

    bool dragging;
    float dragValue;

    /// <summary>
    /// Whole drag event observer. Works per frame, capturing changes in mouse position and triggering the appropriate events.
    /// </summary>
    protected virtual IEnumerator SetDraggedPosition(PointerEventData eventData)
    {
        while (pointerDown)
        {
            //see if we are beginning drag
            if (!dragging)
            {
                // Squared movement adds up over frames, and the press becomes a drag once the
                // total passes 20. For example, 3 px per frame adds 9 each frame, so it crosses on
                // the third frame (27).
                dragValue += eventData.delta.sqrMagnitude;

                if (dragValue > 20)
                {
                    dragging = true;

                    Interactable = false;

                    if (onDragStarted != null)
                        onDragStarted.Invoke(this, eventData);
                }
            }

            if (dragging)
            {
                onDragging(eventData);
            }

            // Movement is sampled once per frame until the pointer is released.
            yield return new WaitForEndOfFrame();
        }

        dragging = false;
        dragValue = 0;

        yield return null;
    }

    Color opaqueColor = new Color(1, 1, 1, 1);
    Color opacityColor = new Color(1, 1, 1, 0.25f);

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    public override void SetPart(ItemData part)
    {
        base.SetPart(part);

        RefreshLabels();
    }

    // used only for lists of things which are already created/allocated, like inventory/warehouse parts
    public override void SetPart(ItemData part, List<ItemData> allData, int placement)
    {
        base.SetPart(part, allData, placement);
    }

    public override void RefreshLabels()
    {
        // Labels change only when there is both a part and an icon.
        if (curPart != null)
            if (curPart.Icon != null)
            {
                Icon.sprite = curPart.Icon;

                // A level of 0 or below hides the level badge.
                if (curPart.Level > 0)
                {
                    LevelContainer.SetActive(true);
                    Level.text = curPart.Level.ToString();
                }
                else
                {
                    LevelContainer.SetActive(false);
                }

                if (RarityBorder != null)
                {
                    switch (curPart.Rarity)
                    {
                        case EquipmentRarity.Common:
                            RarityBorder.color = EquipmentManager.CommonColor;
                            break;
                        case EquipmentRarity.Rare:
                            RarityBorder.color = EquipmentManager.RareColor;
                            break;
                        case EquipmentRarity.Epic:
                            RarityBorder.color = EquipmentManager.EpicColor;
                            break;
                        case EquipmentRarity.Legendary:
                            RarityBorder.color = EquipmentManager.LegendaryColor;
                            break;
                        // Any other rarity leaves the border color as it was.
                        default:
                            break;
                    }
                }
            }
    }

    public override void Select()
    {
        base.Select();
    }

    public override void Deselect()
    {
        base.Deselect();
    }
}
