/*
 * One shop card. Setup stores the package and the owning FoodShopController and fills the optional
 * image, name, price and calorie texts. A button click then sends the stored package back to the
 * controller so it can open the purchase popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telrotor.Food;

namespace Telrotor.Food.UI
{
    public class FoodShopItemUI : MonoBehaviour
    {
        [Header("UI Elements")]
        public Image foodImage;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI caloriesText; // Optional for preview

        private FoodPackageDefinition foodData;
        private FoodShopController shopController;

        /// <summary>
        /// The image keeps its prefab sprite when the package has none, and the price shows as the
        /// raw amount followed by the currency.
        /// </summary>
        public void Setup(FoodPackageDefinition data, FoodShopController controller)
        {
            foodData = data;
            shopController = controller;

            // Set standard display info
            if (foodImage != null && data.PackageImage != null)
                foodImage.sprite = data.PackageImage;
                
            if (nameText != null)
                nameText.text = data.PackageName;

            if (priceText != null)
            {
                // E.g. "15000 IDR"
                priceText.text = $"{data.PriceAmount} {data.CurrencyType}"; 
            }
                
            if (caloriesText != null)
                caloriesText.text = $"{data.Calories} kcal";
        }

        /// <summary>
        /// This should be bound to the Button's OnClick() event in the Unity Inspector.
        /// </summary>
        public void OnClickOpenPreview()
        {
            // Both references come only from Setup, so a card clicked before Setup logs a warning
            // instead of opening anything.
            if (shopController != null && foodData != null)
            {
                shopController.OpenPurchasePreview(foodData);
            }
            else
            {
                Debug.LogWarning("[FoodShopItemUI] Missing reference to FoodShopController or FoodData.");
            }
        }
    }
}
