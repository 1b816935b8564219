using TMPro;
using UnityEngine;
using WebSocketSharp;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the behaviour of the visual parameter of two options
    /// </summary>
    public class ParameterTwoOptionUI : ParameterUI
    {
        [Header("Two Option UI")]
        [SerializeField] private TextMeshProUGUI firstOption;
        [SerializeField] private TextMeshProUGUI secondOption;
        private int _optionSelected;
        private string _firstOptionValue;
        private string _secondOptionValue;


        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterTwoOptionUI() : base(TYPE_PARAMETER.TwoOption)
        {
            _optionSelected = 0;
        }
        /// <summary>
        /// function that setup all the data of the parameter two option
        /// </summary>
        /// <param name="paramData">the merge type with all the two option data</param>
        public override void SetupData(object paramData)
        {
            var parameter = paramData as ParameterTwoOption;
            if (parameter == null) return;
            paramNameTxt.text = parameter.paramName;
            paramInfoTxt.text = parameter.paramInfo;
            _firstOptionValue = parameter.firstOption;
            _secondOptionValue = parameter.secondOption;
            // An empty option leaves both labels unset and skips the default. A null option throws
            // here.
            if (_firstOptionValue.Length <= 0 || _secondOptionValue.Length <= 0)
                return;
            // Each label shows only the first letter of its option, in upper case.
            firstOption.text = _firstOptionValue[0].ToString().ToUpper();
            secondOption.text = _secondOptionValue[0].ToString().ToUpper();
            
            if (!parameter.defaultValue.IsNullOrEmpty())
            {
                // Any default value that is not the first option selects the second.
                UpdateSelection(parameter.defaultValue == _firstOptionValue ? 0 : 1);
            }
        }
        /// <summary>
        /// function that changes the visuals according the index change
        /// </summary>
        /// <param name="index"></param>
        public void UpdateSelection(int index)
        {
            _optionSelected = index;
            // Any index other than 0 selects the second option.
            _data = _optionSelected == 0 ? _firstOptionValue : _secondOptionValue;
        }

        /// <summary>
        /// function that returns the option selected
        /// </summary>
        /// <returns></returns>
        public int GetOptionSelected()
        {
            return _optionSelected;
        }
    }
}
