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
            // _data is not set from the default value; it is filled only once UpdateValue runs.
            input.text = parameter.defaultValue.ToString();
        }
        /// <summary>
        /// function that updates the value that is going to be sended to the parameter sender
        /// </summary>
        public void UpdateValue()
        {
            // float.Parse throws on empty or non-numeric text and uses the current culture's
            // number format.
            _data = float.Parse(input.text);
        }
    }
}
