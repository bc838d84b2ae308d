/*
 * Makes a card draggable on a UI canvas. Drag start records where the card came from and clears
 * its zone, and dragging moves the card by the pointer delta. A drop zone's OnDrop calls
 * SetAssignedZone to parent and centre the card. The event system delivers the drop before the
 * drag end, so OnEndDrag finds CurrentZone set after a drop on a zone and otherwise sends the card
 * back to its recorded origin.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Telrotor.MiniGames.DMClassification
{
    [RequireComponent(typeof(CanvasGroup))]
    public class DraggableDMItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("UI Elements")]
        public Image iconImage;
        public TMPro.TextMeshProUGUI nameText;

        // The resolved data assigned to this item
        public DMMiniGameItemData ItemData { get; private set; }

        // Current zone this item is locked into
        public UIDMDropZone CurrentZone { get; private set; }

        private CanvasGroup canvasGroup;
        private RectTransform rectTransform;
        private Transform originalParent;
        private Vector2 originalPosition;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void Setup(DMMiniGameItemData data)
        {
            ItemData = data;

            if (iconImage != null && data.itemImage != null)
            {
                iconImage.sprite = data.itemImage;
                iconImage.gameObject.SetActive(true);
            }
            else if (iconImage != null)
            {
                iconImage.gameObject.SetActive(false);
            }

            if (nameText != null)
            {
                nameText.text = data.itemName;
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // The origin is only recorded when the card is not in a zone. Dragging a card out of a
            // zone therefore keeps the first container as its return point, not the zone.
            if (CurrentZone == null)
            {
                originalParent = transform.parent;
                originalPosition = rectTransform.anchoredPosition;
            }

            CurrentZone = null;
            canvasGroup.alpha = 0.6f;
            // Raycasts are turned off so the pointer reaches the zone under the card, and that
            // zone receives the drop.
            canvasGroup.blocksRaycasts = false;

            transform.SetAsLastSibling();
            if (transform.parent != null && transform.parent.parent != null)
            {
                // Moves the card up one level of the hierarchy while it is dragged. A card with no
                // grandparent stays under its current parent.
                transform.SetParent(transform.parent.parent);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The pointer delta is in screen pixels. Dividing by the canvas scale factor converts
            // it to canvas units, so at scale 2 a 10-pixel move shifts the card 5 units.
            rectTransform.anchoredPosition += eventData.delta / GetCanvasScaleFactor();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            canvasGroup.alpha = 1.0f;
            canvasGroup.blocksRaycasts = true;

            if (CurrentZone == null)
            {
                ReturnToOrigin();
            }
        }

        public void SetAssignedZone(UIDMDropZone newZone)
        {
            CurrentZone = newZone;
            transform.SetParent(newZone.transform);
            rectTransform.localPosition = Vector3.zero;
        }

        public void ReturnToOrigin()
        {
            CurrentZone = null;
            // A card that was never dragged has no recorded origin, so only its zone is cleared.
            if (originalParent != null)
            {
                transform.SetParent(originalParent);
                rectTransform.anchoredPosition = originalPosition;
            }
        }

        private float GetCanvasScaleFactor()
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            return canvas != null ? canvas.scaleFactor : 1f;
        }
    }
}
