/*
 * Holds button methods, wired in the inspector, that fire badge events so badges can be unlocked
 * by hand in play mode. Most go through GameEventManager and so reach BadgeManager's handlers;
 * TestHydrationKnight calls BadgeManager directly.
 */
using UnityEngine;
using Telrotor.Events;
using Telrotor.Badges;

namespace Telrotor.Badges.Testing
{
    public class BadgeTester : MonoBehaviour
    {
        [Header("Instructions")]
        [Tooltip("Link these public methods to UI Buttons in your Canvas to test the Badges!")]
        public string instructions = "Link to Button OnClick() events in the inspector.";

        // Activity metrics are absolute step counts, so each click reports one step more.
        private int testSteps = 0;

        public void TestMoleculeMapper()
        {
            Debug.Log("[Tester] Triggering Molecule Mapper Minigame Win!");
            GameEventManager.TriggerMiniGameSuccess("MoleculeMapper");
        }

        public void TestMythSlayer()
        {
            // The streak is a snapshot, so repeated clicks keep setting 3 rather than adding up.
            Debug.Log("[Tester] Triggering Quiz Streak of 3!");
            GameEventManager.TriggerQuizStreakChanged(3);
        }
        
        public void TestTermMaster()
        {
            Debug.Log("[Tester] Triggering Medical Terms Quiz Win!");
            GameEventManager.TriggerMiniGameSuccess("MedicalTerms");
        }

        /// <summary>
        /// The pre-increment sends 1, 2, 3 on successive clicks, because SetProgress overwrites
        /// progress with the step count instead of adding to it.
        /// </summary>
        public void Test10KClub()
        {
            Debug.Log("[Tester] Adding 1 Step Progress (Click 3 times!)");
            GameEventManager.TriggerActivityMetricsUpdated(++testSteps);
        }

        public void TestPlateArchitect()
        {
            Debug.Log("[Tester] Triggering 1 Balanced Meal! (Click 5 times!)");
            GameEventManager.TriggerFoodChoiceMade(true);
        }
        
        /// <summary>
        /// The event path always tags food choices "BalancedMeal", so this calls AddProgress
        /// directly to use a different context; BadgeManager.Instance must already exist.
        /// </summary>
        public void TestHydrationKnight()
        {
            Debug.Log("[Tester] Triggering 1 Water drank! (Click 5 times!)");
            // Pass the specific context "DrinkWater" to hit the Hydration badge
            BadgeManager.Instance.AddProgress(TriggerType.FoodChoice, 1f, "DrinkWater");
        }

        public void TestHypoRescuer()
        {
            Debug.Log("[Tester] Triggering Hypoglycemia Rescue!");
            GameEventManager.TriggerEmergencyScenario("Hypoglycemia", true);
        }

        public void TestHyperHalter()
        {
            Debug.Log("[Tester] Triggering Hyperglycemia Rescue!");
            GameEventManager.TriggerEmergencyScenario("Hyperglycemia", true);
        }
        
        /// <summary>
        /// Only logs: progress lives in BadgeManager's in-memory dictionary, which is rebuilt when
        /// a new play session creates the manager.
        /// </summary>
        public void ClearSaves()
        {
            Debug.Log("[Tester] PLEASE RESTART PLAY MODE TO FULLY CLEAR");
        }
    }
}
