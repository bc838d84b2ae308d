/*
 * Makes a UI card draggable onto matching drop zones. While dragging, the card follows the pointer
 * and lets raycasts pass through; on release it looks for a PillarDropZone under the pointer and
 * either snaps into a free zone with the same id, marks itself matched and notifies the drag game
 * manager, or returns to where it started. A matched card ignores further drags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace DiabetesGame
{
    public class DraggablePillar : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public string pillarId;
        [HideInInspector] public Vector3 originalPosition;

        private CanvasGroup canvasGroup;
        private RectTransform rectTransform;
        private Canvas canvas;
        private bool isMatched = false;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasGroup = GetComponent<CanvasGroup>();
            canvas = GetComponentInParent<Canvas>();
            // Captured once in Awake; ResetToStart moves the card back to this layout position.
            originalPosition = rectTransform.anchoredPosition;
        }

        public void SetMatched(bool matched)
        {
            isMatched = matched;
            if (canvasGroup != null)
            {
                canvasGroup.alpha = matched ? 0.6f : 1f;
                // A matched card stops receiving pointer events, on top of the isMatched checks in
                // the drag handlers.
                canvasGroup.blocksRaycasts = !matched;
            }
        }

        public bool IsMatched()
        {
            return isMatched;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (isMatched) return;

            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            canvasGroup.alpha = 0.6f;
            canvasGroup.blocksRaycasts = false;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isMatched) return;
            // Dividing by the canvas scale factor keeps the card under the pointer: on a canvas
            // scaled by 2, a 10-pixel pointer move shifts the card by 5 units.
            rectTransform.anchoredPosition += eventData.delta / canvas.scaleFactor;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (isMatched) return;

            canvasGroup.alpha = 1f;
            canvasGroup.blocksRaycasts = true;

            GameObject droppedObject = eventData.pointerCurrentRaycast.gameObject;

            if (droppedObject != null)
            {
                // The hit may be a child of the zone, such as its label, so the parent chain is
                // searched as well.
                PillarDropZone zone = droppedObject.GetComponent<PillarDropZone>();
                if (zone == null)
                {
                    zone = droppedObject.GetComponentInParent<PillarDropZone>();
                }

                if (zone != null && zone.matchingPillarId == pillarId && !zone.isOccupied)
                {
                    // Match Success!
                    transform.position = zone.transform.position;
                    SetMatched(true);
                    zone.SetOccupied(this);

                    if (DiabetesDragGameManager.Instance != null)
                    {
                        DiabetesDragGameManager.Instance.OnMatchSuccess();
                    }
                }
                else
                {
                    ResetToStart();
                }
            }
            else
            {
                ResetToStart();
            }
        }

        public void ResetToStart()
        {
            rectTransform.anchoredPosition = originalPosition;
            SetMatched(false);
        }
    }
}
