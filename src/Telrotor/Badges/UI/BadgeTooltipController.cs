/*
 * Shows at most one badge tooltip at a time, spawned from a prefab under a chosen parent and
 * filled in through BadgeTooltipUI. Badge elements reach it through the static Instance.
 * ShowTooltip replaces any open tooltip, and HideTooltip destroys it, optionally on any left
 * click.
 */
using UnityEngine;
using Telrotor.Badges;

namespace Telrotor.Badges.UI
{
    public class BadgeTooltipController : MonoBehaviour
    {
        [Header("Prefab Setup")]
        [Tooltip("The UI Prefab that has the 'BadgeTooltipUI' script attached to it.")]
        [SerializeField] private GameObject tooltipPrefab;
        
        [Tooltip("Where on the Canvas should the tooltip spawn?")]
        [SerializeField] private Transform tooltipParentContainer;

        // Singleton for easy access from badge elements
        public static BadgeTooltipController Instance { get; private set; }
        
        private GameObject currentTooltip;

        [Header("Settings")]
        [Tooltip("If checked, clicking anywhere closes the tooltip.")]
        [SerializeField] private bool closeOnAnyClick = false;

        private void Awake()
        {
            // Not kept across scenes; a second controller destroys itself and leaves the first as
            // Instance.
            if (Instance == null) Instance = this;
            else Destroy(gameObject);
        }

        public void ShowTooltip(BadgeDefinition badgeDef)
        {
            // Missing data or setup makes this a silent no-op that leaves any current tooltip
            // open.
            if (badgeDef == null || tooltipPrefab == null || tooltipParentContainer == null) return;

            // Close existing if somehow open
            HideTooltip();

            // Instantiate the popup prefab
            currentTooltip = Instantiate(tooltipPrefab, tooltipParentContainer);
            
            // Setup the UI logic
            BadgeTooltipUI popupScript = currentTooltip.GetComponent<BadgeTooltipUI>();
            if (popupScript != null)
            {
                popupScript.Setup(badgeDef);
            }
            else
            {
                Debug.LogWarning("[BadgeTooltipController] The spawned prefab does not have the BadgeTooltipUI script attached!");
            }
        }

        public void HideTooltip()
        {
            if (currentTooltip != null)
            {
                Destroy(currentTooltip);
                // The field is cleared at once because Destroy is deferred to the end of the
                // frame. If the tooltip has already closed itself, Unity's null comparison reports
                // it as null and this is skipped.
                currentTooltip = null;
            }
        }

        private void Update()
        {
            if (closeOnAnyClick && currentTooltip != null)
            {
                if (Input.GetMouseButtonDown(0)) HideTooltip();
            }
        }
    }
}
