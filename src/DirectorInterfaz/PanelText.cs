using UnityEngine;
using TMPro;
namespace DirectorInterfaz
{
    
    /// <summary>
    /// class that handles the behaviour of the text panel
    /// </summary>
    public class PanelText : Panel
    {
        private ParameterTextUI _actualParamTxtUI;
        [SerializeField] private TMP_InputField textInput;
        /// <summary>
        /// function that clears the panel
        /// </summary>
        public override void Clear()
        {
            // Clearing also closes the panel and unlinks the parameter, so later input is ignored.
            _actualParamTxtUI = null;
            textInput.text = string.Empty;
            Close();
        }
        /// <summary>
        /// function that does nothing in the text panel
        /// </summary>
        public override void Remove()
        {
            
        }
        /// <summary>
        /// function that links the parameter ui with the panel
        /// </summary>
        /// <param name="actualParam">the parameter ui that binds the panel</param>
        public void SetActualParameter(ParameterTextUI actualParam)
        {
            // Linking the same parameter again does not reload its text.
            if (_actualParamTxtUI != null && _actualParamTxtUI == actualParam) return;
            _actualParamTxtUI = actualParam;
            dirController.SetSelectActionPanel(false);
            dirController.SetGalleryPanel(false);
            // The input is seeded from the preview text, which is what the parameter shows.
            textInput.text = _actualParamTxtUI.GetMessage();
        }
        /// <summary>
        /// function that sets visually the text that is put on the parameter ui
        /// </summary>
        public void UpdateTextInput()
        {
            if (_actualParamTxtUI == null) return;
            _actualParamTxtUI.SetText(textInput.text);
        }
    }
}
