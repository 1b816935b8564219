using UnityEngine;
using TMPro;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handle the behaviour of the parameter ui of type vector
    /// </summary>
    public class ParameterVectorUI : ParameterUI
    {
        [Header("Vector UI")]
        [SerializeField] TMP_InputField xInput;
        [SerializeField] TMP_InputField yInput;
        [SerializeField] TMP_InputField zInput;
        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterVectorUI() : base(TYPE_PARAMETER.Vector)
        {

        }
        /// <summary>
        /// function that starts the entity
        /// </summary>
        protected void Start()
        {
            base.Start();
        }
        /// <summary>
        /// function that setup all the data of the parameter vector in the ui
        /// </summary>
        /// <param name="paramData">the merge type with all the vector data</param>
        public override void SetupData(object paramData)
        {
            var parameter = paramData as ParameterVector;
            if (parameter == null) return;
            paramNameTxt.text = parameter.paramName;
            paramInfoTxt.text = parameter.paramInfo;
            SetVector(parameter.defaultValue);
        }
        /// <summary>
        /// function that updates the value that is going to be sended to the parameter sender
        /// </summary>
        public void UpdateValueX()
        {
            // Unboxing assumes _data holds a Vector3, which SetupData sets through SetVector. If
            // it was not set, the cast throws.
            var v = (Vector3)_data;
            // A lone "-" is skipped so that typing a negative number does not fail. Empty or other
            // non-numeric text keeps the last value.
            if (!xInput.text.StartsWith("-") || (xInput.text.StartsWith("-") && xInput.text.Length > 1))
            {
                if (float.TryParse(xInput.text, out var x)) v.x = x;
            }
            _data = v;
        }
        /// <summary>
        /// function that updates the value that is going to be sended to the parameter sender
        /// </summary>
        public void UpdateValueY()
        {
            var v = (Vector3)_data;
            if (!yInput.text.StartsWith("-") || (yInput.text.StartsWith("-") && yInput.text.Length > 1))
            {
                if (float.TryParse(yInput.text, out var y)) v.y = y;
            }
            _data = v;
        }
        /// <summary>
        /// function that updates the value that is going to be sended to the parameter sender
        /// </summary>
        public void UpdateValueZ()
        {
            var v = (Vector3)_data;
            if (!zInput.text.StartsWith("-") || (zInput.text.StartsWith("-") && zInput.text.Length > 1))
            {
                if (float.TryParse(zInput.text, out var z)) v.z = z;
            }
            _data = v;
        }
        /// <summary>
        /// function that setups the vector whole data
        /// </summary>
        /// <param name="v"></param>
        public void SetVector(Vector3 v)
        {
            // Writing the input texts may trigger the value-update callbacks, so _data is set
            // first.
            _data = v;
            xInput.text = v.x.ToString();
            yInput.text = v.y.ToString();
            zInput.text = v.z.ToString();
        }
    }
}
