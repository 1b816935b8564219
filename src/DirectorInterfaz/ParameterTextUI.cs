using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the behaviour of the visual parameter text
    /// </summary>
    public class ParameterTextUI : ParameterUI
    {
        [Header("Text UI")]
        [SerializeField] private TextMeshProUGUI textPreview;
        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterTextUI() : base(TYPE_PARAMETER.Text) { }
        /// <summary>
        /// function that setup all the data of the parameter text
        /// </summary>
        /// <param name="paramData">the merge type with all the text data</param>
        public override void SetupData(object paramData)
        {
            var parameter = paramData as ParameterText;
            if (parameter == null) return;
            paramNameTxt.text = parameter.paramName;
            paramInfoTxt.text = parameter.paramInfo;
            // With no default value, _data stays null and the preview keeps its prefab text.
            if (!parameter.defaultValue.IsNullOrEmpty())
            {
                SetText(parameter.defaultValue);
            }
        }
        /// <summary>
        /// function that setups the text value
        /// </summary>
        /// <param name="txt">the text we want to use</param>
        public void SetText(string txt)
        {
            textPreview.text = txt;
            // The preview text is made fully opaque, marking the field as filled in.
            textPreview.color = new Color(textPreview.color.r, textPreview.color.g, textPreview.color.b, 1f);
            _data = txt;
        }
        /// <summary>
        /// function that returns the text in the visual parameter
        /// </summary>
        /// <returns></returns>
        public string GetMessage()
        {
            return textPreview.text;
        }
        /// <summary>
        /// function that opens the text panel
        /// </summary>
        public void OpenTextInput()
        {
            DirectorInterfazController.Instance.LoadTextInput(this);
        }
    }
}
