/*
 * Runs a day clock on scaled time and reports day rollovers and phase changes through Action
 * callbacks. currentTime01 climbs from 0 to 1 over dayDuration seconds. GetHour and GetMinute map
 * that fraction onto a 24-hour clock offset by startHour, and UpdatePhase splits the day into four
 * equal quarters.
 */
using UnityEngine;
using System;

public class GameTimeController : MonoBehaviour
{
    [Header("Time Settings")]
    [Tooltip("Total duration of 1 day in seconds")]
    public float dayDuration = 600f; // 10 minutes

    [Range(0f,1f)]
    public float currentTime01 = 0f;

    public int currentDay = 1;
    public int startHour = 6;

    // Events
    public Action OnNewDay;
    public Action<DayPhase> OnPhaseChanged;

    private DayPhase currentPhase;

    /// <summary>
    /// Example: with startHour 6, a fraction of 0.75 gives 18 + 6 = 24, which wraps to hour 0.
    /// </summary>
    public int GetHour() =>
        Mathf.FloorToInt(currentTime01 * 24f + startHour) % 24;

    public int GetMinute()
    {
        float hours = currentTime01 * 24f + startHour;
        // Keeps the fractional hour as minutes: a fraction of 0.3 gives 7.2 + 6 = 13.2 hours, so
        // 12 minutes and a display of 13:12.
        return Mathf.FloorToInt((hours - Mathf.Floor(hours)) * 60f);
    }
    public string GetTimeString()
    {
        return $"{GetHour():00}:{GetMinute():00}";
    }

    public string CurrentPhaseToString()
    {
        switch(currentPhase)
        {
            case DayPhase.Morning:
                return "Morning";
            case DayPhase.Afternoon:
                return "Afternoon";
            case DayPhase.Evening:
                return "Evening";
            case DayPhase.Night:
                return "Night";
            default:
                return  "";
        }
    }

    void Update()
    {
        // Scaled delta time means the clock stops while Time.timeScale is 0; with the default 600
        // s day, each second adds 1/600.
        currentTime01 += Time.deltaTime / dayDuration;

        if (currentTime01 >= 1f)
        {
            // Any amount past 1 is dropped rather than carried into the next day.
            currentTime01 = 0f;
            currentDay++;
            OnNewDay?.Invoke();
        }

        UpdatePhase();
    }

    void UpdatePhase()
    {
        DayPhase newPhase;

        if (currentTime01 < 0.25f) newPhase = DayPhase.Morning;
        else if (currentTime01 < 0.5f) newPhase = DayPhase.Afternoon;
        else if (currentTime01 < 0.75f) newPhase = DayPhase.Evening;
        else newPhase = DayPhase.Night;

        // currentPhase starts as Morning, the enum's default, so starting at fraction 0 raises no
        // event; subscribers hear only changes.
        if (newPhase != currentPhase)
        {
            currentPhase = newPhase;
            OnPhaseChanged?.Invoke(currentPhase);
        }
    }
}

public enum DayPhase
{
    Morning,
    Afternoon,
    Evening,
    Night
}
