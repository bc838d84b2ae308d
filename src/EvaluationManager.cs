/*
 * Builds a multi-line text report from PlayerManager's player data: name, total calories,
 * remaining time, each chosen food and a one-line verdict. The risk verdict appears only above
 * 2200 calories, so exactly 2200 still reads as healthy.
 */
using UnityEngine;

public class EvaluationManager : MonoBehaviour
{
    public string GetEvaluationSummary()
    {
        PlayerData data = PlayerManager.Instance.playerData;

        var sb = new System.Text.StringBuilder();

        sb.AppendLine("=== HASIL AKHIR ===");
        sb.AppendLine($"Nama: {data.playerName}");
        sb.AppendLine($"Total Kalori: {data.totalCalories}");
        sb.AppendLine($"Sisa Waktu: {data.remainingTime} menit");
        sb.AppendLine("Pilihan Makanan:");

        foreach (var f in data.chosenFoods)
        {
            sb.AppendLine($"- {f.foodName} ({f.calories} kal)");
        }

        // Contoh evaluasi sederhana
        if (data.totalCalories > 2200)
            sb.AppendLine("⚠ Risiko metabolik meningkat");
        else
            sb.AppendLine("✅ Pola makan cukup sehat");

        return sb.ToString();
    }
}
