/*
 * Editor test hook: the context-menu command runs the same purchase path as the shop, so a success
 * also spends money, applies vitals and raises the badge events.
 */
using UnityEngine;
using Telrotor.Food;

namespace Telrotor.Testing
{
    public class FoodTester : MonoBehaviour
    {
        [Header("Test Packages")]
        public FoodPackageDefinition testPackage;

        [ContextMenu("Purchase & Consume Test Package")]
        public void TestPurchaseAndConsume()
        {
            if (FoodManager.Instance == null)
            {
                Debug.LogError("[FoodTester] FoodManager instance is missing! Add it to the scene.");
                return;
            }

            if (testPackage == null)
            {
                Debug.LogError("[FoodTester] No Test Package assigned in the Inspector!");
                return;
            }

            // Attempt purchase
            bool success = FoodManager.Instance.PurchaseFood(testPackage);
            
            // A false result also covers a missing MoneyManager, not only low funds.
            if (!success)
            {
                Debug.LogWarning("[FoodTester] Purchase failed (likely not enough currency). Cannot consume.");
            }
        }
    }
}
