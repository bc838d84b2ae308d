using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows one student activity as a card with its name, cost and description. OnStartActivity passes
/// the stored activity to PlayerManager, and logs an error instead when no PlayerManager exists.
/// </summary>
public class StudentActivityCardUI : MonoBehaviour
{
    [Header("UI")]
    public TMP_Text activityNameText;
    public TMP_Text effectText;
    public TMP_Text descriptionText;
    public Button startButton;

    private StudentActivityData activityData;

    public void Setup(StudentActivityData data)
    {
        activityData = data;

        activityNameText.text = data.activityName;
        // calorieBurn 120 and timeCost 30 read as "-120 kcal | -30 menit".
        effectText.text =
            $"-{data.calorieBurn} kcal | -{data.timeCost} menit";
        descriptionText.text = data.description;
    }

    public void OnStartActivity()
    {
        // Checks before applying the activity, because Instance is dereferenced on the next use.
        if (PlayerManager.Instance == null)
        {
            Debug.LogError("PlayerManager belum ada di scene!");
            return;
        }
        PlayerManager.Instance.ApplyActivity(activityData);
        Debug.Log("Klik activity: " + activityData.activityName);
        Debug.Log("PlayerManager: " + PlayerManager.Instance);
    }

}
