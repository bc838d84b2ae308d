using UnityEngine;
using Telrotor.Events;

/// <summary>
/// Singleton for the maintain-sugar quest: progress adds up, and reaching the target reports the
/// vitals as stabilised, once.
/// </summary>
public class QuestTrigger : MonoBehaviour
{
    public static QuestTrigger Instance { get; private set; }

    [Header("Maintain Sugar Quest")]
    public float maintainSugarTarget = 60f;
    public float maintainSugarProgress;

    private bool maintainSugarDone;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void TriggerMaintainSugar(float amount)
    {
        if (maintainSugarDone) return;

        maintainSugarProgress += amount;
        if (maintainSugarProgress >= maintainSugarTarget)
        {
            maintainSugarDone = true;
            GameEventManager.TriggerVitalsStabilized(true);
        }
    }
}
