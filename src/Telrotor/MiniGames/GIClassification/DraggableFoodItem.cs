using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace Telrotor.MiniGames.GIClassification
{
    /// <summary>
    /// Attached to food cards in the GI Classification Mini-Game.
    /// Supports Drag & Drop using Unity Event System and smooth UI scaling.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class DraggableFoodItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("UI Elements")]
        public Image iconImage;
        public TextMeshProUGUI nameText;

        // State Tracking
        public GIMiniGameItemData ItemData { get; private set; }
        public UIDropZone CurrentZone { get; private set; }

        private CanvasGroup canvasGroup;
        private RectTransform rectTransform;
        private Transform originalParent;
        private Vector2 originalPosition;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Initializes food item card with assets from ScriptableObject.
        /// </summary>
        public void Setup(GIMiniGameItemData data)
        {
            ItemData = data;
            if (iconImage != null && data.itemImage != null)
            {
                iconImage.sprite = data.itemImage;
            }
            if (nameText != null)
            {
                nameText.text = data.itemName;
            }
        }

        /// <summary>
        /// The origin is only recorded when the card is dragged from the deck, so a card moved
        /// between zones still returns to the deck.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Save original position just before dragging out of a zone
            if (CurrentZone == null)
            {
                originalParent = transform.parent;
                originalPosition = rectTransform.anchoredPosition;
            }

            // Reset current zone connection since it's being moved
            CurrentZone = null;

            // Disable raycast blocking so drop zones can receive the event
            canvasGroup.alpha = 0.6f;
            canvasGroup.blocksRaycasts = false;

            // Render the dragging item above everything else on the canvas
            transform.SetAsLastSibling();
            // A card at the top of the hierarchy stays under its current parent.
            if (transform.parent.parent != null)
            {
                transform.SetParent(transform.parent.parent);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            rectTransform.anchoredPosition += eventData.delta / GetCanvasScaleFactor();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;

            // If the drop zone's OnDrop didn't intercept it, return to original card deck position
            if (CurrentZone == null)
            {
                ReturnToOrigin();
            }
        }

        /// <summary>
        /// Assigns item as child of target drop zone.
        /// </summary>
        public void SetAssignedZone(UIDropZone newZone)
        {
            CurrentZone = newZone;
            transform.SetParent(newZone.transform);
            // The card is centred in the zone; localPosition is used so that the zone's anchors
            // don't offset it.
            rectTransform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Returns item back to source position inside deck panel if dropped improperly.
        /// </summary>
        public void ReturnToOrigin()
        {
            CurrentZone = null;
            // If the card was never dragged from the deck, originalParent is unset and the card
            // stays where it is.
            if (originalParent != null)
            {
                transform.SetParent(originalParent);
                rectTransform.anchoredPosition = originalPosition;
            }
        }

        /// <summary>
        /// Calculates canvas scaling factor to correct drag movement deltas on high-resolution screens.
        /// </summary>
        private float GetCanvasScaleFactor()
        {
            // Looked up on each drag event because reparenting can move the card under a different
            // canvas.
            Canvas canvas = GetComponentInParent<Canvas>();
            return canvas != null ? canvas.scaleFactor : 1f;
        }
    }
}
