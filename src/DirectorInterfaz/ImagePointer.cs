using UnityEngine;
using UnityEngine.EventSystems;

namespace DirectorInterfaz
{
    /// <summary>
    /// class that handle the behaviour of the pointer of the canvas
    /// </summary>
    public class ImagePointer : MonoBehaviour, IPointerObject
    {
        /// <summary>
        /// The click state lasts from a press until release or until the pointer leaves.
        /// </summary>
        private bool _clicked;
        private bool _overed;
        /// <summary>
        /// function that setup all the attributes of the class
        /// </summary>
        void Start()
        {
            _clicked = false;
            _overed = false;
        }
        /// <summary>
        /// function that returns if is the pointer is clicked on a object
        /// </summary>
        /// <returns></returns>
        public bool IsClicked()
        {
            return _clicked;
        }
        /// <summary>
        /// function that return if is the pointer is over a object
        /// </summary>
        /// <returns></returns>
        public bool IsOvered()
        {
            return _overed;
        }
        /// <summary>
        /// function that changes the pointer attribute when a pointer of the eventSystem click on a object
        /// </summary>
        /// <param name="eventData">all the information about the eventsystem pointer</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // A click and a press both set the same flag, so IsClicked cannot tell them apart.
            _clicked = true;
        }
        /// <summary>
        /// function that changes the pointer attribute when a pointer of the eventSystem instantly click on a object
        /// </summary>
        /// <param name="eventData">all the information about the eventsystem pointer</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            _clicked = true;
        }
        /// <summary>
        /// function that changes the pointer attribute when a pointer of the eventSystem enter over a object
        /// </summary>
        /// <param name="eventData">all the information about the eventsystem pointer</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _overed = true;
        }
        /// <summary>
        /// function that changes the pointer attribute when a pointer of the eventSystem exit from a object
        /// </summary>
        /// <param name="eventData">all the information about the eventsystem pointer</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the object also clears the click state, so a press dragged off it does not
            // stay clicked.
            _overed = false;
            _clicked = false;
        }
        /// <summary>
        /// function that changes the pointer attribute when a pointer of the eventSystem is no longer click on a object
        /// </summary>
        /// <param name="eventData">all the information about the eventsystem pointer</param>
        public void OnPointerUp(PointerEventData eventData)
        {
            _clicked = false;
        }
    }
}
