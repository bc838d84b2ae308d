using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows one row of the exploration list. Setup stores a spot, checks whether its id is in the
/// visited save, and colours the icon, name, status and background to match. Clicking the row opens
/// the discovery popup for the stored spot.
/// </summary>
public class SpotListItemUI : MonoBehaviour
{
    [Header("UI References")]
    public Button clickButton;
    public Image spotIcon;
    public TMP_Text spotNameText;
    public TMP_Text statusText;
    public Image backgroundPanel;

    [Header("Background Colors")]
    public Color visitedBgColor = new Color(1f, 1f, 1f, 1f); // Solid white (opaque)
    public Color unvisitedBgColor = new Color(0.8f, 0.8f, 0.8f, 1f); // Solid gray

    [Header("Text Colors")]
    public Color visitedTextColor = new Color(0.1f, 0.1f, 0.1f, 1f); // Dark solid
    public Color unvisitedTextColor = new Color(0.4f, 0.4f, 0.4f, 1f); // Gray

    private SpotData currentData;

    public void Setup(SpotData spotData)
    {
        currentData = spotData;
        // A null spot is stored but leaves the visuals untouched, and later clicks on the row are
        // then ignored.
        if (currentData == null) return;

        // Each Setup call reads and parses the saved visited list again.
        bool isVisited = SpotSaveSystem.HasVisited(currentData.id);

        if (spotIcon != null)
        {
            spotIcon.sprite = currentData.icon;
            // An unvisited spot shows its icon tinted black at half alpha, as a silhouette.
            spotIcon.color = isVisited ? Color.white : new Color(0f, 0f, 0f, 0.5f);
        }

        if (spotNameText != null)
        {
            spotNameText.text = currentData.spotName;
            spotNameText.color = isVisited ? visitedTextColor : unvisitedTextColor;
        }

        if (statusText != null)
        {
            statusText.text = isVisited ? "Telah Dikunjungi" : "Belum Ditemukan";
            statusText.color = isVisited ? visitedTextColor : unvisitedTextColor;
        }

        if (backgroundPanel != null)
        {
            backgroundPanel.color = isVisited ? visitedBgColor : unvisitedBgColor;
        }
    }

    void Start()
    {
        if (clickButton != null)
        {
            // The listener is added in Start, which runs after Setup has been called on a freshly
            // instantiated row; Setup does not depend on it.
            clickButton.onClick.AddListener(OnItemClicked);
        }
    }

    private void OnItemClicked()
    {
        if (currentData == null) return;

        if (SpotUIController.Instance != null)
        {
            SpotUIController.Instance.ShowDiscoveryPopup(currentData);
        }
    }
}
