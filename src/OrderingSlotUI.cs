using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Drop target for one position in the order; holds at most one card.
/// </summary>
public class OrderingSlotUI : MonoBehaviour, IDropHandler
{
    [Header("Configuration")]
    public int slotIndex; 
    public Transform cardContainer; 
    public GameObject nextStepArrow;

    [Header("Order Number Display")]
    [Tooltip("Assign a TMP Text component that will show the slot's order number (1, 2, 3…).")]
    public TMP_Text orderNumberText;

    private OrderingGameController controller;
    private OrderingCardUI occupyingCard;

    public void Setup(int index, OrderingGameController gameController)
    {
        slotIndex = index;
        controller = gameController;

        // Display the 1-based order number (slotIndex starts at 0)
        if (orderNumberText != null)
        {
            orderNumberText.text = (slotIndex + 1).ToString();
        }
        
        // Hide the down arrow if this is the last slot
        if (nextStepArrow != null)
        {
            // Arrow shows on every slot except the last, e.g. slots 0..3 of 5 keep it and slot 4
            // hides it.
            nextStepArrow.SetActive(slotIndex < controller.processSteps.Count - 1);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null) return;

        OrderingCardUI droppedCard = eventData.pointerDrag.GetComponent<OrderingCardUI>();
        if (droppedCard != null)
        {
            // If another card is currently in the slot, return it to pool
            if (occupyingCard != null && occupyingCard != droppedCard)
            {
                occupyingCard.ReturnToPool();
            }

            // Set this card to this slot
            occupyingCard = droppedCard;
            occupyingCard.SetToSlot(this);
        }
    }

    public void OnCardRemoved()
    {
        occupyingCard = null;
    }

    public OrderingCardUI GetOccupyingCard()
    {
        return occupyingCard;
    }
}
