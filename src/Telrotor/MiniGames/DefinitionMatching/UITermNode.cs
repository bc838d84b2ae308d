/*
 * Drag source for a matching mini-game: dragging a term borrows a line from the controller's pool
 * and stretches it from connectionAnchor to the pointer. On release over a UIDefinitionNode the
 * controller's ValidateMatch decides the result. A match keeps the line and locks this node, a
 * mismatch returns the line and shakes the node, and a drop elsewhere only returns the line. Setup
 * must run before any drag, because every step uses the controller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace Telrotor.MiniGames.DefinitionMatching
{
    /// <summary>
    /// UI component representing a Term or Definition element which can be clicked, dragged, and dropped.
    /// Supports dynamic line rendering and click-to-connect flows.
    /// </summary>
    public class UITermNode : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Header("Components")]
        public TextMeshProUGUI itemText;
        public RectTransform connectionAnchor;

        [HideInInspector] public string assignedId;
        /// <summary>
        /// Once this is true, all three drag handlers return at once, so a matched term can't start
        /// a new line.
        /// </summary>
        [HideInInspector] public bool isMatched = false;

        private RectTransform rectTransform;
        private MatchingGameController controller;

        // Temporary line representing the active draggable connection
        private UILineConnection activeLine;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public void Setup(string id, string text, MatchingGameController manager)
        {
            assignedId = id;
            if (itemText != null) itemText.text = text;
            controller = manager;
            isMatched = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (isMatched) return;

            activeLine = controller.GetLineFromPool();
            // A pooled line can still carry a success or error color, so the color is reset before
            // the line is shown.
            activeLine.SetColorState(0);
            activeLine.gameObject.SetActive(true);

            // Set starting coordinates by calling update with current mouse position
            UpdateLineEnd(eventData.position, eventData.pressEventCamera);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // activeLine is null after a match, after a reset, or when the begin-drag was skipped,
            // so stray drag events do nothing.
            if (isMatched || activeLine == null) return;
            UpdateLineEnd(eventData.position, eventData.pressEventCamera);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (isMatched || activeLine == null) return;

            // Check if released over a definition node
            GameObject target = eventData.pointerCurrentRaycast.gameObject;
            UIDefinitionNode targetNode = null;

            if (target != null)
            {
                // GetComponentInParent also finds the node when the raycast hits one of its
                // children, such as its text.
                targetNode = target.GetComponentInParent<UIDefinitionNode>();
            }

            if (targetNode != null)
            {
                if (controller.ValidateMatch(this, targetNode, activeLine))
                {
                    // Match confirmed!
                    isMatched = true;
                    // Clearing the field keeps a later ResetLine from sending this kept line back
                    // to the pool.
                    activeLine = null; // Handed over to matched lines tracking
                }
                else
                {
                    // Mismatch! Reset and shake
                    ResetLine();
                    PlayShakeAnimation();
                }
            }
            else
            {
                // Dropped somewhere else empty
                ResetLine();
            }
        }

        /// <summary>
        /// Both ends are converted into lineDrawingContainer's local space, because DrawLine sets
        /// the anchored position and length in that space. For example, anchor (0,0) and pointer
        /// (30,40) give a 50-unit line at about 53.1 degrees.
        /// </summary>
        private void UpdateLineEnd(Vector2 screenPos, Camera eventCam)
        {
            // Get the local coordinates of our anchor point in the Line Container
            Vector3 anchorPos = controller.lineDrawingContainer.InverseTransformPoint(connectionAnchor.position);
            Vector2 localMousePos;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(controller.lineDrawingContainer, screenPos, eventCam, out localMousePos);

            activeLine.DrawLine(anchorPos, localMousePos);
        }

        /// <summary>
        /// With no active line this does nothing, so a second call has no effect.
        /// </summary>
        public void ResetLine()
        {
            if (activeLine != null)
            {
                controller.ReturnLineToPool(activeLine);
                activeLine = null;
            }
        }

        private void PlayShakeAnimation()
        {
            StartCoroutine(ShakeRoutine());
        }

        private IEnumerator ShakeRoutine()
        {
            float elapsed = 0f;
            float duration = 0.3f;
            float magnitude = 5f;

            while (elapsed < duration)
            {
                // Rotates up to 5 degrees either way on z with a period of about 0.157 seconds,
                // which is roughly two swings in 0.3 seconds, then snaps back to zero rotation.
                float x = Mathf.Sin(elapsed * 40f) * magnitude;
                transform.localEulerAngles = new Vector3(0f, 0f, x);
                elapsed += Time.deltaTime;
                yield return null;
            }
            transform.localEulerAngles = Vector3.zero;
        }
    }
}
