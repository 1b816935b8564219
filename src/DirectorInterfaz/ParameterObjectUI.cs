using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the behaviour of the visual parameter of type object
    /// </summary>
    public class ParameterObjectUI : ParameterUI, ISeteable
    {
        [Header("Object UI")]
        [SerializeField] private TextMeshProUGUI objName;
        [SerializeField] private UnityEngine.Object objSelected;
        private string _path;
        /// <summary>
        /// the constructor that defines the parameter type
        /// </summary>
        public ParameterObjectUI() : base(TYPE_PARAMETER.Object) { }
        /// <summary>
        /// function that setup all the data of the parameter path
        /// </summary>
        /// <param name="paramData">the merge type with all the path data</param>
        public override void SetupData(object paramData)
        {
            var parameter = paramData as ParameterPath;
            if (parameter == null) return;
            paramNameTxt.text = parameter.paramName;
            paramInfoTxt.text = parameter.paramInfo;
            _path = parameter.paramPath;
            // A default value is loaded as a resource path and stored as the data. A missing
            // resource shows the path itself as the name.
            if (!parameter.defaultValue.IsNullOrEmpty())
            {
                Set(Resources.Load<Object>(parameter.defaultValue), parameter.defaultValue);
            }
        }
        /// <summary>
        /// function that gets the path of the required object
        /// </summary>
        /// <returns>the path</returns>
        public string GetPath()
        {
            return _path;
        }
        /// <summary>
        /// function that gets the object in the parameter visual
        /// </summary>
        /// <returns>the object</returns>
        public Object GetObject()
        {
            return objSelected;
        }
        /// <summary>
        /// function that opens up the gallery panel to set the object
        /// </summary>
        public void OpenGallery()
        {
            // Goes through the singleton, so the controller must exist before the gallery is
            // opened.
            DirectorInterfazController.Instance.LoadParameterPath(this);
        }
        /// <summary>
        /// function that setups the object in the visual parameter
        /// </summary>
        /// <param name="obj">the object we are going to set</param>
        public void Set(Object obj, string customPath = null)
        {
            objSelected = obj;
            objName.text = obj == null ? customPath : obj.name;
            // The name text is made fully opaque, marking the field as filled in.
            objName.color = new Color(objName.color.r, objName.color.g, objName.color.b, 1f);
            // Without a custom path the data becomes the folder and object name. For example, the
            // folder "Props" and an object "Chair" give "Props/Chair".
            _data = customPath.IsNullOrEmpty() ? _path +"/"+ obj.name : customPath;
        }
    }
}
