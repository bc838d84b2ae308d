using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telrotor.Badges;

namespace Telrotor.Badges.UI
{
    public class BadgePopupController : MonoBehaviour
    {
        [Header("Prefab Setup")]
        [Tooltip("The UI Prefab that has the 'BadgePopupUI' script attached to it.")]
        [SerializeField] private GameObject popupPrefab;
        
        [Tooltip("Where on the Canvas should the popup spawn?")]
        [SerializeField] private Transform popupParentContainer;
        
        [Header("Settings")]
        [SerializeField] private float displayDuration = 3f;
        
        private Queue<BadgeDefinition> popupQueue = new Queue<BadgeDefinition>();
        private bool isDisplaying = false;

        /// <summary>
        /// Subscribing in Start means unlocks raised before this object's first frame are not
        /// queued. The event is static, so OnDestroy must unsubscribe or a destroyed controller
        /// would still be called.
        /// </summary>
        private void Start()
        {
            // Subscribe to the BadgeManager event
            BadgeManager.OnBadgeUnlocked += QueuePopup;
        }

        private void OnDestroy()
        {
            BadgeManager.OnBadgeUnlocked -= QueuePopup;
        }

        /// <summary>
        /// Deactivation stops the display routine, so on reactivation the queue is drained anew.
        /// </summary>
        private void OnEnable()
        {
            isDisplaying = false;
            if (popupQueue.Count > 0) StartCoroutine(DisplayPopupsRoutine());
        }

        private void QueuePopup(BadgeDefinition badgeDef)
        {
            popupQueue.Enqueue(badgeDef);
            
            // isDisplaying keeps a single coroutine draining the queue; later unlocks are only
            // enqueued and are shown in arrival order.
            if (!isDisplaying)
            {
                StartCoroutine(DisplayPopupsRoutine());
            }
        }

        private IEnumerator DisplayPopupsRoutine()
        {
            isDisplaying = true;

            while (popupQueue.Count > 0)
            {
                BadgeDefinition currentBadge = popupQueue.Dequeue();
                
                // Instantiate the popup prefab
                GameObject spawnedPopup = Instantiate(popupPrefab, popupParentContainer);
                
                // Setup the UI logic
                BadgePopupUI popupScript = spawnedPopup.GetComponent<BadgePopupUI>();
                if (popupScript != null)
                {
                    popupScript.Setup(currentBadge);
                    popupScript.PlayShowAnimation(); // Optional: Tell the spawned popup to slide in
                }
                else
                {
                    Debug.LogWarning("[BadgePopupController] The spawned prefab does not have the BadgePopupUI script attached!");
                }

                // Wait while it is being displayed OR until the player closes it
                float timer = 0f;
                // Ends on timeout, when the player closes the popup, or when the popup is
                // destroyed, since a destroyed component compares equal to null. Time.deltaTime
                // and WaitForSeconds both follow Time.timeScale, so at a time scale of 0 the queue
                // stops advancing.
                while (popupScript != null && !popupScript.IsClosed && timer < displayDuration)
                {
                    timer += Time.deltaTime;
                    yield return null; // Wait for next frame
                }
                
                // If the popup wasn't closed by the player, automatically hide and destroy it
                if (popupScript != null && !popupScript.IsClosed)
                {
                    // The 0.5 seconds waited here matches the delay ClosePopup gives its own
                    // Destroy, so both paths leave the same gap before the next popup.
                    popupScript.PlayHideAnimation();
                    // Wait for animation to finish before destroying (if animations exist)
                    yield return new WaitForSeconds(0.5f); 
                    Destroy(spawnedPopup);
                }
                else if (popupScript != null && popupScript.IsClosed)
                {
                    // Wait for animation before allowing next popup
                    yield return new WaitForSeconds(0.5f);
                }

                yield return new WaitForSeconds(0.2f); // Small delay between badges
            }
            
            isDisplaying = false;
        }
    }
}
