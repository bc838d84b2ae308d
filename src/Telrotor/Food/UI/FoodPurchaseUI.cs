/*
 * Popup for one food package. SetupPreview fills the preview and nutrition texts and shows the
 * main panel, the nutrition and confirmation panels open on top of it, and ConfirmPurchase hands
 * the package to FoodManager.PurchaseFood. On success the package is also consumed there, then
 * this popup shows its educational text, and closing that text destroys the whole popup object.
 * currentFood is the state every step shares, and the actions that need it return early while it
 * is null.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Telrotor.Food;

namespace Telrotor.Food.UI
{
    public class FoodPurchaseUI : MonoBehaviour
    {
        [Header("System References")]
        [Tooltip("Optional: drag the specific food definition here if this UI is hardcoded, or set via code.")]
        [SerializeField] private FoodPackageDefinition currentFood;

        [Header("Preview UI")]
        public GameObject mainPreviewPanel;
        public Image foodImage;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI caloriesText; 

        [Header("Nutritional UI")]
        public GameObject nutritionalPopupPanel;
        public TextMeshProUGUI carbText;     // Sumber Karbohidrat
        public TextMeshProUGUI proteinText;  // Sumber Protein
        public TextMeshProUGUI fiberText;    // Sumber Serat
        public TextMeshProUGUI giText;       // Indeks Glikemik
        public TextMeshProUGUI sugarText;    // Kadar Gula
        public TextMeshProUGUI healthRatingText; // Peringkat Kesehatan

        [Header("Purchase Confirmation UI")]
        public GameObject confirmationPanel;
        public TextMeshProUGUI confirmationPromptText;

        [Header("Educational Feedback UI")]
        public GameObject educationalPanel; 
        public TextMeshProUGUI educationalFeedbackText;

        /// <summary>
        /// Every text field is optional and skipped when unassigned, but food itself is read
        /// without a check, so it must be non-null.
        /// </summary>
        public void SetupPreview(FoodPackageDefinition food)
        {
            currentFood = food;

            if (foodImage != null) foodImage.sprite = food.PackageImage;
            if (nameText != null) nameText.text = food.PackageName;
            // Prints the raw integer and the currency, so 15000 and IDR give "15000 IDR", with no
            // thousands separators.
            if (priceText != null) priceText.text = $"{food.PriceAmount} {food.CurrencyType}";
            if (caloriesText != null) caloriesText.text = $"{food.Calories} kcal";

            if (carbText != null) carbText.text = "Karbohidrat: " + food.CarbohydrateSource;
            if (proteinText != null) proteinText.text = "Protein: " + food.ProteinSource;
            if (fiberText != null) fiberText.text = "Serat: " + food.FiberSource;
            if (giText != null) giText.text = "Indeks Glikemik: " + food.GlycemicIndex;
            if (sugarText != null) sugarText.text = "Kadar Gula: " + food.SugarLevel;
            if (healthRatingText != null) healthRatingText.text = $"Peringkat Kesehatan: {food.HealthRating}/10";

            // Reopening the popup for another package starts from the preview alone, with no
            // overlay panel left open from the last one.
            HideAllPopups();

            if (mainPreviewPanel != null) mainPreviewPanel.SetActive(true);
        }

        public void OpenNutritionalPopup()
        {
            if (nutritionalPopupPanel != null) nutritionalPopupPanel.SetActive(true);
        }

        public void CloseNutritionalPopup()
        {
            if (nutritionalPopupPanel != null) nutritionalPopupPanel.SetActive(false);
        }

        public void OpenPurchaseConfirmation()
        {
            if (currentFood == null) return;

            if (confirmationPromptText != null)
            {
                confirmationPromptText.text = $"Apakah Anda yakin ingin membeli {currentFood.PackageName} seharga {currentFood.PriceAmount} {currentFood.CurrencyType}?";
            }

            if (confirmationPanel != null) confirmationPanel.SetActive(true);
        }

        public void ClosePurchaseConfirmation()
        {
            if (confirmationPanel != null) confirmationPanel.SetActive(false);
        }

        public void ConfirmPurchase()
        {
            // Returns quietly when no package is set or no FoodManager exists, so the confirmation
            // panel stays open in those cases.
            if (currentFood == null || FoodManager.Instance == null) return;

            bool success = FoodManager.Instance.PurchaseFood(currentFood);
            
            // The confirmation closes whether or not the purchase worked. A failure leaves only
            // the preview, while FoodManager raises OnPurchaseFailed for listeners such as the
            // shop.
            ClosePurchaseConfirmation();

            if (success) 
            {
                // Play Notification if managed
                if (NotificationManager.Instance != null)
                {
                    NotificationManager.Instance.ShowNotification($"Berhasil membeli {currentFood.PackageName}!", false);
                }
                
                ShowEducationalFeedback();
            }
        }

        private void ShowEducationalFeedback()
        {
            // Both the panel and the text must be assigned, or nothing appears after the purchase
            // and the popup stays until CloseEntirePurchaseScreen is called another way.
            if (educationalPanel != null && educationalFeedbackText != null)
            {
                educationalFeedbackText.text = currentFood.EducationalFeedback;
                educationalPanel.SetActive(true);
            }
        }

        public void CloseEducationalFeedback()
        {
            CloseEntirePurchaseScreen();
        }

        /// <summary>
        /// Turns off the three overlay panels and leaves mainPreviewPanel as it is.
        /// </summary>
        public void HideAllPopups()
        {
            CloseNutritionalPopup();
            ClosePurchaseConfirmation();
            if (educationalPanel != null) educationalPanel.SetActive(false);
        }

        // Utility method to destroy the popup after the user closes it from the parent canvas
        public void CloseEntirePurchaseScreen()
        {
            Destroy(this.gameObject);
        }
    }
}
