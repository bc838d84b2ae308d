/*
 * Holds a named, described, ordered list of quiz questions, which QuizManager plays in list order
 * and refuses to start when empty.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "NewQuizSequence", menuName = "Telrotor/Quiz Sequence Data")]
public class QuizSequenceData : ScriptableObject
{
    [Header("Sequence Information")]
    public string sequenceName;
    [TextArea]
    public string sequenceDescription;
    
    [Header("Questions")]
    public List<QuizData> questions = new List<QuizData>();
}
