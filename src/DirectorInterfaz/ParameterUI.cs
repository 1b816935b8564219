using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace DirectorInterfaz
{
    /// <summary>
    /// abstract class that handles the behaviour of a visual parameter
    /// </summary>
    public abstract class ParameterUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// the type of the parameter
        /// </summary>
        public readonly TYPE_PARAMETER type;
        [Header("UI References")]
        [SerializeField] protected TextMeshProUGUI paramNameTxt;
        [SerializeField] protected TextMeshProUGUI paramInfoTxt;
        [SerializeField] private CanvasGroup paramInfoContent;
        [Header("UI Animations")]
        [SerializeField] private float infoAnimSpeed = 0.4f;
        [SerializeField] private float timeToInfo = 1f;

        private float _counterTime;
        private bool _isOvered;
        private bool _infoOn;
        /// <summary>
        /// Subclasses store the value that actions read through GetData. It may stay null until the
        /// user edits the widget.
        /// </summary>
        protected object _data;
        /// <summary>
        /// abstract class that have the function of setup all the data in the parameters
        /// </summary>
        /// <param name="paramData"></param>
        public abstract void SetupData(object paramData);
        /// <summary>
        /// the constructor of the parameter ui where we define the type
        /// </summary>
        /// <param name="type"></param>
        protected ParameterUI(TYPE_PARAMETER type)
        {
            // The type is fixed by each subclass's constructor, and SetupParameters matches
            // prefabs by it.
            this.type = type;
        }
        /// <summary>
        /// function that setups all the parameter behaviour
        /// </summary>
        protected void Start()
        {
            _isOvered = false;
            _infoOn = false;
            _counterTime = timeToInfo;
        }
        /// <summary>
        /// function that handles all the visual behaviour of the ui parameter
        /// </summary>
        private void Update()
        {
            if (_isOvered)
            {
                // Info fades in after the pointer has rested on the widget for timeToInfo seconds,
                // and only once per hover.
                if (_counterTime <= 0f && !_infoOn)
                {
                    _infoOn = true;
                    LeanTween.value(0f, 0.9f, infoAnimSpeed).setEaseInOutSine().setOnUpdate((value) =>
                    {
                        paramInfoContent.alpha = value;
                    });
                }
                else
                {
                    _counterTime -= Time.deltaTime;
                }
            }
            else
            {
                if (_infoOn)
                {
                    _infoOn = false;
                    LeanTween.value(0.9f, 0f, infoAnimSpeed).setEaseInOutSine().setOnUpdate((value) =>
                    {
                        paramInfoContent.alpha = value;
                    });
                }
                
                // Leaving the widget resets the delay and fades the info out if it was shown.
                _counterTime = timeToInfo;
            }
        }
        /// <summary>
        /// function that returns the data
        /// </summary>
        /// <returns>the data of the parameter</returns>
        public object GetData()
        {
            return _data;
        }
        /// <summary>
        /// function that checks when the mouse pointer exits the parameter
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            _isOvered = false;
        }
        /// <summary>
        /// function that checks when the mouse pointer enters the parameter
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _isOvered = true;
        }
    }
}
