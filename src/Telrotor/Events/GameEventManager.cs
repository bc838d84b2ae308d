/*
 * Static event hub: a gameplay script calls a Trigger method, which raises the matching static
 * event, and every subscriber runs synchronously inside that call. The null-conditional invoke
 * makes a trigger with no subscribers do nothing. Because the events are static they outlive
 * scenes, so a subscriber that is destroyed without unsubscribing stays in the invocation list.
 */
using System;
using UnityEngine;
using Telrotor.Badges;

namespace Telrotor.Events
{
    /// <summary>
    /// Global static event manager for cross-system communication.
    /// Decouples mini-game scripts from gamification and badge systems.
    /// </summary>
    public static class GameEventManager
    {
        // Delegates for specific event tracking
        public static event Action<string> OnMiniGameSuccess;           // miniGameId
        public static event Action<int> OnQuizStreakChanged;            // streakCount
        public static event Action<int> OnActivityMetricsUpdated;       // stepsTaken
        public static event Action<string, bool> OnDecisionOutcome;     // decisionId, success
        public static event Action<bool> OnFoodChoiceMade;              // isBalanced
        public static event Action<string, bool> OnEmergencyScenario;   // scenarioId, success
        public static event Action<bool> OnVitalsStabilized;            // isStabilized

        // --- Event Triggers ---
        public static void TriggerMiniGameSuccess(string miniGameId) => OnMiniGameSuccess?.Invoke(miniGameId);
        public static void TriggerQuizStreakChanged(int streak) => OnQuizStreakChanged?.Invoke(streak);
        public static void TriggerActivityMetricsUpdated(int steps) => OnActivityMetricsUpdated?.Invoke(steps);
        public static void TriggerDecisionOutcome(string decisionId, bool success) => OnDecisionOutcome?.Invoke(decisionId, success);
        /// <summary>
        /// FoodManager.ConsumeFood raises this once per consumed package with its IsHealthyChoice
        /// flag, before any mini-game or emergency events that the package's badge contexts add in
        /// the same call.
        /// </summary>
        public static void TriggerFoodChoiceMade(bool isBalanced) => OnFoodChoiceMade?.Invoke(isBalanced);
        public static void TriggerEmergencyScenario(string scenarioId, bool success) => OnEmergencyScenario?.Invoke(scenarioId, success);
        public static void TriggerVitalsStabilized(bool stabilized) => OnVitalsStabilized?.Invoke(stabilized);
    }
}
