using UnityEngine;
using TMPro;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the behaviour of the visual parameter float
    /// </summary>
    public class ParameterFloatUI : ParameterUI
    {
        [Header("Vector UI")]
        [SerializeField] private TMP_InputField input;
        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterFloatUI() : base(TYPE_PARAMETER.Float) { }
        /// <summary>
        /// function that starts the entity
        /// </summary>
        protected void Start()
        {
            base.Start();
        }
        /// <summary>
        /// function that setup all the data of the parameter float
        /// </summary>
        /// <param name="paramData">the merge type with all the float data</param>
        public override void SetupData(object paramData)
        {
            var parameter = paramData as ParameterFloat;
            if (parameter == null) return;
            paramNameTxt.text = parameter.paramName;
            paramInfoTxt.text = parameter.paramInfo;
            // _data is set from the default value too, in case writing the text raises no callback.
            _data = parameter.defaultValue;
            input.text = parameter.defaultValue.ToString();
        }
        /// <summary>
        /// function that updates the value that is going to be sended to the parameter sender
        /// </summary>
        public void UpdateValue()
        {
            // Empty or non-numeric text keeps the last value; the current culture's number format
            // is used.
            if (float.TryParse(input.text, out var value))
                _data = value;
        }
    }
}
