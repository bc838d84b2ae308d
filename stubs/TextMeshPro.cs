// Stand-in for TextMeshPro (TMPro): a text and an input field that keep their text, colour and
// interactable state. Nothing is rendered.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField] private string m_text = "";

        public string text { get => m_text; set => m_text = value; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>
    /// The host's typed text reaches it only while it is active and interactable.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [UnityEngine.SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value; }
    }
}
