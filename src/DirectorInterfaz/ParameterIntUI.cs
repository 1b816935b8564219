using TMPro;
using UnityEngine;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the behaviour of the visual parameter int
    /// </summary>
    public class ParameterIntUI : ParameterUI
    {
        [Header("Vector UI")]
        [SerializeField] private TMP_InputField input;
        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterIntUI() : base(TYPE_PARAMETER.Int) { }
        /// <summary>
        /// function that starts the entity
        /// </summary>
        protected void Start()
        {
            base.Start();
        }
        /// <summary>
        /// function that setup all the data of the parameter int
        /// </summary>
        /// <param name="paramData">the merge type with all the int data</param>
        public override void SetupData(object paramData)
        {
            var parameter = paramData as ParameterInt;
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
            // Empty, non-numeric or out-of-range text keeps the last value.
            if (int.TryParse(input.text, out var value))
                _data = value;
        }
    }
}
