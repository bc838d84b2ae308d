using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

/// <summary>
/// Drives the quiz screen. ShowQuiz fills in the question and option buttons, and a click locks
/// input, reports the answer to QuizManager and colours the buttons with feedback. Advancing
/// happens through the next button or, when that button is absent, automatically after a 3.5 second
/// delay. ShowEndSequence shows a closing panel, or hides the quiz when no end panel is assigned.
/// Each show or hide step falls back to toggling the feedback text's own object when feedbackPanel
/// is unassigned.
/// </summary>
public class QuizUIController : MonoBehaviour
{
    public static QuizUIController Instance;

    [Header("UI")]
    public GameObject quizPanel;
    public TMP_Text questionText;
    public List<Button> optionButtons;

    [Header("Feedback UI")]
    public GameObject feedbackPanel;
    public TMP_Text feedbackText;
    public Button nextButton;

    [Header("End Sequence UI")]
    public GameObject endSequencePanel;
    public TMP_Text endSequenceText; // Opsional, jika ingin menampilkan pesan selesai
    public Button closeQuizButton;   // Tombol untuk menutup Quiz UI saat sequence selesai

    private QuizData currentQuiz;
    /// <summary>
    /// This is set on the first option click and cleared only by ShowQuiz, so only one answer per
    /// question reaches SubmitAnswer through this UI.
    /// </summary>
    private bool inputLocked = false;

    [Header("Colors")]
    public Color normalColor = Color.white;
    public Color correctColor = new Color(0.3f, 0.85f, 0.4f);
    public Color wrongColor = new Color(0.9f, 0.3f, 0.3f);

    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        // quizPanel is used here without a null check, so it must be assigned in the inspector.
        quizPanel.SetActive(false);
        
        // Pastikan feedback & end sequence panel tidak terlihat di awal
        if (feedbackPanel != null) feedbackPanel.SetActive(false);
        else if (feedbackText != null) feedbackText.gameObject.SetActive(false);
        
        if (endSequencePanel != null) endSequencePanel.SetActive(false);

        if (nextButton != null)
        {
            // The listener is added once here; ShowQuiz never rebinds the next button.
            nextButton.onClick.AddListener(OnNextClicked);
        }
        
