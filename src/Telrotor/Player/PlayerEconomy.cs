/*
 * Holds the player's currency balance as a single instance and reports each change through
 * OnCurrencyChanged. Both methods refuse negative amounts.
 */
using UnityEngine;
using System;

namespace Telrotor.Player
{
    public class PlayerEconomy : MonoBehaviour
    {
        public static PlayerEconomy Instance { get; private set; }

        [Header("Balances")]
        [SerializeField] private int currentCurrency = 100000; // Starting allowance
        /// <summary>
        /// Receives the new balance after a change.
        /// </summary>
        public Action<int> OnCurrencyChanged;

        void Awake()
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

        public int GetCurrency()
        {
            return currentCurrency;
        }

        public void AddCurrency(int amount)
        {
            if (amount < 0) return;
            currentCurrency += amount;
            OnCurrencyChanged?.Invoke(currentCurrency);
        }

        public bool DeductCurrency(int amount)
        {
            if (amount < 0) return false;
            // Deduction never drives the balance below zero: from 100000, deducting 20000 leaves
            // 80000 and returns true, while deducting 150000 returns false and leaves it
            // unchanged.
            if (currentCurrency >= amount)
            {
                currentCurrency -= amount;
                OnCurrencyChanged?.Invoke(currentCurrency);
                return true;
            }
            return false;
        }
    }
}
