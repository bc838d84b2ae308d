/*
 * Runs a multiple-choice quiz on a fixed list of five questions and reports the score to the game
 * manager. Start builds the question list and shows the first question. An option click scores it,
 * tints the buttons, shows feedback and reveals the next button, which advances the index and
 * shows the following question. hasAnswered and currentQuestionIndex keep each question scored
 * once. When the index passes the end, EndQuiz stores the score and plays a closing dialogue whose
 * callback starts chapter 4.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DiabetesGame
{
    /// <summary>
    /// Serializable so entries can be edited in the Inspector; correctAnswerIndex points into
    /// options.
    /// </summary>
    [System.Serializable]
    public class QuizQuestion
    {
        [TextArea]
        public string questionText;
        public string[] options;
        public int correctAnswerIndex;
        [TextArea]
        public string feedbackText;
    }

    public class DiabetesQuizManager : MonoBehaviour
    {
        [Header("UI References")]
        public TMP_Text questionNumText;
        public TMP_Text questionText;
        public Button[] optionButtons;
        public TMP_Text feedbackText;
        public GameObject feedbackPanel;
        public Button nextQuestionButton;

        /// <summary>
        /// Overwritten in Start by SetupQuestions, so entries set in the Inspector are not used at
        /// runtime.
        /// </summary>
        [Header("Questions Setup")]
        public List<QuizQuestion> questions = new List<QuizQuestion>();

        private int currentQuestionIndex = 0;
        private int correctCount = 0;
        /// <summary>
        /// Set on the first option click of a question and cleared by ShowQuestion; blocks a second
        /// answer to the same question.
        /// </summary>
        private bool hasAnswered = false;

        private void Start()
        {
            SetupQuestions();
            currentQuestionIndex = 0;
            correctCount = 0;
            feedbackPanel.SetActive(false);
            nextQuestionButton.onClick.AddListener(OnNextQuestionClicked);
            ShowQuestion();
        }

        private void SetupQuestions()
        {
            // Clearing first makes the list exactly these five questions, each with its correct
            // answer at index 1, whatever was serialized.
            questions.Clear();
            questions.Add(new QuizQuestion
            {
                questionText = "Setelah makan siang, glukosa masuk ke dalam darah. Aktivitas apa yang paling membantu menurunkan gula darah secara alami?",
                options = new string[] { "Tidur siang 2 jam", "Jalan kaki 15–20 menit", "Minum teh manis", "Main HP sampai sore" },
                correctAnswerIndex = 1,
                feedbackText = "Saat berjalan, otot akan menyerap glukosa sebagai sumber energi."
            });

            questions.Add(new QuizQuestion
            {
                questionText = "Mengapa massa otot penting dalam manajemen gula darah?",
                options = new string[] { "Menyimpan air", "Menggunakan glukosa", "Menggantikan insulin", "Menggantikan pankreas" },
                correctAnswerIndex = 1,
                feedbackText = "Semakin baik massa otot, semakin baik tubuh menggunakan glukosa."
            });

            questions.Add(new QuizQuestion
            {
                questionText = "Susunan \"Isi Piringku\" yang benar adalah?",
                options = new string[] { "1/2 nasi putih", "1/2 sayur dan buah, 1/4 protein, 1/4 karbohidrat kompleks", "1/2 mie instan", "Kentang goreng" },
                correctAnswerIndex = 1,
                feedbackText = "Porsi seimbang menjaga lonjakan gula darah tetap stabil."
            });

            questions.Add(new QuizQuestion
            {
                questionText = "Aktivitas fisik mingguan terbaik untuk penderita diabetes adalah?",
                options = new string[] { "Olahraga 3 jam sekali seminggu", "Jalan kaki + latihan beban", "Tidak olahraga", "Olahraga jika mood saja" },
                correctAnswerIndex = 1,
                feedbackText = "Kombinasi aerobik dan latihan kekuatan adalah yang terbaik."
            });

            questions.Add(new QuizQuestion
            {
                questionText = "Mengapa asupan protein dianjurkan dalam pola makan sehat?",
                options = new string[] { "Menaikkan gula darah", "Menjaga massa otot", "Menggantikan insulin", "Menggantikan sayur" },
                correctAnswerIndex = 1,
                feedbackText = "Protein penting untuk pertumbuhan dan pemeliharaan massa otot yang membakar glukosa."
            });
        }

        private void ShowQuestion()
        {
            // Moving past the last question, e.g. index 5 with five questions, ends the quiz
            // instead of showing a question.
            if (currentQuestionIndex >= questions.Count)
            {
                EndQuiz();
                return;
            }

            hasAnswered = false;
            feedbackPanel.SetActive(false);
            nextQuestionButton.gameObject.SetActive(false);

            QuizQuestion q = questions[currentQuestionIndex];
            questionNumText.text = $"Soal {currentQuestionIndex + 1} / {questions.Count}";
            questionText.text = q.questionText;

            // Each option button shows options[i], so every question needs at least as many
            // options as there are buttons.
            for (int i = 0; i < optionButtons.Length; i++)
            {
                optionButtons[i].gameObject.SetActive(true);
                optionButtons[i].interactable = true;
                TMP_Text btnText = optionButtons[i].GetComponentInChildren<TMP_Text>();
                btnText.text = q.options[i];
                
                // Reset Button Color
                Image btnImage = optionButtons[i].GetComponent<Image>();
                // Clears the green or red tint left from the previous answer.
                btnImage.color = Color.white; 

                // Copy of the loop variable for the lambda; capturing i directly would make every
                // button report the loop's final value.
                int index = i;
                // Removing old listeners first stops handlers from earlier questions piling up on
                // the same buttons.
                optionButtons[i].onClick.RemoveAllListeners();
                optionButtons[i].onClick.AddListener(() => OnOptionSelected(index));
            }
        }

        private void OnOptionSelected(int selectedIndex)
        {
            if (hasAnswered) return;
            hasAnswered = true;

            QuizQuestion q = questions[currentQuestionIndex];

            // Disable all option buttons
            for (int i = 0; i < optionButtons.Length; i++)
            {
                optionButtons[i].interactable = false;
            }

            // Correct: only the chosen button turns green. Wrong: the chosen button turns red, the
            // right answer green, and 20000 is deducted through the game manager.
            if (selectedIndex == q.correctAnswerIndex)
            {
                correctCount++;
                optionButtons[selectedIndex].GetComponent<Image>().color = Color.green;
                if (DiabetesAudioManager.Instance != null)
                {
                    DiabetesAudioManager.Instance.PlayCorrect();
                }
                // The color tags are TextMeshPro rich text.
                feedbackText.text = $"<color=green>BENAR!</color>\n{q.feedbackText}";
            }
            else
            {
                optionButtons[selectedIndex].GetComponent<Image>().color = Color.red;
                optionButtons[q.correctAnswerIndex].GetComponent<Image>().color = Color.green;
                if (DiabetesAudioManager.Instance != null)
                {
                    DiabetesAudioManager.Instance.PlayIncorrect();
                }

                // Fine player 20 K
                DiabetesGameManager.Instance.DeductMoney(20000);
                feedbackText.text = $"<color=red>SALAH! (-Rp20.000)</color>\n{q.feedbackText}";
            }

            feedbackPanel.SetActive(true);
            // The next button is the only way forward, so the player must answer before advancing.
            nextQuestionButton.gameObject.SetActive(true);
        }

        private void OnNextQuestionClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // ShowQuestion handles the index moving past the end by calling EndQuiz.
            currentQuestionIndex++;
            ShowQuestion();
        }

        /// <summary>
        /// Records correctCount, for example 3 when three of five were right, before the closing
        /// dialogue, which also quotes it.
        /// </summary>
        private void EndQuiz()
        {
            // Record quiz score
            DiabetesGameManager.Instance.SetQuizScore(correctCount);

            // Show closing narrative, then move to Chapter 4
            List<DialogueLine> caseStudyDialogue = new List<DialogueLine>
            {
                new DialogueLine {
                    speaker = "Sistem",
                    text = $"Bagus! Kamu menjawab {correctCount} dari {questions.Count} pertanyaan dengan benar.",
                    location = "SchoolField"
                },
                new DialogueLine {
                    speaker = "Sistem",
                    text = "Kamu telah memahami hubungan antara aktivitas fisik dan gula darah.",
                    location = "SchoolField"
                },
                new DialogueLine {
                    speaker = "Sistem",
                    text = "Sekarang mari kembali ke kelas.",
                    location = "SchoolField"
                }
            };

            // Chapter 4 is started from the callback handed to the dialogue manager rather than
            // immediately.
            DiabetesDialogueManager.Instance.StartDialogue(caseStudyDialogue, () =>
            {
                DiabetesGameManager.Instance.StartChapter(4);
            });
        }
    }
}
