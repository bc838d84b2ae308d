/*
 * Runs one quiz sequence at a time, one question after another. StartQuizSequence stores the
 * sequence and shows question 0 through QuizUIController. SubmitAnswer applies rewards or
 * penalties to the player's vitals. NextQuestion either loads the following question or ends the
 * sequence. The isActive flag gates every public entry point, so answers and advancing are ignored
 * when no sequence is running. Ending the sequence clears it, shows the UI's end screen and raises
 * a mini-game success event under the "TermMaster" id.
 */
using UnityEngine;
using Telrotor.Events;

public class QuizManager : MonoBehaviour
{
    public static QuizManager Instance;
    public PlayerVitals vitals;

    private QuizSequenceData currentSequence;
    private int currentQuestionIndex;
    private QuizData currentQuiz;
    private bool isActive;

    void Awake()
    {
        // The first instance becomes the shared one, and any later copy destroys its whole
        // GameObject.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    public void StartQuizSequence(QuizSequenceData sequence)
    {
        // The empty-list check matters because LoadCurrentQuestion indexes questions[0] straight
        // away and would throw on an empty list.
        if (isActive || sequence == null || sequence.questions.Count == 0) return;

        currentSequence = sequence;
        currentQuestionIndex = 0;
        isActive = true;

        LoadCurrentQuestion();
    }

    private void LoadCurrentQuestion()
    {
        currentQuiz = currentSequence.questions[currentQuestionIndex];
        QuizUIController.Instance.ShowQuiz(currentQuiz);
    }

    public void SubmitAnswer(int selectedIndex)
    {
        if (!isActive) return;

        // The result is decided here, separately from the UI, so the rewards depend only on
        // correctIndex in the quiz data.
        if (selectedIndex == currentQuiz.correctIndex)
        {
            // A correct answer gives the quiz's consistency reward plus a fixed 50000 money,
            // whatever reward fields the quiz holds.
            vitals.ModifyConsistency(currentQuiz.rewardConsistency);
            
            if (MoneyManager.Instance != null)
            {
                MoneyManager.Instance.AddMoney(50000);
            }
            if (NotificationManager.Instance != null)
            {
                NotificationManager.Instance.ShowNotification("Jawaban Benar! +Rp 50.000", false);
            }
            
            if (QuestTrigger.Instance != null)
            {
                // Memberikan sedikit progress ke minigame
                QuestTrigger.Instance.TriggerMaintainSugar(Time.deltaTime);
            }
        }
        else
        {
            // Both penalties are stored as positive sizes: sugar is raised by sugarPenalty, and
            // stamina is lowered by negating staminaPenalty, so a penalty of 10 calls
            // ModifyStamina(-10).
            vitals.ModifyBloodSugar(currentQuiz.sugarPenalty);
            vitals.ModifyStamina(-currentQuiz.staminaPenalty);
        }
    }

    public void NextQuestion()
    {
        if (!isActive) return;

        currentQuestionIndex++;

        // With 3 questions, the third call raises the index to 3, which fails this test and ends
        // the sequence.
        if (currentQuestionIndex < currentSequence.questions.Count)
        {
            LoadCurrentQuestion();
        }
        else
        {
            EndSequence();
        }
    }

    private void EndSequence()
    {
        // Clearing isActive first means any further SubmitAnswer or NextQuestion calls are ignored
        // until a new sequence starts.
        isActive = false;
        currentSequence = null;
        QuizUIController.Instance.ShowEndSequence();

        GameEventManager.TriggerMiniGameSuccess("TermMaster");
    }
}
