/*
 * Food package asset made from the Create menu. The shop UI shows its name, image, price, calories
 * and composition texts. FoodManager spends PriceAmount and applies the four impact values to
 * PlayerVitals, and the badge contexts turn a consumption into extra badge events.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telrotor.Food
{
    [CreateAssetMenu(fileName = "NewFoodPackage", menuName = "Telrotor/Food Package")]
    public class FoodPackageDefinition : ScriptableObject
    {
        [Header("Core Info")]
        public string PackageID;
        public string PackageName;
        public Sprite PackageImage;

        [Header("Food Composition (Display Only)")]
        [TextArea] public string CarbohydrateSource; // Sumber Karbohidrat
        [TextArea] public string ProteinSource;      // Sumber Protein
        [TextArea] public string FiberSource;        // Sumber Serat

        [Header("Nutrition Stats")]
        public float Calories;                       // Kalori
        /// <summary>
        /// The purchase popup prints GlycemicIndex and SugarLevel as plain text after a label.
        /// </summary>
        public string GlycemicIndex;                 // Indeks Glikemik
        public string SugarLevel;                    // Kadar Gula
        public string FiberLevel;                    // Kadar Serat
        public string ProteinQuality;                // Kualitas Protein
        [Range(0, 10)] public int HealthRating;      // Peringkat Kesehatan

        [Header("Economy")]
        public string CurrencyType = "IDR";          // E.g., "IDR", "Coins"
        public int PriceAmount;                      // Harga Makanan

        /// <summary>
        /// Each value is passed once per consumption to the matching PlayerVitals Modify method,
        /// and only when FoodManager found a PlayerVitals in its Start.
        /// </summary>
        [Header("Vitals Impact Rules")]
        public float ImpactCalories;                 // Calories Impact
        public float ImpactBloodSugar;               // Blood Sugar Level Impact
        public float ImpactStamina;                  // Stamina Impact
        public float ImpactConsistency;              // Consistency Impact

        [Tooltip("Does this food count as a 'Healthy Choice' for generic trackers?")]
        public bool IsHealthyChoice = true;

        [Header("Educational Feedback")]
        [TextArea(3, 10)] public string EducationalFeedback; // Dynamic Feedback shown after purchase

        /// <summary>
        /// Contexts are compared case-insensitively against BalancedPlate, HyperHalter and
        /// HypoRescuer, and other strings fire nothing.
        /// </summary>
        [Header("Badge Triggers")]
        [Tooltip("List of event contexts to fire when consumed (e.g. 'BalancedPlate', 'HyperHalter')")]
        public List<string> BadgeTriggerContexts;
    }
}
