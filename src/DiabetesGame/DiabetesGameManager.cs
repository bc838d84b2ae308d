/*
 * Moves the player through eight numbered chapters. Each chapter change hides every panel and
 * shows one, and chapters 1 and 4 also run a scripted dialogue whose end callback starts the next
 * chapter. It holds the money balance, quiz score, flashcard count and reflection text that other
 * managers change through its setters. Each setter and each chapter change writes these values to
 * the save manager when one exists. Start loads the saved state first, so play resumes at the
 * saved chapter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace DiabetesGame
{
    /// <summary>
    /// DiabetesGameManager.cs
    /// Manages scenes, background panels, and chapter navigation.
    /// </summary>
    public class DiabetesGameManager : MonoBehaviour
    {
        /// <summary>
        /// Singleton: the first instance to wake claims it, and later copies destroy their own
        /// GameObject.
        /// </summary>
        public static DiabetesGameManager Instance { get; private set; }

        [Header("Game State")]
        private int currentChapter = 1;
        /// <summary>
        /// This is the starting value only when no save manager is present; otherwise LoadGameState
        /// overwrites it.
        /// </summary>
        private int currentMoney = 500000; // Example starting balance Rp500.000
        private string reflectionAnswer = "";

        [Header("Environment Locations")]
        public GameObject schoolFieldBG;
        public GameObject classroomBG;

        [Header("Panels")]
        public CanvasGroup panelIntro;
        public CanvasGroup panelMateriOlahraga;
        public CanvasGroup panelQuiz;
        public CanvasGroup panelStress;
        public CanvasGroup panelDragGame;
        public CanvasGroup panelFlashcard;
        public CanvasGroup panelReflection;
        public CanvasGroup panelEnding;

        [Header("Global UI")]
        public TMP_Text moneyText;
        public TMP_Text progressText;

        /// <summary>
        /// Both counts are stored as given by the quiz and flashcard code, and are read back only
        /// through the accessors and the save.
        /// </summary>
        private int quizCorrectCount = 0;
        private int flashcardCompletedCount = 0;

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

        /// <summary>
        /// Loading must come first. Otherwise StartChapter would open chapter 1 instead of the
        /// saved chapter and immediately save the defaults over the stored data.
        /// </summary>
        private void Start()
        {
            LoadGameState();
            StartChapter(currentChapter);
        }

        /// <summary>
        /// Exact, case-sensitive match: SchoolField or Classroom shows that background and hides
        /// the other, and any other string hides both.
        /// </summary>
        public void SetLocation(string location)
        {
            if (schoolFieldBG != null) schoolFieldBG.SetActive(location == "SchoolField");
            if (classroomBG != null) classroomBG.SetActive(location == "Classroom");
        }

        /// <summary>
        /// The steps run in order: the progress text is updated for the new chapter, every panel is
        /// hidden, the chapter's panel or dialogue is started, and the new chapter is saved.
        /// Dialogue callbacks and other managers call this method again to move forward.
        /// </summary>
        public void StartChapter(int chapterNum)
        {
            currentChapter = chapterNum;
            UpdateGlobalUI();

            // The target panel is hidden too, and ShowPanel then re-enables it, so at most one of
            // the listed panels is left on.
            HideAllPanels();

            switch (chapterNum)
            {
                case 1:
                    StartChapter1Intro();
                    break;
                case 2:
                    ShowPanel(panelMateriOlahraga);
                    break;
                case 3:
                    ShowPanel(panelQuiz);
                    break;
                case 4:
                    StartChapter4Dialogue();
                    break;
                case 5:
                    ShowPanel(panelDragGame);
                    break;
                case 6:
                    ShowPanel(panelFlashcard);
                    break;
                case 7:
                    ShowPanel(panelReflection);
                    break;
                case 8:
                    ShowPanel(panelEnding);
                    break;
            }

            SaveGameState();
        }

        private void HideAllPanels()
        {
            HidePanel(panelIntro);
            HidePanel(panelMateriOlahraga);
            HidePanel(panelQuiz);
            HidePanel(panelStress);
            HidePanel(panelDragGame);
            HidePanel(panelFlashcard);
            HidePanel(panelReflection);
            HidePanel(panelEnding);
        }

        /// <summary>
        /// Turns the panel on at alpha 0 and fades it to 1 over 0.4 seconds. The panel is
        /// interactable at once, so clicks register during the fade.
        /// </summary>
        private void ShowPanel(CanvasGroup cg)
        {
            if (cg == null) return;
            cg.gameObject.SetActive(true);
            cg.alpha = 0;
            cg.DOFade(1f, 0.4f);
            cg.interactable = true;
            cg.blocksRaycasts = true;
        }

        /// <summary>
        /// Hides the panel instantly, without the fade that ShowPanel uses.
        /// </summary>
        private void HidePanel(CanvasGroup cg)
        {
            if (cg == null) return;
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
            cg.gameObject.SetActive(false);
        }

        /// <summary>
        /// Chapter 1 sets the school field background, shows the intro panel and plays a ten-line
        /// dialogue; the dialogue's end callback starts chapter 2.
        /// </summary>
        private void StartChapter1Intro()
        {
            SetLocation("SchoolField");
            ShowPanel(panelIntro);

            var dialogue = new List<DialogueLine>
            {
                new DialogueLine { speaker = "Sistem", text = "Bel olahraga berbunyi. Hari ini guru olahraga tidak langsung mengajak siswa berlari.", location = "SchoolField" },
                new DialogueLine { speaker = "Sistem", text = "Sebaliknya, beliau ingin menjelaskan hubungan aktivitas fisik dengan kadar gula darah.", location = "SchoolField" },
                new DialogueLine { speaker = "Guru Olahraga", text = "Selamat pagi semuanya.", location = "SchoolField" },
                new DialogueLine { speaker = "Guru Olahraga", text = "Hari ini kita tidak langsung berolahraga. Kita akan membahas sesuatu yang sangat penting bagi kesehatan tubuh.", location = "SchoolField" },
                new DialogueLine { speaker = "Player", text = "Pak, apakah ini tentang diabetes?", location = "SchoolField" },
                new DialogueLine { speaker = "Guru", text = "Benar. Banyak orang tahu bahwa olahraga penting untuk mencegah diabetes.", location = "SchoolField" },
                new DialogueLine { speaker = "Guru", text = "Namun, tidak banyak yang tahu mengapa olahraga bisa membantu mengontrol gula darah.", location = "SchoolField" },
                new DialogueLine { speaker = "Player", text = "Bukankah olahraga hanya membakar kalori?", location = "SchoolField" },
                new DialogueLine { speaker = "Guru", text = "Tidak hanya itu. Ketika kita bergerak, otot kita bekerja. Dan ternyata, otot memiliki peran besar dalam menggunakan gula darah.", location = "SchoolField" },
                new DialogueLine { speaker = "Sistem", text = "Bacalah materi berikut dengan seksama.", location = "SchoolField" }
            };

            // There is no null check, so the dialogue manager singleton must exist by the time
            // chapter 1 starts.
            DiabetesDialogueManager.Instance.StartDialogue(dialogue, () => StartChapter(2));
        }

        /// <summary>
        /// Chapter 4 sets the classroom background, shows the stress panel and plays seven lines,
        /// three of which carry actionEvent keys; the callback passed in starts chapter 5.
        /// </summary>
        private void StartChapter4Dialogue()
        {
            SetLocation("Classroom");
            ShowPanel(panelStress);

            var dialogue = new List<DialogueLine>
            {
                new DialogueLine { speaker = "Alya", text = "Besok presentasi. Lusa kuis. Tugas kelompok juga belum selesai. Aku stres sekali.", location = "Classroom" },
                new DialogueLine { speaker = "Raka", text = "Kalau aku stres, rasanya ingin minum minuman manis.", location = "Classroom" },
                new DialogueLine { speaker = "Player", text = "Apakah stres bisa memengaruhi gula darah?", location = "Classroom" },
                new DialogueLine { speaker = "Guru Biologi", text = "Pertanyaan yang bagus. Saat seseorang mengalami stres, tubuh akan melepaskan hormon kortisol dan adrenalin.", location = "Classroom", actionEvent = "stress_anim_1" },
                new DialogueLine { speaker = "Guru Biologi", text = "Hormon ini membuat hati melepaskan cadangan gula. Akibatnya, gula darah meningkat.", location = "Classroom", actionEvent = "stress_anim_2" },
                new DialogueLine { speaker = "Player", text = "Apakah stres juga memengaruhi insulin?", location = "Classroom" },
                new DialogueLine { speaker = "Guru Biologi", text = "Benar. Bayangkan insulin adalah kunci. Sel tubuh adalah pintu. Saat stres tinggi, hormon stres menghalangi kerja kunci tersebut.", location = "Classroom", actionEvent = "stress_anim_3" }
            };

            DiabetesDialogueManager.Instance.StartDialogue(dialogue, () => StartChapter(5));
        }

        // --- State Setters ---

        public void AddMoney(int amount)
        {
            // No upper limit; the amount is added as given, whether positive or negative.
            currentMoney += amount;
            UpdateGlobalUI();
            SaveGameState();
        }

        public void DeductMoney(int amount)
        {
            // Clamped at zero: deducting 700000 from 500000 leaves 0, not -200000.
            currentMoney = Mathf.Max(0, currentMoney - amount);
            UpdateGlobalUI();
            SaveGameState();
        }

        /// <summary>
        /// Replaces the stored score instead of adding to it.
        /// </summary>
        public void SetQuizScore(int score)
        {
            quizCorrectCount = score;
            SaveGameState();
        }

        /// <summary>
        /// The flashcard manager passes the number of cards finished so far.
        /// </summary>
        public void SetFlashcardCount(int count)
        {
            flashcardCompletedCount = count;
            SaveGameState();
        }

        public void SetReflection(string answer)
        {
            reflectionAnswer = answer;
            SaveGameState();
        }

        public void UpdateGlobalUI()
        {
            if (moneyText != null)
            {
                // N0 gives whole numbers with the current culture's digit grouping, for example
                // 500,000 under en-US.
                moneyText.text = "Saldo: Rp" + currentMoney.ToString("N0");
            }

            // Chapter 1 gives 0 percent. Chapter 4 gives 3/7 of 100, about 42.86, shown as 43
            // percent. Chapter 8 gives 100.
            float progress = ((currentChapter - 1) / 7f) * 100f;
            if (currentChapter == 8) progress = 100f;

            if (progressText != null)
            {
                progressText.text = $"Progress: {progress:F0}%";
            }
        }

        /// <summary>
        /// Copies the fields into the object returned by GetData, then calls SaveGame; without a
        /// save manager it does nothing. Progress is derived from the chapter with the same formula
        /// as UpdateGlobalUI.
        /// </summary>
        public void SaveGameState()
        {
            if (DiabetesSaveManager.Instance != null)
            {
                var data = DiabetesSaveManager.Instance.GetData();
                data.currentChapter = currentChapter;
                data.money = currentMoney;
                data.quizCorrectAnswers = quizCorrectCount;
                data.flashcardsCompleted = flashcardCompletedCount;
                data.progress = ((currentChapter - 1) / 7f) * 100f;
                data.reflectionText = reflectionAnswer;

                DiabetesSaveManager.Instance.SaveGame();
            }
        }

        /// <summary>
        /// Reverses SaveGameState, except that progress is not read back, since UpdateGlobalUI
        /// recomputes it from the chapter. Without a save manager the field defaults stay.
        /// </summary>
        public void LoadGameState()
        {
            if (DiabetesSaveManager.Instance != null)
            {
                var data = DiabetesSaveManager.Instance.GetData();
                currentChapter = data.currentChapter;
                currentMoney = data.money;
                quizCorrectCount = data.quizCorrectAnswers;
                flashcardCompletedCount = data.flashcardsCompleted;
                reflectionAnswer = data.reflectionText;
            }
        }

        // Accessors
        public int GetCurrentChapter() { return currentChapter; }
        public int GetMoney() { return currentMoney; }
        public int GetQuizScore() { return quizCorrectCount; }
        public int GetFlashcardCount() { return flashcardCompletedCount; }
        public string GetReflection() { return reflectionAnswer; }
    }
}
