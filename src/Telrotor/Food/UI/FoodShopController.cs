/*
 * Shop screen. PopulateShop builds one card per listed package under gridParent, a card click
 * calls OpenPurchasePreview to spawn a FoodPurchaseUI popup, and purchases are watched through
 * FoodManager's callbacks. A successful purchase raises OnPurchaseSuccess and hides this shop
 * after closeDelay seconds, and a failed one shows a notification.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Collections;
using Telrotor.Food;

namespace Telrotor.Food.UI
{
    public class FoodShopController : MonoBehaviour
    {
        [Header("Data References")]
        [Tooltip("Drag all the FoodPackageDefinition assets from your project folder into here.")]
        public List<FoodPackageDefinition> availableFoods;

        [Header("UI References")]
        [Tooltip("The parent object with a GridLayoutGroup (for spacing).")]
        public Transform gridParent;
        [Tooltip("The Prefab card containing the FoodShopItemUI script.")]
        public GameObject foodShopItemPrefab;
        [Tooltip("The Prefab card containing the FoodPurchaseUI script.")]
        public GameObject foodPurchaseUIPrefab;
        [Tooltip("Optional: Where to spawn the popup. Leave empty to spawn in the current Canvas.")]
        public Transform popupContainer;

        [Header("Close Settings")]
        [SerializeField] private float closeDelay = 3f;

        [Header("Events")]
        public UnityEvent OnPurchaseSuccess;

        /// <summary>
        /// Subscribes only if FoodManager.Instance exists at enable time. If this runs before
        /// FoodManager's Awake, the shop gets no purchase callbacks until it is enabled again.
        /// Unsubscribing in OnDisable stops a hidden shop from reacting to purchases.
        /// </summary>
        private void OnEnable()
        {
            if (FoodManager.Instance != null)
            {
                FoodManager.Instance.OnFoodPurchased += HandleFoodPurchased;
                FoodManager.Instance.OnPurchaseFailed += HandlePurchaseFailed;
            }
        }

        private void OnDisable()
        {
            if (FoodManager.Instance != null)
            {
                FoodManager.Instance.OnFoodPurchased -= HandleFoodPurchased;
                FoodManager.Instance.OnPurchaseFailed -= HandlePurchaseFailed;
            }
        }

        private void Start()
        {
            PopulateShop();
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so the old cards are still children while
        /// the new ones are added after them.
        /// </summary>
        public void PopulateShop()
        {
            // Clear existing children in the grid just in case
            foreach (Transform child in gridParent)
            {
                Destroy(child.gameObject);
            }

            // Instantiate a prefab for each food package
            foreach (var foodData in availableFoods)
            {
                // Null slots in the list are skipped. A prefab without FoodShopItemUI is still
                // instantiated but shows no package data.
                if (foodData == null) continue;

                GameObject newItemObj = Instantiate(foodShopItemPrefab, gridParent);
                FoodShopItemUI itemUI = newItemObj.GetComponent<FoodShopItemUI>();
                
                if (itemUI != null)
                {
                    itemUI.Setup(foodData, this);
                }
            }
        }

        /// <summary>
        /// Called by FoodShopItemUI when a user clicks on a shop item.
        /// </summary>
        public void OpenPurchasePreview(FoodPackageDefinition food)
        {
            if (foodPurchaseUIPrefab == null)
            {
                Debug.LogWarning("[FoodShopController] Food Purchase UI Prefab is not assigned in the Inspector!");
                return;
            }

            // Determine where to spawn the popup
            Transform spawnParent = (popupContainer != null) ? popupContainer : this.transform.parent;

            // Instantiate the purchase UI prefab onto the container
            GameObject popupObj = Instantiate(foodPurchaseUIPrefab, spawnParent);
            // The popup goes under popupContainer, or else under this shop's parent, so it is not
            // a child of the shop object that later deactivates itself.
            FoodPurchaseUI popupUI = popupObj.GetComponent<FoodPurchaseUI>();

            if (popupUI != null)
            {
                // Activated in case the prefab is saved inactive. A prefab lacking FoodPurchaseUI
                // is left as instantiated and never set up.
                popupObj.SetActive(true);
                popupUI.SetupPreview(food);
            }
        }

        /// <summary>
        /// Runs for every purchase made through FoodManager while this shop is enabled, not only
        /// for purchases started from its own popups.
        /// </summary>
        private void HandleFoodPurchased(FoodPackageDefinition food)
        {
            OnPurchaseSuccess?.Invoke();
            StartCoroutine(CloseShopWithDelay());
        }

        /// <summary>
        /// The reason text is ignored, and the notification shows its own fixed message.
        /// </summary>
        private void HandlePurchaseFailed(string reason)
        {
            if (NotificationManager.Instance != null)
            {
                NotificationManager.Instance.ShowNotification("Saldo tidak cukup!", true);
            }
        }

        private IEnumerator CloseShopWithDelay()
        {
            Debug.Log($"[FoodShopController] Purchase successful. Closing shop in {closeDelay} seconds...");
            yield return new WaitForSeconds(closeDelay);
            gameObject.SetActive(false);
        }
    }
}
