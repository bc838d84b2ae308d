/*
 * Tracks progress toward each badge listed in AllBadges and unlocks a badge when its progress
 * reaches its target. A single instance survives scene loads. On Awake it creates an in-memory
 * save record for each badge ID. While enabled it listens to GameEventManager events, turning
 * counting events into AddProgress calls and snapshot events into SetProgress calls. Both calls
 * pick badges by trigger type and context filter, clamp progress to 0..TargetValue, and unlock
 * through UnlockBadge, which raises the static OnBadgeUnlocked event that the popup and badge-list
 * UI listen to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Telrotor.Events;

namespace Telrotor.Badges
{
    public class BadgeManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances destroy themselves, so this one owns
        /// playerBadges.
        /// </summary>
        public static BadgeManager Instance { get; private set; }

        /// <summary>
        /// Read once at Awake to build save records keyed by ID; a definition added later gets no
        /// record, so progress calls skip it and GetBadgeData returns null for it.
        /// </summary>
        [Header("Badge Database")]
        public List<BadgeDefinition> AllBadges = new List<BadgeDefinition>();
        
        // Save state storage
        private Dictionary<string, BadgeSaveData> playerBadges = new Dictionary<string, BadgeSaveData>();

        /// <summary>
        /// Static, so subscribers need no instance reference; it fires once per save record, since
        /// both progress methods skip unlocked records.
        /// </summary>
        public static event Action<BadgeDefinition> OnBadgeUnlocked;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                // Kept across scene changes because playerBadges exists only in memory and would
                // otherwise be lost.
                DontDestroyOnLoad(gameObject);
                InitializeBadges();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnEnable()
        {
            GameEventManager.OnMiniGameSuccess += HandleMiniGameSuccess;
            GameEventManager.OnQuizStreakChanged += HandleQuizStreak;
            GameEventManager.OnActivityMetricsUpdated += HandleActivityMetrics;
            GameEventManager.OnDecisionOutcome += HandleDecisionOutcome;
            GameEventManager.OnFoodChoiceMade += HandleFoodChoice;
            GameEventManager.OnEmergencyScenario += HandleEmergencyScenario;
            GameEventManager.OnVitalsStabilized += HandleVitalsStabilized;
        }

        private void OnDisable()
        {
            GameEventManager.OnMiniGameSuccess -= HandleMiniGameSuccess;
            GameEventManager.OnQuizStreakChanged -= HandleQuizStreak;
            GameEventManager.OnActivityMetricsUpdated -= HandleActivityMetrics;
            GameEventManager.OnDecisionOutcome -= HandleDecisionOutcome;
            GameEventManager.OnFoodChoiceMade -= HandleFoodChoice;
            GameEventManager.OnEmergencyScenario -= HandleEmergencyScenario;
            GameEventManager.OnVitalsStabilized -= HandleVitalsStabilized;
        }

        private void InitializeBadges()
        {
            foreach (var badge in AllBadges)
            {
                // Definitions that share an ID share one record: the first to reach its target
                // unlocks it, and the others are then skipped.
                if (!playerBadges.ContainsKey(badge.ID))
                {
                    playerBadges.Add(badge.ID, new BadgeSaveData(badge.ID));
                }
            }
        }

        /// <summary>
        /// Adds progress to incremental badges
        /// </summary>
        public void AddProgress(TriggerType triggerType, float amount, string context)
        {
            foreach (var badgeDef in AllBadges)
            {
                if (badgeDef.TriggerType == triggerType)
                {
                    // An empty filter matches any context; otherwise the context must match
                    // exactly, so FoodChoice progress tagged "BalancedMeal" reaches only
                    // unfiltered badges and badges filtered on that string.
                    if (string.IsNullOrEmpty(badgeDef.ContextFilter) || badgeDef.ContextFilter == context)
                    {
                        if (playerBadges.TryGetValue(badgeDef.ID, out var saveData) && !saveData.IsUnlocked)
                        {
                            saveData.ProgressValue += amount;
                            // Example: target 5, progress 4.5 and amount 1 give 5.5, which is
                            // clamped to 5 and unlocks the badge; a negative amount cannot push
                            // progress below 0.
                            saveData.ProgressValue = Mathf.Clamp(saveData.ProgressValue, 0, badgeDef.TargetValue);
                            
                            if (saveData.ProgressValue >= badgeDef.TargetValue)
                            {
                                UnlockBadge(badgeDef, saveData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets progress to a specific value (useful for steps, streak counting, which are absolute snapshots)
        /// </summary>
        public void SetProgress(TriggerType triggerType, float absoluteValue, string context = "")
        {
            foreach (var badgeDef in AllBadges)
            {
                if (badgeDef.TriggerType == triggerType)
                {
                    // With the default empty context, only unfiltered badges match, which is what
                    // the streak and step handlers rely on.
                    if (string.IsNullOrEmpty(badgeDef.ContextFilter) || badgeDef.ContextFilter == context)
                    {
                        if (playerBadges.TryGetValue(badgeDef.ID, out var saveData) && !saveData.IsUnlocked)
                        {
                            // Overwrites rather than adds: a streak falling from 2 to 0 resets a
                            // locked badge to 0, while a streak of 3 against a target of 3 unlocks
                            // it.
                            saveData.ProgressValue = absoluteValue;
                            saveData.ProgressValue = Mathf.Clamp(saveData.ProgressValue, 0, badgeDef.TargetValue);
                            
                            if (saveData.ProgressValue >= badgeDef.TargetValue)
                            {
                                UnlockBadge(badgeDef, saveData);
                            }
                        }
                    }
                }
            }
        }

        private void UnlockBadge(BadgeDefinition badgeDef, BadgeSaveData saveData)
        {
            // IsUnlocked is set before the event fires, so subscribers rebuilding UI from
            // GetBadgeData already see the badge as completed.
            saveData.IsUnlocked = true;
            saveData.ProgressValue = badgeDef.TargetValue; // Fill progress bar
            
            Debug.Log($"Badge Unlocked: {badgeDef.BadgeName} - {badgeDef.Description}");
            OnBadgeUnlocked?.Invoke(badgeDef);
        }

        // --- Event Handlers ---
        
        private void HandleMiniGameSuccess(string miniGameId)
        {
            AddProgress(TriggerType.MiniGameSuccess, 1f, miniGameId);
        }

        private void HandleQuizStreak(int streak)
        {
            SetProgress(TriggerType.QuizStreak, streak);
        }

        private void HandleActivityMetrics(int steps)
        {
            SetProgress(TriggerType.ActivityMetrics, steps);
        }

        private void HandleDecisionOutcome(string decisionId, bool success)
        {
            if (success)
            {
                AddProgress(TriggerType.DecisionOutcomes, 1f, decisionId);
            }
        }

        private void HandleFoodChoice(bool isBalanced)
        {
            if (isBalanced)
            {
                // Each balanced meal reports the fixed context "BalancedMeal"; unbalanced choices
                // report nothing.
                AddProgress(TriggerType.FoodChoice, 1f, "BalancedMeal");
            }
        }

        private void HandleEmergencyScenario(string scenarioId, bool success)
        {
            if (success)
            {
                AddProgress(TriggerType.EmergencyScenario, 1f, scenarioId);
            }
        }

        private void HandleVitalsStabilized(bool stabilized)
        {
            if (stabilized)
            {
                AddProgress(TriggerType.VitalsStabilization, 1f, "General");
            }
        }

        // Utility to get progress for UI
        public BadgeSaveData GetBadgeData(string badgeId)
        {
            // Returns the live record, not a copy, so a caller that changes it changes the
            // manager's state.
            if (playerBadges.TryGetValue(badgeId, out var data))
            {
                return data;
            }
            return null; // Not found
        }

        public List<BadgeSaveData> GetAllBadgeData()
        {
            // The list is new, but it holds the same record objects as the dictionary.
            return playerBadges.Values.ToList();
        }
    }

    [Serializable]
    public class BadgeSaveData
    {
        public string BadgeID;
        public float ProgressValue;
        public bool IsUnlocked;

        public BadgeSaveData(string id)
        {
            BadgeID = id;
            ProgressValue = 0f;
            IsUnlocked = false;
        }
    }
}
