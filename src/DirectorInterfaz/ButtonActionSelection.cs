/*
 * A catalog entry for one action type. It shows the action's name and description and, when
 * clicked, asks the DirectorInterfazController to add that action to the script. SetupBehaviour
 * must run before any click, since AddAction passes the stored ActionBehaviour.
 */
using Director;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DirectorInterfaz
{
    public class ButtonActionSelection : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler,IPointerClickHandler,IPointerEnterHandler,IPointerObject
    {
        [Header("UI")]
        [SerializeField] private TextMeshProUGUI actionNameTxt;
        [SerializeField] private TextMeshProUGUI actionDescriptionTxt;
        [Header("Animation Props")]
        [SerializeField] private float scale = 0.95f;
        [SerializeField] private float speedAnimation = 0.1f;

        private ActionBehaviour _actionBehaviour;

        public void AddAction()
        {
            // If no controller instance exists, the click does nothing.
            DirectorInterfazController.Instance?.AddActionOnGuion(_actionBehaviour);
        }


        public bool IsClicked()
        {
            throw new System.NotImplementedException();
        }

        public bool IsOvered()
        {
            throw new System.NotImplementedException();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            transform.LeanScale(Vector3.one, speedAnimation).setEaseInOutSine();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            AddAction();
        }

        /// <summary>
        /// Hovering shrinks the entry to scale and leaving restores full size, both tweened over
        /// speedAnimation seconds.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            transform.LeanScale(new Vector3(scale, scale, 1), speedAnimation).setEaseInOutSine();
        }

        public void SetupBehaviour(ActionBehaviour actionBehaviour)
        {
            // Instantiate copies the asset, so each entry hands out its own ActionBehaviour
            // instead of the shared one.
            _actionBehaviour = Instantiate(actionBehaviour);
            actionNameTxt.text = _actionBehaviour?.GetName();
            actionDescriptionTxt.text = _actionBehaviour?.GetDescription();
        }
    }
}
