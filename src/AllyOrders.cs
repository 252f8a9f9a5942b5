/*
 * Slides a panel of order buttons sideways when EventManager raises show or hide events, and turns
 * a button's order index into the matching EventManager order call. Awake records the resting
 * local position and a target offset by MoveDistance along x. Show turns on every button and
 * tweens to the offset, and hide tweens back. screenIsVisible keeps repeated show or hide events
 * from restarting the move.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class AllyOrders : MonoBehaviour
{
    public List<GameObject> Buttons = new List<GameObject>();
    public enum AllyOrder
    {
        Attack,
        Follow,
        Stay,
        Take_Command
    }

    public float MoveDistance;

    private AllyOrder lastOrder;
    private bool screenIsVisible;
    private Vector2 startPos;
    private Vector2 endPos;

    public void Awake()
    {
        startPos = transform.localPosition;
        // Only x shifts, so with startPos (100, 0) and MoveDistance 200 the open position is (300,
        // 0).
        this.endPos = new Vector2(startPos.x + MoveDistance, startPos.y);
    }

    public void OnEnable()
    {
        EventManager.OnShowAllyCommandScreen += OnShowAllyCommandScreen;
        EventManager.OnHideAllyCommandScreen += OnHideAllyCommandScreen;
    }


    public void OnDisable()
    {
        EventManager.OnShowAllyCommandScreen -= OnShowAllyCommandScreen;
        EventManager.OnHideAllyCommandScreen -= OnHideAllyCommandScreen;
    }

    private void ToggleScreen(bool show)
    {
        if (show)
        {
            for (int i = 0; i < Buttons.Count; i++)
            {
                Buttons[i].SetActive(true);
            }
            // Takes one second; the true argument snaps the tweened position to whole numbers.
            transform.DOLocalMove(this.endPos, 1f, true);
        }
        else
        {
            // Buttons are not deactivated here; the panel just slides back to startPos.
            transform.DOLocalMove(this.startPos, 1f, true);
        }
    }

    public void GiveCommand(int order)
    {
        // The int comes straight from the button. Values outside 0 to 3 match no case, so no order
        // fires, but lastOrder still holds the cast value.
        lastOrder = (AllyOrder)order;
        switch (lastOrder)
        {
            case AllyOrder.Attack:
                EventManager.OrderAttack();
                break;
            case AllyOrder.Follow:
                EventManager.OrderFollow();
                break;
            case AllyOrder.Stay:
                EventManager.OrderStay();
                break;
            case AllyOrder.Take_Command:
                EventManager.OrderTakeCommand();
                break;
        }
    }

    private void OnHideAllyCommandScreen()
    {
        if (screenIsVisible)
        {
            screenIsVisible = false;
            ToggleScreen(false);
        }

    }

    private void OnShowAllyCommandScreen()
    {
        if (!screenIsVisible)
        {
            screenIsVisible = true;
            ToggleScreen(true);
        }
    }
}
