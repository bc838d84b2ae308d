/*
 * Badge data asset made from the Create menu: display info, an unlock rule built from a trigger
 * kind, an optional context string and a target value that defaults to 1, plus coin and XP rewards
 * and an educational text. TriggerType has one value for each kind of event GameEventManager
 * raises, and BadgeTier gives the three tiers.
 */
using UnityEngine;

namespace Telrotor.Badges
{
    [CreateAssetMenu(fileName = "NewBadgeDefinition", menuName = "Telrotor/Badges/Badge Definition")]
    public class BadgeDefinition : ScriptableObject
    {
        [Header("Badge Info")]
        public string ID;
        public string BadgeName;
        [TextArea] public string Description;
        public BadgeTier Tier;
        public Sprite Icon;

        [Header("Unlock Conditions")]
        public TriggerType TriggerType;
        public string ContextFilter; // E.g., specific Mini-Game ID
        public float TargetValue = 1f;    // Target count or value

        [Header("Rewards & Education")]
        public int RewardCoins;
        public int RewardXP;
        [TextArea] public string EducationalMeaning; // Educational explanation
    }

    public enum BadgeTier
    {
        Beginner,
        Intermediate,
        Advanced
    }

    public enum TriggerType
    {
        MiniGameSuccess,
        QuizStreak,
        ActivityMetrics,
        DecisionOutcomes,
        FoodChoice,
        EmergencyScenario,
        VitalsStabilization
    }
}
