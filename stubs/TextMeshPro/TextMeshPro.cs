// Stand-in for TextMeshPro: text components that keep their text and style, and the input field
// that raises its events as the engine's does.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight, Midline, Justified }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4 }

    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float fontSize { get; set; } = 36;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public TMP_FontAsset font { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public bool richText { get; set; } = true;
        public void SetText(string value) => text = value;
        public void SetText(string format, float arg0) => text = format.Replace("{0}", arg0.ToString());
        /// <summary>
        /// Gives the text with any rich-text tags still in it; TextMeshPro's GetParsedText strips
        /// them.
        /// </summary>
        public string GetParsedText() => text;
        public void ForceMeshUpdate() { }
        /// <summary>
        /// Estimated from font size and line or character count only, e.g. size 36 with two lines
        /// gives 36 * 1.2 * 2 = 86.4; TextMeshPro measures the laid-out glyphs.
        /// </summary>
        public float preferredHeight => fontSize * 1.2f * (1 + text.Split('\n').Length - 1);
        public float preferredWidth => fontSize * 0.6f * text.Length;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SelectionEvent onSelect { get; set; } = new SelectionEvent();
        public Graphic placeholder { get; set; }
        public TMP_Text textComponent { get; set; }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get; private set; }
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetTextWithoutNotify(string v) => m_Text = v ?? "";
        public void ActivateInputField() { isFocused = true; onSelect.Invoke(m_Text); }
        public void DeactivateInputField() { if (!isFocused) return; isFocused = false; onEndEdit.Invoke(m_Text); }

        public void OnSubmit(BaseEventData eventData)
        {
            onSubmit.Invoke(m_Text);
            isFocused = true;
            DeactivateInputField();
        }
    }
}
