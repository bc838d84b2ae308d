/*
 * Builds the badge list panel. Each time it is enabled, and on every unlock while enabled, it
 * destroys the previous elements and creates one element per definition in
 * BadgeManager.Instance.AllBadges in the grid for that badge's tier. It fills each element from
 * the manager's save record and then shows the beginner tab. Tab buttons toggle the three tab
 * objects so only the chosen one stays active. BadgeManager.Instance must exist before the panel
 * is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Telrotor.Badges;

namespace Telrotor.Badges.UI
{
    public class BadgeUIController : MonoBehaviour
    {
        [Header("Tab GameObjects (To be toggled)")]
        [SerializeField] private GameObject beginnerTab;
        [SerializeField] private GameObject intermediateTab;
        [SerializeField] private GameObject advancedTab;

        [Header("Grid Containers (Parents for prefabs)")]
        [SerializeField] private Transform beginnerGridContainer;
        [SerializeField] private Transform intermediateGridContainer;
        [SerializeField] private Transform advancedGridContainer;
        [SerializeField] private GameObject badgePrefab;

        private List<BadgeUIElement> instantiatedBadges = new List<BadgeUIElement>();

        private void OnEnable()
        {
            // Auto-refresh when the panel opens
            RefreshUI();
            // Subscribing only while enabled means unlocks that happen while the panel is hidden
            // are picked up by the refresh on the next enable.
            BadgeManager.OnBadgeUnlocked += HandleBadgeUnlocked;
        }

        private void OnDisable()
        {
            BadgeManager.OnBadgeUnlocked -= HandleBadgeUnlocked;
        }

        private void HandleBadgeUnlocked(BadgeDefinition def)
        {
            RefreshUI();
        }

        // UI Tab Controls
        public void ShowBeginnerTab() => SetActiveTab(BadgeTier.Beginner);
        public void ShowIntermediateTab() => SetActiveTab(BadgeTier.Intermediate);
        public void ShowAdvancedTab() => SetActiveTab(BadgeTier.Advanced);

        private void SetActiveTab(BadgeTier tierToActivate)
        {
            if (beginnerTab != null) beginnerTab.SetActive(tierToActivate == BadgeTier.Beginner);
            if (intermediateTab != null) intermediateTab.SetActive(tierToActivate == BadgeTier.Intermediate);
            if (advancedTab != null) advancedTab.SetActive(tierToActivate == BadgeTier.Advanced);
        }

        /// <summary>
        /// Rebuilds from scratch and ends on the beginner tab, so an unlock while another tab is
        /// open moves the view back to beginner.
        /// </summary>
        public void RefreshUI()
        {
            // Clear existing
            foreach (var badge in instantiatedBadges)
            {
                // Destroy is deferred, so old elements remain until the frame ends, but clearing
                // the list keeps them out of the next refresh.
                Destroy(badge.gameObject);
            }
            instantiatedBadges.Clear();

            // Instantiate new based on tier
            foreach (var def in BadgeManager.Instance.AllBadges)
            {
                Transform targetContainer = GetContainerForTier(def.Tier);
                // If a tier's grid is unassigned, its badges are not shown rather than placed
                // elsewhere.
                if (targetContainer == null) continue;

                GameObject instance = Instantiate(badgePrefab, targetContainer);
                var uiElement = instance.GetComponent<BadgeUIElement>();
                
                if (uiElement != null)
                {
                    var saveData = BadgeManager.Instance.GetBadgeData(def.ID);
                    // A definition without a record, such as one added after BadgeManager woke, is
                    // shown as locked with zero progress.
                    if (saveData == null) saveData = new BadgeSaveData(def.ID);
                    
                    uiElement.Setup(def, saveData);
                    instantiatedBadges.Add(uiElement);
                }
            }
            
            // Default to beginner tab
            ShowBeginnerTab();
        }

        private Transform GetContainerForTier(BadgeTier tier)
        {
            switch (tier)
            {
                case BadgeTier.Beginner: return beginnerGridContainer;
                case BadgeTier.Intermediate: return intermediateGridContainer;
                case BadgeTier.Advanced: return advancedGridContainer;
                // Tier values outside the three cases fall back to the beginner grid.
                default: return beginnerGridContainer; // Fallback
            }
        }
    }
}
