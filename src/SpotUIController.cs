using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Manages the exploration menu and the discovery popup. In Start it subscribes to SpotManager's
/// discovery event, so each new discovery shows the popup and rebuilds the spot list. RefreshUI
/// destroys the tracked rows, creates one row per registered spot and updates the progress text and
/// slider. Opening and closing the menu also toggles the cursor through UICursorManager. Only one
/// popup routine runs at a time.
/// </summary>
public class SpotUIController : MonoBehaviour
{
    public static SpotUIController Instance;

    [Header("Exploration Menu UI")]
    public GameObject explorationMenuPanel; // Container for the list menu
    public Transform listItemContainer; // Parent transform for dynamic list items
    public GameObject spotListItemPrefab; // Prefab of the individual list item
    public TMP_Text explorationProgressText;
    public Slider explorationProgressSlider;

    [Header("Discovery Popup UI")]
    public GameObject discoveryPopupPanel;
    public Image popupIcon;
    public TMP_Text popupSpotNameText;
    public TMP_Text popupDescriptionText;

    /// <summary>
    /// Keeps the running popup routine so that a newer popup can cancel it.
    /// </summary>
    private Coroutine activePopupCoroutine;
    private List<SpotListItemUI> activeListItems = new List<SpotListItemUI>();

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        // Both panels start hidden whatever state they had in the scene.
        if (explorationMenuPanel != null) explorationMenuPanel.SetActive(false);
        if (discoveryPopupPanel != null) discoveryPopupPanel.SetActive(false);
    }

    void Start()
    {
        // Subscribing in Start relies on Unity running every Awake first, by which time
        // SpotManager.Instance has been set.
        if (SpotManager.Instance != null)
        {
            SpotManager.Instance.OnSpotDiscovered.AddListener(ShowDiscoveryPopup);
            // The list is rebuilt on each discovery even while the menu is closed.
            SpotManager.Instance.OnSpotDiscovered.AddListener((data) => RefreshUI());
        }
    }

    public void OpenExplorationMenu()
    {
        if (explorationMenuPanel != null)
        {
            explorationMenuPanel.SetActive(true);
            RefreshUI();

            if (UICursorManager.Instance != null)
            {
                UICursorManager.Instance.EnableCursor(true);
            }
        }
    }

    public void CloseExplorationMenu()
    {
        if (explorationMenuPanel != null)
        {
            explorationMenuPanel.SetActive(false);
            
            if (UICursorManager.Instance != null)
            {
                UICursorManager.Instance.EnableCursor(false);
            }
        }
    }

    private void RefreshUI()
    {
        if (SpotManager.Instance == null || listItemContainer == null || spotListItemPrefab == null) return;

        // Clear old items
        foreach (var item in activeListItems)
        {
            // The null check skips rows that Unity has already destroyed.
            if (item != null) Destroy(item.gameObject);
        }
        activeListItems.Clear();

        // Instantiate new items from all registered spots
        foreach (var spot in SpotManager.Instance.allSpots)
        {
            GameObject itemObj = Instantiate(spotListItemPrefab, listItemContainer);
            SpotListItemUI itemUI = itemObj.GetComponent<SpotListItemUI>();
            
            if (itemUI != null)
            {
                itemUI.Setup(spot);
                activeListItems.Add(itemUI);
            }
        }

        // Update Progress text and slider
        float progress = SpotManager.Instance.GetExplorationProgress();
        if (explorationProgressText != null)
        {
            // The 0 format rounds to a whole percent, so a progress of 0.4 reads "Eksplorasi:
            // 40%".
            explorationProgressText.text = $"Eksplorasi: {(progress * 100f):0}%";
        }
        if (explorationProgressSlider != null)
        {
            // The progress is a 0 to 1 fraction, so the slider's range should be 0 to 1 for it to
            // show in full.
            explorationProgressSlider.value = progress;
        }
    }

    public void ShowDiscoveryPopup(SpotData spotData)
    {
        if (discoveryPopupPanel == null || spotData == null) return;

        if (activePopupCoroutine != null)
        {
            // Without this, popup A shown at 0 s would hide popup B, shown at 2 s, when A's timer
            // ends at 3.5 s.
            StopCoroutine(activePopupCoroutine);
        }
        activePopupCoroutine = StartCoroutine(PopupRoutine(spotData));
    }

    private System.Collections.IEnumerator PopupRoutine(SpotData spotData)
    {
        if (popupIcon != null) popupIcon.sprite = spotData.icon;
        if (popupSpotNameText != null) popupSpotNameText.text = spotData.spotName;
        if (popupDescriptionText != null) popupDescriptionText.text = spotData.description;

        discoveryPopupPanel.SetActive(true);
        
        yield return new WaitForSeconds(3.5f);
        
        discoveryPopupPanel.SetActive(false);
        // Clearing the field means the next popup has nothing to stop.
        activePopupCoroutine = null;
    }
}
