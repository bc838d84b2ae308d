/*
 * Holds one quiz question as an asset, with its options, the index of the correct option, the
 * rewards, the penalties and the feedback text.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One question of a quiz sequence; correctIndex points into options.
/// </summary>
[CreateAssetMenu(fileName = "NewQuizData", menuName = "Telrotor/Quiz Data")]
public class QuizData : ScriptableObject
{
    [Header("Question")]
    [TextArea]
    public string question;
    public List<string> options = new List<string>();
    /// <summary>
    /// Nothing here checks that correctIndex falls within options.
    /// </summary>
    public int correctIndex;

    [Header("Reward")]
    public float rewardConsistency;
    public int rewardCoin;

    [Header("Penalty")]
    public float sugarPenalty;
    public float staminaPenalty;

    [Header("Feedback")]
    [TextArea]
    public string feedbackMessage;
}
