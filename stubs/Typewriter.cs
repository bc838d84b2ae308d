// Replacement for Text Animator's typewriter (Febucci.UI): ShowText reveals the text in the TMP_Text on
// the same object one character per waitForNormalChars seconds, over frames, and raises onTextShowed at
// the end; SkipTypewriter shows it all at once.
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI.Core
{
    public abstract class TypewriterCore : MonoBehaviour
    {
        public float waitForNormalChars = 0.03f;
        public UnityEvent onTextShowed = new UnityEvent();

        private TMP_Text textComponent;
        private string fullText = "";
        private int shown;
        private float timer;
        private bool typing;

        public void ShowText(string text)
        {
            textComponent = GetComponent<TMP_Text>();
            fullText = text ?? "";
            shown = 0;
            timer = 0f;
            typing = true;
            textComponent.text = "";
        }

        public void SkipTypewriter()
        {
            if (!typing) return;
            shown = fullText.Length;
            Finish();
        }

        private void Update()
        {
            if (!typing) return;
            timer += Time.deltaTime;
            while (timer >= waitForNormalChars && shown < fullText.Length)
            {
                timer -= waitForNormalChars;
                shown++;
            }
            textComponent.text = fullText.Substring(0, shown);
            if (shown == fullText.Length) Finish();
        }

        private void Finish()
        {
            typing = false;
            textComponent.text = fullText;
            onTextShowed.Invoke();
        }
    }
}

namespace Febucci.UI
{
    /// <summary>
    /// The typewriter put on dialogue texts: one character at a time.
    /// </summary>
    public class TypewriterByCharacter : Core.TypewriterCore
    {
    }
}
