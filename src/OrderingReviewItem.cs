/*
 * Fills one review row for a step: its number and name, description, icon, and a correct or
 * incorrect marker chosen by isCorrect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OrderingReviewItem : MonoBehaviour
{
    [Header("UI Elements")]
    public Image iconImage;
    public TextMeshProUGUI stepNameText;
    public TextMeshProUGUI descriptionText;
    public Image statusIcon; 
    
    [Header("Status Icons")]
    public Sprite correctSprite;
    public Sprite incorrectSprite;
    public Color correctColor = Color.green;
    public Color incorrectColor = Color.red;

    public void Setup(int stepNumber, ProcessStepData stepData, bool isCorrect)
    {
        if (stepNameText != null)
        {
            // stepNumber is shown as given; OrderingReviewPopup passes i + 1, so the first row
            // reads "1. name".
            stepNameText.text = $"{stepNumber}. {stepData.stepName}";
        }

        if (descriptionText != null)
        {
            descriptionText.text = stepData.description;
        }

        if (iconImage != null)
        {
            iconImage.sprite = stepData.stepIcon;
            // The icon is hidden when the step has no sprite.
            iconImage.enabled = stepData.stepIcon != null;
        }

        if (statusIcon != null)
        {
            statusIcon.sprite = isCorrect ? correctSprite : incorrectSprite;
            statusIcon.color = isCorrect ? correctColor : incorrectColor;
            // The marker is tinted either way but hidden when the chosen sprite is unassigned.
            statusIcon.enabled = statusIcon.sprite != null; 
        }
    }
}
