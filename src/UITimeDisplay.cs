/*
 * Copies the clock's day number, phase name, day fraction and HH:MM string into the UI every
 * frame; all five references must be assigned.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UITimeDisplay : MonoBehaviour
{
    public GameTimeController timeController;
    public TMP_Text dayText;
    public TMP_Text phaseText;
    public Slider timeProgressBar;
    public TMP_Text clockText;

    void Update()
    {
        dayText.text = $"Day {timeController.currentDay}";
        phaseText.text = timeController.CurrentPhaseToString();
        // The slider gets the raw 0 to 1 day fraction, so it fills fully only if its range is also
        // 0 to 1.
        timeProgressBar.value = timeController.currentTime01;
        clockText.text = timeController.GetTimeString();
    }
}
