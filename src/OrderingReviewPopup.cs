/*
 * Lists the correct step order as review rows and marks each row by whether the player's step at
 * the same index is the same object. Setup rebuilds the rows on every call, and closing only
 * deactivates the popup, so one instance can be reused.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OrderingReviewPopup : MonoBehaviour
{
    [Header("UI Elements")]
    public Transform reviewContainer; 
    public GameObject reviewItemPrefab; 
    public Button closeButton; 

    private List<ProcessStepData> correctSteps;
    private List<ProcessStepData> currentSteps;

    private void Awake()
    {
        if (closeButton != null)
        {
            closeButton.onClick.AddListener(ClosePopup);
        }
    }

    public void Setup(List<ProcessStepData> correctOrderedSteps, List<ProcessStepData> playerCurrentSteps)
    {
        correctSteps = correctOrderedSteps;
        currentSteps = playerCurrentSteps;

        foreach (Transform child in reviewContainer)
        {
            Destroy(child.gameObject);
        }

        // Rows follow the correct list; a shorter player list or a null entry marks that step
        // incorrect.
        for (int i = 0; i < correctSteps.Count; i++)
        {
            GameObject itemObj = Instantiate(reviewItemPrefab, reviewContainer);
            OrderingReviewItem itemUI = itemObj.GetComponent<OrderingReviewItem>();
            
            bool isStepCorrect = false;
            if (i < currentSteps.Count && currentSteps[i] == correctSteps[i])
            {
                isStepCorrect = true;
            }

            itemUI.Setup(i + 1, correctSteps[i], isStepCorrect);
        }
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }
}
