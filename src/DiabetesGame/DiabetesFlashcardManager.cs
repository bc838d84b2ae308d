/*
 * Runs a sorting quiz over a built-in deck of twelve cards, each belonging to one of three
 * categories. Start builds and shuffles the deck, then shows the first card face down. A category
 * button either flips the card to reveal its description, or marks the guess wrong and shakes the
 * card. Once a card is revealed, the next button advances currentCardIndex and reports it to the
 * main game manager; after the last card it raises onAllCardsDone. currentCardIndex and isFlipped
 * are the state the button handlers share.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace DiabetesGame
{
    /// <summary>
    /// Plain data for one card: category is the answer checked against the pressed button, and
    /// cardSprite is the face shown once the card is revealed.
    /// </summary>
    [System.Serializable]
    public class FlashcardData
    {
        public string title;
        public FlashcardCategory category;
        [TextArea] public string description;
        public Sprite cardSprite;
    }

    public class DiabetesFlashcardManager : MonoBehaviour
    {
        [Header("Flashcard Setup")]
        public List<FlashcardData> flashcards = new List<FlashcardData>();
        /// <summary>
        /// Sprites are matched to cards by the order the cards are added, before the shuffle:
        /// sprite 0 goes to the first card added and sprite 11 to the last. A missing entry leaves
        /// that card's cardSprite null, and its reveal then keeps the back sprite.
        /// </summary>
        public List<Sprite> cardSprites = new List<Sprite>();
        /// <summary>
        /// Raised by EndFlashcards when the index moves past the last card; this manager does not
        /// navigate onward itself.
        /// </summary>
        public UnityEngine.Events.UnityEvent onAllCardsDone;

        [Header("UI References")]
        public TMP_Text cardTitleText;
        public TMP_Text cardCategoryText;
        public TMP_Text cardDescriptionText;
        
        public Button gejalaButton;
        public Button pengobatanButton;
        public Button pencegahanButton;
        public Button nextCardButton;

        public TMP_Text progressText;
        public RectTransform cardContainer;
        
        [Header("Card Sprite Setup")]
        public Image cardImage;
        public Sprite cardBackSprite;

        /// <summary>
        /// Position in the shuffled deck. It reaches flashcards.Count only after the last card,
        /// which ShowCard treats as the end.
        /// </summary>
        private int currentCardIndex = 0;
        /// <summary>
        /// Set on a correct guess and cleared by ShowCard; while it is true, category clicks are
        /// ignored.
        /// </summary>
        private bool isFlipped = false;

        /// <summary>
        /// SetupFlashcards must run before ShowCard, because ShowCard reads
        /// flashcards[currentCardIndex].
        /// </summary>
        private void Start()
        {
            // Setup default flashcards
            SetupFlashcards();

            // Setup button listeners
            gejalaButton.onClick.AddListener(() => OnCategorySelected(FlashcardCategory.GEJALA));
            // Each lambda captures its own fixed category, so all three buttons share one handler.
            pengobatanButton.onClick.AddListener(() => OnCategorySelected(FlashcardCategory.PENGOBATAN));
            pencegahanButton.onClick.AddListener(() => OnCategorySelected(FlashcardCategory.PENCEGAHAN));
            nextCardButton.onClick.AddListener(OnNextCardClicked);

            currentCardIndex = 0;
            isFlipped = false;
            ShowCard();
        }

        /// <summary>
        /// Builds twelve cards in a fixed order (four GEJALA, three PENGOBATAN and five
        /// PENCEGAHAN), then shuffles them. Clearing first keeps a second call from doubling the
        /// deck.
        /// </summary>
        private void SetupFlashcards()
        {
            flashcards.Clear();

            // GEJALA Cards
            flashcards.Add(new FlashcardData { title = "LINGKAR PERUT MENINGKAT", category = FlashcardCategory.GEJALA, description = "<b>Konsep:</b> Obesitas Sentral & Resistensi Insulin\n\n<b>Penjelasan:</b> Penumpukan lemak berlebih di area perut (obesitas sentral) berkaitan erat dengan penurunan sensitivitas sel tubuh terhadap insulin.\n\n<b>Catatan:</b> Kondisi ini merupakan salah satu indikator utama dari sindrom metabolik.", cardSprite = cardSprites.Count > 0 ? cardSprites[0] : null });
            // Each card's ternary guards against cardSprites being shorter than the deck, giving
            // null instead of an index error.
            flashcards.Add(new FlashcardData { title = "MUDAH LELAH", category = FlashcardCategory.GEJALA, description = "<b>Konsep:</b> Gangguan Energi Seluler\n\n<b>Penjelasan:</b> Akibat efektivitas insulin yang menurun, glukosa gagal masuk ke dalam sel tubuh, menyebabkan sel kekurangan pasokan energi utama.\n\n<b>Catatan:</b> Kelelahan terjadi karena sel tubuh \"kelaparan\" meskipun kadar gula di dalam darah tinggi.", cardSprite = cardSprites.Count > 1 ? cardSprites[1] : null });
            flashcards.Add(new FlashcardData { title = "PERUBAHAN KULIT (Acanthosis Nigricans)", category = FlashcardCategory.GEJALA, description = "<b>Konsep:</b> Hiperinsulinemia & Respons Kulit\n\n<b>Penjelasan:</b> Kadar insulin yang terlalu tinggi dalam darah merangsang pertumbuhan sel kulit secara berlebih, menyebabkan area lipatan kulit (seperti leher atau ketiak) menjadi gelap dan tebal.\n\n<b>Catatan:</b> Jerawat juga dapat muncul akibat ketidakseimbangan hormon yang menyertai gangguan metabolisme.", cardSprite = cardSprites.Count > 2 ? cardSprites[2] : null });
            flashcards.Add(new FlashcardData { title = "SERING MERASA LAPAR (Polifagia)", category = FlashcardCategory.GEJALA, description = "<b>Konsep:</b> Sinyal Kelaparan Seluler\n\n<b>Penjelasan:</b> Karena glukosa tidak dapat diserap oleh sel, otak menangkap sinyal bahwa tubuh kekurangan energi, sehingga memicu rasa lapar yang terus-menerus.\n\n<b>Catatan:</b> Kondisi ini sering kali diikuti oleh gejala sering haus (polidipsia) dan sering buang air kecil (poliuria).", cardSprite = cardSprites.Count > 3 ? cardSprites[3] : null });

            // PENGOBATAN Cards
            flashcards.Add(new FlashcardData { title = "METFORMIN", category = FlashcardCategory.PENGOBATAN, description = "<b>Konsep:</b> Obat Antidiabetes Oral\n\n<b>Penjelasan:</b> Obat yang bekerja dengan cara menekan produksi glukosa berlebih oleh organ hati and meningkatkan sensitivitas sel tubuh terhadap insulin.\n\n<b>Catatan:</b> Merupakan obat lini pertama yang harus digunakan berdasarkan resep dan pengawasan dokter.", cardSprite = cardSprites.Count > 4 ? cardSprites[4] : null });
            flashcards.Add(new FlashcardData { title = "TERAPI INSULIN", category = FlashcardCategory.PENGOBATAN, description = "<b>Konsep:</b> Terapi Hormon Eksogen\n\n<b>Penjelasan:</b> Suntikan hormon insulin buatan untuk menggantikan atau membantu kerja insulin tubuh dalam memindahkan glukosa dari darah ke dalam sel.\n\n<b>Catatan:</b> Umumnya diwajibkan untuk penderita Diabetes Tipe 1 atau penderita Tipe 2 yang fungsi pankreasnya sudah sangat menurun.", cardSprite = cardSprites.Count > 5 ? cardSprites[5] : null });
            flashcards.Add(new FlashcardData { title = "TERAPI KOMBINASI", category = FlashcardCategory.PENGOBATAN, description = "<b>Konsep:</b> Pendekatan Medis Terpadu\n\n<b>Penjelasan:</b> Penggabungan beberapa jenis obat medis yang disertai dengan modifikasi gaya hidup secara disiplin untuk mencapai target gula darah optimal.\n\n<b>Catatan:</b> Keberhasilan terapi ini sangat bergantung pada kepatuhan pasien dalam menjaga pola hidup sehat.", cardSprite = cardSprites.Count > 6 ? cardSprites[6] : null });

            // PENCEGAHAN Cards
            flashcards.Add(new FlashcardData { title = "POLA MAKAN SEIMBANG", category = FlashcardCategory.PENCEGAHAN, description = "<b>Konsep:</b> Regulasi Beban Glikemik\n\n<b>Penjelasan:</b> Mengutamakan konsumsi karbohidrat kompleks (tinggi serat) dan protein untuk mencegah lonjakan gula darah secara drastis setelah makan.\n\n<b>Catatan:</b> Mengurangi konsumsi gula pasir dan makanan olahan sederhana sangat disarankan.", cardSprite = cardSprites.Count > 7 ? cardSprites[7] : null });
            flashcards.Add(new FlashcardData { title = "AKTIVITAS FISIK TERATUR", category = FlashcardCategory.PENCEGAHAN, description = "<b>Konsep:</b> Translokasi Glukosa dalam Darah\n\n<b>Penjelasan:</b> Olahraga merangsang otot untuk menyerap glukosa secara langsung dari darah tanpa bergantung penuh pada bantuan insulin.\n\n<b>Catatan:</b> Aktivitas fisik yang rutin secara langsung dapat meningkatkan sensitivitas insulin jangka panjang.", cardSprite = cardSprites.Count > 8 ? cardSprites[8] : null });
            flashcards.Add(new FlashcardData { title = "MANAJEMEN STRES", category = FlashcardCategory.PENCEGAHAN, description = "<b>Konsep:</b> Kontrol Hormon\n\n<b>Penjelasan:</b> Mengelola stres dengan baik dapat menekan pelepasan hormon kortisol dan adrenalin yang memicu pelepasan gula berlebih oleh hati.\n\n<b>Catatan:</b> Stres yang tidak dikelola dengan baik merupakan pemicu utama resistensi insulin kronis.", cardSprite = cardSprites.Count > 9 ? cardSprites[9] : null });
            flashcards.Add(new FlashcardData { title = "TIDUR YANG CUKUP", category = FlashcardCategory.PENCEGAHAN, description = "<b>Konsep:</b> Regulasi Metabolik\n\n<b>Penjelasan:</b> Kualitas tidur yang baik menjaga ritme sirkadian tubuh yang mengatur keseimbangan hormon dan metabolisme glukosa.\n\n<b>Catatan:</b> Kurang tidur dalam jangka panjang terbukti menurunkan sensitivitas insulin secara drastis pada keesokan harinya.", cardSprite = cardSprites.Count > 10 ? cardSprites[10] : null });
            flashcards.Add(new FlashcardData { title = "PEMERIKSAAN MEDIS BERKALA", category = FlashcardCategory.PENCEGAHAN, description = "<b>Konsep:</b> Deteksi Dini Skrining Metabolik\n\n<b>Penjelasan:</b> Melakukan tes darah secara berkala, seperti tes Gula Darah Puasa (GDP) atau HbA1c, untuk memantau kondisi metabolisme sebelum gejala fisik muncul.\n\n<b>Catatan:</b> Gangguan gula darah pada tahap awal (prediabetes) sering kali tidak menunjukkan gejala sama sekali.", cardSprite = cardSprites.Count > 11 ? cardSprites[11] : null });

            // Shuffle flashcards
            ShuffleFlashcards();
        }

        /// <summary>
        /// In-place Fisher–Yates shuffle: n walks down from the deck size, and each pass swaps
        /// position n with a random position k from 0 to n, which fixes one slot per pass. With
        /// twelve cards, the first pass picks k in 0..11 for slot 11, and the last pass picks k in
        /// 0..1 for slot 1.
        /// </summary>
        private void ShuffleFlashcards()
        {
            // A fresh Random created with the parameterless constructor, so the card order differs
            // from run to run.
            System.Random rng = new System.Random();
            int n = flashcards.Count;
            while (n > 1)
            {
                n--;
                // k may equal n, which leaves that element in place; allowing that case is what
                // makes every ordering possible.
                int k = rng.Next(n + 1);
                FlashcardData value = flashcards[k];
                flashcards[k] = flashcards[n];
                flashcards[n] = value;
            }
        }

        /// <summary>
        /// Shows the current card face down with all category buttons live, or ends the session
        /// when the index is past the deck.
        /// </summary>
        private void ShowCard()
        {
            // With twelve cards, pressing next on card 12 raises the index to 12 and lands here.
            // The category buttons stay as they were, but isFlipped is still true from the last
            // reveal, so OnCategorySelected ignores them.
            if (currentCardIndex >= flashcards.Count)
            {
                nextCardButton.gameObject.SetActive(false); // No card left to move on to
                EndFlashcards();
                return;
            }

            isFlipped = false;
            // The next button stays hidden until a correct answer, so a card cannot be skipped.
            nextCardButton.gameObject.SetActive(false);
            gejalaButton.interactable = true;
            pengobatanButton.interactable = true;
            pencegahanButton.interactable = true;

            // Switch image back to Back Sprite
            if (cardImage != null && cardBackSprite != null)
            {
                cardImage.sprite = cardBackSprite;
            }

            FlashcardData card = flashcards[currentCardIndex];
            cardTitleText.text = card.title;
            // The category and the description stay hidden until the right category is picked.
            cardCategoryText.text = "PILIH KATEGORI YANG TEPAT";
            cardCategoryText.color = Color.white;
            cardDescriptionText.text = "???";

            // One-based for display: index 0 shows Kartu 1 / 12.
            progressText.text = $"Kartu {currentCardIndex + 1} / {flashcards.Count}";

            // Reset card scale and rotation
            if (cardContainer != null)
            {
                // Clears the scale and rotation left by the previous card's flip or shake.
                cardContainer.localScale = Vector3.one;
                cardContainer.localRotation = Quaternion.identity;
            }
        }

        private void OnCategorySelected(FlashcardCategory selectedCategory)
        {
            // Guards against a second click during the flip animation, and against clicks after
            // the session ends, when currentCardIndex would be out of range.
            if (isFlipped) return; // No interaction once the card is flipped

            FlashcardData card = flashcards[currentCardIndex];

            if (selectedCategory == card.category)
            {
                // Set before the animation starts, so clicks during the tweens fall into the guard
                // above.
                isFlipped = true; // Lock buttons during animation
                gejalaButton.interactable = false;
                pengobatanButton.interactable = false;
                pencegahanButton.interactable = false;

                if (DiabetesAudioManager.Instance != null)
                {
                    DiabetesAudioManager.Instance.PlayCorrect();
                }

                // Correct category selected: Card 3D flip animation
                if (cardContainer != null)
                {
                    // Two-stage flip. 1530 is four full turns plus 90 degrees, so the card is
                    // edge-on when the first callback swaps the sprite and texts, which hides the
                    // switch. 1800 is five full turns, leaving the card facing front when the next
                    // button appears.
                    cardContainer.DORotate(new Vector3(0, 1530, 0), 1.1f)
                        .setEase(LeanTweenType.easeInQuad)
                        .setOnComplete(() => 
                        {
                            // HALFWAY: Swap sprites
                            if (cardImage != null && card.cardSprite != null)
                            {
                                cardImage.sprite = card.cardSprite;
                            }

                            // The enum name is printed as written, for example Kategori: GEJALA.
                            cardCategoryText.text = $"Kategori: {card.category}";
                            cardCategoryText.color = Color.green;
                            cardDescriptionText.text = card.description;

                            // Complete rotation back
                            cardContainer.DORotate(new Vector3(0, 1800, 0), 0.65f)
                                .setEase(LeanTweenType.easeOutCubic)
                                .setOnComplete(() => 
                                {
                                    // Reveal Next button after card opening is complete
                                    nextCardButton.gameObject.SetActive(true);
                                });
                        });
                }
                else
                {
                    // Fallback if container is missing: instant sprite and text swap
                    if (cardImage != null && card.cardSprite != null)
                    {
                        cardImage.sprite = card.cardSprite;
                    }

                    cardCategoryText.text = $"Kategori: {card.category}";
                    cardCategoryText.color = Color.green;
                    cardDescriptionText.text = card.description;
                    // In this path the next button appears in the same frame as the reveal,
                    // instead of after the tween callbacks.
                    nextCardButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if (DiabetesAudioManager.Instance != null)
                {
                    DiabetesAudioManager.Instance.PlayIncorrect();
                }

                // isFlipped stays false, so the player can try another category; wrong guesses are
                // not counted anywhere.
                cardCategoryText.text = "SALAH! Coba Kategori Lain.";
                cardCategoryText.color = Color.red;
                
                // Wrong selection shake
                if (cardContainer != null)
                {
                    // A punch with a negative x briefly narrows the card, then springs back to its
                    // scale.
                    cardContainer.DOPunchScale(new Vector3(-0.05f, 0, 0), 0.2f);
                }
            }
        }

        /// <summary>
        /// Reachable only after a reveal, since the button is hidden otherwise.
        /// </summary>
        private void OnNextCardClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            currentCardIndex++;
            if (DiabetesGameManager.Instance != null)
            {
                // The index is raised first, so the reported count equals the cards finished: 1
                // after the first card, 12 after the last.
                DiabetesGameManager.Instance.SetFlashcardCount(currentCardIndex);
            }
            ShowCard();
        }

        /// <summary>
        /// Ends the session by raising the event. When the main game manager is absent it only
        /// logs, leaving any next step to the event's listeners.
        /// </summary>
        private void EndFlashcards()
        {
            if (onAllCardsDone != null)
            {
                onAllCardsDone.Invoke();
            }

            if (DiabetesGameManager.Instance == null)
            {
                Debug.Log("Flashcards completed! (DiabetesGameManager.Instance is null)");
            }
        }
    }

    /// <summary>
    /// Answer values for the cards; their names appear verbatim in the revealed category text.
    /// </summary>
    public enum FlashcardCategory
    {
        GEJALA,
        PENGOBATAN,
        PENCEGAHAN
    }
}