        if (closeQuizButton != null)
        {
            // The close button only hides panels and does not touch QuizManager's state.
            closeQuizButton.onClick.AddListener(HideQuiz);
        }
    }

    public void ShowQuiz(QuizData quiz)
    {
        currentQuiz = quiz;

        quizPanel.SetActive(true);

        // Sembunyikan feedback, tampilkan soal
        if (feedbackPanel != null) feedbackPanel.SetActive(false);
        else if (feedbackText != null) feedbackText.gameObject.SetActive(false);
        
        if (endSequencePanel != null) endSequencePanel.SetActive(false);

        // Unlocks input for the new question after the previous one locked it.
        inputLocked = false;

        questionText.text = quiz.question;

        // The loop runs over buttons rather than options. With 4 buttons and 3 options, button 3
        // is hidden, and any options beyond the button count are never shown.
        for (int i = 0; i < optionButtons.Count; i++)
        {
            // Each lambda needs its own copy, because capturing the shared loop variable i would
            // make every button report optionButtons.Count.
            int index = i; // Capture closure

            if (i < quiz.options.Count)
            {
                optionButtons[i].gameObject.SetActive(true);
                optionButtons[i].interactable = true;

                // Reset warna
                optionButtons[i].GetComponent<Image>().color = normalColor;

                // The label is the first TMP_Text found under the button.
                optionButtons[i].GetComponentInChildren<TMP_Text>().text = quiz.options[i];

                // Clearing old listeners stops handlers from earlier questions from piling up,
                // which would submit several answers per click.
                optionButtons[i].onClick.RemoveAllListeners();
                optionButtons[i].onClick.AddListener(() =>
                {
                    if (!inputLocked)
                        OnOptionSelected(index);
                });
            }
            else
            {
                optionButtons[i].gameObject.SetActive(false);
            }
        }
    }

    void OnOptionSelected(int selectedIndex)
    {
        // Locks before submitting so that a second click in the same frame cannot submit again.
        inputLocked = true;

        // Uses the same comparison as QuizManager so that the feedback matches what SubmitAnswer
        // applied.
        bool isCorrect = selectedIndex == currentQuiz.correctIndex;

        QuizManager.Instance.SubmitAnswer(selectedIndex);

        // Highlight answers
        for (int i = 0; i < optionButtons.Count; i++)
        {
            // The correct option is always turned green, a wrong pick is turned red, and other
            // buttons keep the colour set in ShowQuiz.
            if (i == currentQuiz.correctIndex)
            {
                optionButtons[i].GetComponent<Image>().color = correctColor;
            }
            else if (i == selectedIndex && !isCorrect)
            {
                optionButtons[i].GetComponent<Image>().color = wrongColor;
            }

            // Every button stays disabled until the next ShowQuiz call turns the shown ones back
            // on.
            optionButtons[i].interactable = false;
        }

        // Tampilkan feedback panel & message
        if (feedbackPanel != null) feedbackPanel.SetActive(true);
        else if (feedbackText != null) feedbackText.gameObject.SetActive(true);

        if (feedbackText != null && isCorrect)
        {
            feedbackText.text =
            $"✔ Benar!\nKamu mendapatkan:\n" +
            $"+{currentQuiz.rewardConsistency} Consistency\n" +
            $"+{currentQuiz.rewardCoin} Poin\n\n" +
            currentQuiz.feedbackMessage;

            feedbackText.color = correctColor;
        }
        else if (feedbackText != null)
        {
            // Sugar is shown with a plus because the penalty raises blood sugar, and stamina with
            // a minus because it is lowered.
            feedbackText.text =
            $"✖ Salah\nDampak:\n" +
            $"+{currentQuiz.sugarPenalty} Gula Darah\n" +
            $"-{currentQuiz.staminaPenalty} Stamina\n\n" +
            currentQuiz.feedbackMessage;

            feedbackText.color = wrongColor;
        }

        // Automatically jump to next question if nextButton is NOT set
        if (nextButton == null)
        {
            // With no next button to press, the quiz advances by itself after the delay.
            StartCoroutine(AutoNextQuestion());
        }
    }

    public void OnNextClicked()
    {
        // QuizManager ignores this call when no sequence is running.
        QuizManager.Instance.NextQuestion();
    }

    private System.Collections.IEnumerator AutoNextQuestion()
    {
        yield return new WaitForSeconds(3.5f);
        QuizManager.Instance.NextQuestion();
    }

    public void ShowEndSequence()
    {
        // quizPanel is left active here, so the end panel appears without the quiz closing.
        if (feedbackPanel != null) feedbackPanel.SetActive(false);
        else if (feedbackText != null) feedbackText.gameObject.SetActive(false);

        if (endSequencePanel != null)
        {
            endSequencePanel.SetActive(true);
            // Jika ada teks khusus di panel ini, bisa diubah di sini.
            if (endSequenceText != null)
            {
                endSequenceText.text = "Selamat! Kamu telah menyelesaikan semua kuis di sesi ini.";
            }
        }
        else
        {
            // Jika tidak ada end sequence panel, langsung tutup quiz
            HideQuiz();
        }
    }

    /// <summary>
    /// Resets every panel to hidden, which matches the state Awake sets up.
    /// </summary>
    public void HideQuiz()
    {
        quizPanel.SetActive(false);
        
        // Reset state
        if (feedbackPanel != null) feedbackPanel.SetActive(false);
        else if (feedbackText != null) feedbackText.gameObject.SetActive(false);
        
        if (endSequencePanel != null) endSequencePanel.SetActive(false);
    }
}
