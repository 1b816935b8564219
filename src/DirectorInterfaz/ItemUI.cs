using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

namespace DirectorInterfaz
{
    /// <summary>
    /// class that handle the object gallery and handle ids behaviours
    /// </summary>
    public class ItemUI : MonoBehaviour, IPointerObject
    {
        /// <summary>
        /// the text where the name of the gallery object is shown
        /// </summary>
        public TextMeshProUGUI nameObject;
        /// <summary>
        /// the reference of object to load in the threeview
        /// </summary>
        public Object referenceObject;
        /// <summary>
        /// the preview of the object
        /// </summary>
        public Image previewObject;
        /// <summary>
        /// function that is trigger when the user clicks on a gallery object
        /// </summary>
        public Action<Object> itemEvent;
        [Header("Animation Props")]
        [SerializeField] private float scale = 0.95f;
        [SerializeField] private float speedAnimation = 0.1f;
        /// <summary>
        /// function that setups all the attributes of the object
        /// </summary>
        /// <param name="preview">the image preview of the 3d object</param>
        /// <param name="obj">the object to load in the gallery</param>
        public void SetupItem(Texture2D preview, Object obj)
        {
            // Without a preview texture the sprite is cleared.
            previewObject.sprite = preview == null ? null : Sprite.Create(preview, new Rect(0, 0, preview.width, preview.height), new Vector2(0.5f, 0.5f));
            referenceObject = obj;
            nameObject.text = obj.name;
        }
        /// <summary>
        /// function that launch the event
        /// </summary>
        public void SelectItem()
        {
            // Nothing happens if no handler has been assigned.
            itemEvent?.Invoke(referenceObject);
        }
        /// <summary>
        /// function that returns if the object is clicked
        /// </summary>
        public bool IsClicked()
        {
            // Always returns false, so polling this pointer state never reports a click or hover
            // here.
            return false;
        }
        /// <summary>
        /// function that returns if the object is overed
        /// </summary>
        public bool IsOvered()
        {
            return false;
        }
        /// <summary>
        /// function that checks the action when the eventsystem pointer click over the object
        /// </summary>
        /// <param name="eventData">the data of the eventsystem pointer</param>
        public void OnPointerDown(PointerEventData eventData)
        {
        }
        /// <summary>
        /// function that checks the action when the eventsystem pointer ends to click over the object
        /// </summary>
        /// <param name="eventData">the data of the eventsystem pointer</param>
        public void OnPointerUp(PointerEventData eventData)
        {
        }
        /// <summary>
        /// function that checks the action when the eventsystem pointer exits from the object
        /// </summary>
        /// <param name="eventData">the data of the eventsystem pointer</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Leaving the item tweens it back to normal size.
            LeanTween.scale(gameObject, Vector3.one, speedAnimation).setEaseInOutSine();
        }
        /// <summary>
        /// function that checks the action when the eventsystem pointer clicks over the object
        /// </summary>
        /// <param name="eventData">the data of the eventsystem pointer</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            SelectItem();
        }
        /// <summary>
        /// function that checks the action when the eventsystem pointer enters the object
        /// </summary>
        /// <param name="eventData">the data of the eventsystem pointer</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Entering the item shrinks it to the scale factor on X and Y only, 0.95 by default,
            // as hover feedback.
            LeanTween.scale(gameObject, new Vector3(scale, scale, 1f), speedAnimation).setEaseInOutSine();
        }
    }
}
