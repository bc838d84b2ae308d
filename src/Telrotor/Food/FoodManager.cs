using UnityEngine;
using Telrotor.Events;

namespace Telrotor.Food
{
    public class FoodManager : MonoBehaviour
    {
        public static FoodManager Instance { get; private set; }

        private PlayerVitals playerVitals;

        public System.Action<FoodPackageDefinition> OnFoodPurchased;
        public System.Action<FoodPackageDefinition> OnFoodConsumed;
        public System.Action<string> OnPurchaseFailed;

        private void Awake()
        {
            // The first FoodManager becomes the singleton; any later copy destroys its whole
            // GameObject, including other components on it.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Cache references
            playerVitals = FindObjectOfType<PlayerVitals>();

            if (playerVitals == null) 
            {
                Debug.LogWarning("[FoodManager] Needs a PlayerVitals component in the scene to apply impact!");
            }
        }

        // =======================================================
        // TRANSACTION & CONSUMPTION
        // =======================================================

        /// <summary>
        /// Attempts to purchase a food package using the MoneyManager wallet.
        /// If successful, automatically triggers the consumption sequence.
        /// </summary>
        public bool PurchaseFood(FoodPackageDefinition foodPackage)
        {
            // False is returned without firing OnPurchaseFailed, so listeners only hear about
            // money failures.
            if (foodPackage == null) return false;

            // Check if MoneyManager exists
            if (MoneyManager.Instance != null)
            {
                // Deduct money
                bool transactionSuccess = MoneyManager.Instance.SpendMoney(foodPackage.PriceAmount);

                if (transactionSuccess)
                {
                    Debug.Log($"[FoodManager] Berhasil membeli {foodPackage.PackageName} seharga Rp {foodPackage.PriceAmount:N0}.");
                    // OnFoodPurchased fires before consumption, so its listeners run before vitals
                    // change and before OnFoodConsumed.
                    OnFoodPurchased?.Invoke(foodPackage);
                    
                    // Proceed with consumption
                    ConsumeFood(foodPackage);
                    return true;
                }
                else
                {
                    Debug.LogWarning($"[FoodManager] Saldo tidak cukup untuk membeli {foodPackage.PackageName}.");
                    // Every failed spend is reported as insufficient balance, whatever
                    // SpendMoney's reason for refusing.
                    OnPurchaseFailed?.Invoke("Saldo tidak cukup.");
                    return false;
                }
            }
            else
            {
                Debug.LogError("[FoodManager] MoneyManager instance tidak ditemukan!");
                return false;
            }
        }

        /// <summary>
        /// Consumes the food package, applies vitals impact and triggers events for badge tracking.
        /// </summary>
        public void ConsumeFood(FoodPackageDefinition foodPackage)
        {
            if (foodPackage == null) return;

            Debug.Log($"[FoodManager] Consuming {foodPackage.PackageName}...");

            // Apply Vitals Impact
            if (playerVitals != null)
            {
                playerVitals.ModifyCalories(foodPackage.ImpactCalories);
                playerVitals.ModifyBloodSugar(foodPackage.ImpactBloodSugar);
                playerVitals.ModifyStamina(foodPackage.ImpactStamina);
                playerVitals.ModifyConsistency(foodPackage.ImpactConsistency);
            }

            // Fire off global event
            GameEventManager.TriggerFoodChoiceMade(foodPackage.IsHealthyChoice);

            // Handle specific badge contexts defined in the ScriptableObject
            if (foodPackage.BadgeTriggerContexts != null)
            {
                // Contexts are compared case-insensitively; unknown strings are ignored and a
                // repeated context fires its event again.
                foreach (string context in foodPackage.BadgeTriggerContexts)
                {
                    // If the food has a specific context like triggering a Mini-Game success or Emergency response
                    if (context.Equals("BalancedPlate", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // Balanced Plate triggers a successful mini-game for badge tracking purposes
                        GameEventManager.TriggerMiniGameSuccess(context);
                    }
                    else if (context.Equals("HyperHalter", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // The scenario ids passed on are fixed strings, independent of the context
                        // spelling in the asset.
                        GameEventManager.TriggerEmergencyScenario("Hyperglycemia", true);
                    }
                    else if (context.Equals("HypoRescuer", System.StringComparison.OrdinalIgnoreCase))
                    {
                        GameEventManager.TriggerEmergencyScenario("Hypoglycemia", true);
                    }
                }
            }

            // Fires last, after all vitals changes and badge events for this package.
            OnFoodConsumed?.Invoke(foodPackage);
        }
    }
}
