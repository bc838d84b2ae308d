/*
 * Keeps the player's balance as a singleton, loading it from PlayerPrefs on Start (25000 when no
 * save exists); every change is saved at once and shown on the optional label.
 */
using UnityEngine;
using TMPro;

public class MoneyManager : MonoBehaviour
{
    public static MoneyManager Instance { get; private set; }

    [SerializeField] private int saldo = 0;
    [SerializeField] private TextMeshProUGUI saldoText;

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

    void Start()
    {
        // Load saldo dari save terakhir
        saldo = PlayerPrefs.GetInt("PlayerMoney", 25000);
        UpdateSaldoUI();
    }

public void AddMoney(int amount)
{
    saldo += amount;
    SaveMoney();
    UpdateSaldoUI();
    Debug.Log($"Added {amount}. New saldo: {saldo}");
}

public bool SpendMoney(int amount)
{
    // A short balance fails with no change; spending exactly the balance succeeds and leaves 0.
    if (saldo >= amount)
    {
        saldo -= amount;
        SaveMoney();
        UpdateSaldoUI();
        return true;
    }
    return false;
}

private void SaveMoney()
{
    PlayerPrefs.SetInt("PlayerMoney", saldo);
    PlayerPrefs.Save();
}

public int GetSaldo()
{
    return saldo;
}

private void UpdateSaldoUI()
{
    if (saldoText != null)
    {
        // N0 formats a whole number with thousands separators for the current culture, e.g. 25000
        // becomes "Rp 25,000".
        saldoText.text = "Rp " + saldo.ToString("N0");
    }
}

}
