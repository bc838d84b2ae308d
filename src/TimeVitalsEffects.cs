/*
 * Changes PlayerVitals stamina and blood sugar each time the GameTimeController reports a new day
 * phase. It subscribes in OnEnable and unsubscribes in OnDisable, so both references must be
 * assigned before the component is enabled.
 */
using UnityEngine;

public class TimeVitalsEffects : MonoBehaviour
{
    public GameTimeController time;
    public PlayerVitals vitals;

    void OnEnable()
    {
        time.OnPhaseChanged += ApplyPhaseEffect;
    }

    void OnDisable()
    {
        time.OnPhaseChanged -= ApplyPhaseEffect;
    }

    void ApplyPhaseEffect(DayPhase phase)
    {
        switch (phase)
        {
            // Across one full day of phase changes, the effects net -5 stamina and +5 blood sugar.
            case DayPhase.Morning:
                vitals.ModifyStamina(10);
                break;
            case DayPhase.Afternoon:
                break;
            case DayPhase.Evening:
                vitals.ModifyStamina(-5);
                break;
            case DayPhase.Night:
                vitals.ModifyStamina(-10);
                vitals.ModifyBloodSugar(5);
                break;
        }
    }
}
