/*
 * Shows a fixed set of content pages one at a time and leads into the quiz. Start wires the two
 * buttons and renders the first page; each click moves currentPageIndex within range and calls
 * UpdatePage, which redraws everything from that single index. Clicking next on the final page
 * hands control to the game manager to begin chapter 3.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

namespace DiabetesGame
{
    public class DiabetesMateriManager : MonoBehaviour
    {
        [Header("UI References")]
        public GameObject[] pages;
        public Button prevButton;
        public Button nextButton;
        public TMP_Text pageNumText;

        /// <summary>
        /// Zero-based index into pages; UpdatePage is the only place that turns it into visible
        /// state.
        /// </summary>
        private int currentPageIndex = 0;

        private void Start()
        {
            prevButton.onClick.AddListener(OnPrevClicked);
            nextButton.onClick.AddListener(OnNextClicked);
            UpdatePage();
        }

        private void UpdatePage()
        {
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i].SetActive(i == currentPageIndex);
                
                // DOTween fade on new page
                CanvasGroup cg = pages[i].GetComponent<CanvasGroup>();
                // Only the newly shown page fades in from transparent over 0.3 seconds; a page
                // without a CanvasGroup simply appears.
                if (cg != null && i == currentPageIndex)
                {
                    cg.alpha = 0f;
                    cg.DOFade(1f, 0.3f);
                }
            }

            prevButton.interactable = (currentPageIndex > 0);
            // Shown one-based: index 0 with 4 pages reads as page 1 / 4.
            pageNumText.text = $"Halaman {currentPageIndex + 1} / {pages.Length}";

            if (currentPageIndex == pages.Length - 1)
            {
                nextButton.GetComponentInChildren<TMP_Text>().text = "Mulai Quiz";
            }
            else
            {
                nextButton.GetComponentInChildren<TMP_Text>().text = "Lanjut";
            }
        }

        private void OnPrevClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            if (currentPageIndex > 0)
            {
                currentPageIndex--;
                UpdatePage();
            }
        }

        private void OnNextClicked()
        {
            if (DiabetesAudioManager.Instance != null)
            {
                DiabetesAudioManager.Instance.PlayClick();
            }

            // Before the last page this advances; on the last page the same button starts the quiz
            // instead, matching its relabelled text.
            if (currentPageIndex < pages.Length - 1)
            {
                currentPageIndex++;
                UpdatePage();
            }
            else
            {
                // Last page clicked "Mulai Quiz" -> Start Chapter 3 (Quiz)
                DiabetesGameManager.Instance.StartChapter(3);
            }
        }
    }
}
