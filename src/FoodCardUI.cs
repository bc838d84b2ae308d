/*
 * Shows one food's image, name and nutrients and keeps its selected state in PlayerPrefs through
 * FoodPrefHelper. Setup reads the saved state and, when it is selected, adds the food to
 * PlayerManager's history, so rebuilding the cards re-registers saved picks. OnToggleFood flips
 * the state, saves it, and adds or removes the history entry to match. Both paths end by
 * refreshing the icon and the button label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FoodCardUI : MonoBehaviour
{
    [Header("Food UI")]
    public Image foodImage;
    public TMP_Text foodNameText;
    public TMP_Text caloriesText;
    public TMP_Text carbText;
    public TMP_Text proteinText;
    public TMP_Text fatText;

    [Header("Button")]
    public Button selectButton;
    public TMP_Text buttonText;

    [Header("Icon (Child Image)")]
    public Image iconImage;

    public Sprite enabledSprite;   // 🔥 sprite sisa/utuh
    public Sprite disabledSprite;  // 🔥 sprite 1/4

    /// <summary>
    /// Assigned only in Setup, which must run before OnToggleFood.
    /// </summary>
    private FoodData foodData;
    private bool isSelected;

    public void Setup(FoodData data)
    {
        foodData = data;

        // FOOD INFO
        foodImage.sprite = data.foodImage;
        foodNameText.text = data.foodName;
        caloriesText.text = $"{data.calories} kcal";
        carbText.text = $"🍞 {data.carbohydrates} g";
        proteinText.text = $"💪 {data.protein} g";
        fatText.text = $"🧈 {data.fat} g";

        // READ STATE
        isSelected = FoodPrefHelper.IsSelected(foodData.foodId);

        // 🔥 Kalau sudah terpilih → masukkan ke history
        if (isSelected)
        {
            // Runs on every Setup call for a food that is already saved as selected.
            PlayerManager.Instance.AddFoodHistory(foodData);
        }

        UpdateIconVisual();
    }

    public void OnToggleFood()
    {
        // Toggle state
        isSelected = !isSelected;

        // Simpan ke PlayerPrefs
        FoodPrefHelper.SetSelected(foodData.foodId, isSelected);

        // Update history
        if (isSelected)
        {
            PlayerManager.Instance.AddFoodHistory(foodData);
        }
        else
        {
            PlayerManager.Instance.RemoveFoodHistory(foodData);
        }

        // Update icon & text
        UpdateIconVisual();
    }

    private void UpdateIconVisual()
    {
        // Update icon sprite
        if (iconImage != null)
        {
            // Selected shows enabledSprite and unselected shows disabledSprite; a missing icon
            // reference is skipped.
            iconImage.sprite = isSelected ? enabledSprite : disabledSprite;
        }

        // (OPTIONAL) tombol text juga berubah agar konsisten
        if (buttonText != null)
        {
            // The label names the action the next press performs: "Batal" when selected, "Pilih"
            // otherwise.
            buttonText.text = isSelected ? "Batal" : "Pilih";
        }
    }
}
