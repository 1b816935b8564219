using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the behaviour of the visual parameter check
    /// </summary>
    public class ParameterCheckUI : ParameterUI
    {
        [Header("Check UI")]
        [SerializeField] private Toggle toggle;
        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterCheckUI() : base(TYPE_PARAMETER.Check) { }
        /// <summary>
        /// function that setup all the data of the parameter check
        /// </summary>
        /// <param name="paramData">the merge type with all the check data</param>
        public override void SetupData(object paramData)
        {
            // Data of the wrong type is ignored and the widget keeps its prefab state.
            var check = paramData as ParameterCheck;
            if (check == null) return;
            paramNameTxt.text = check.paramName;
            paramInfoTxt.text = check.paramInfo;
            // Setting isOn here does not write _data; only SetCheckValue does, so GetData stays
            // null until the toggle changes.
            toggle.isOn = check.defaultValue;
        }
        /// <summary>
        /// function that setups the value when the toggle changes
        /// </summary>
        public void SetCheckValue()
        {
            // GetCheckValue reads the toggle directly, while GetData returns this copy.
            _data = toggle.isOn;
        }
        /// <summary>
        /// function that gets the check value
        /// </summary>
        /// <returns></returns>
        public bool GetCheckValue()
        {
            return toggle.isOn;
        }
    }
}
