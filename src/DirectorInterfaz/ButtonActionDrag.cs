/*
 * Lets the user reorder action buttons by dragging a handle that is a child of the button, whose
 * parent lays the buttons out with a VerticalLayoutGroup. The layout is switched off during the
 * drag so the button can follow the pointer vertically. On release, the button takes the sibling
 * index of the child nearest the drop height, and the layout is switched back on to place it.
 * ButtonAction reads onDrag to ignore the click that ends a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DirectorInterfaz
{
    public class ButtonActionDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Vector2 _initPos;
        private VerticalLayoutGroup _layoutGroup;
        private Transform _button;
        private Transform _buttonContent;
        public bool onDrag;

        void Start()
        {
            onDrag = false;
            _button = transform.parent;
            _buttonContent = _button.parent;
            _layoutGroup = _buttonContent.GetComponent<VerticalLayoutGroup>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _layoutGroup.enabled = false;
            _initPos = _button.position;
            onDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Only y follows the mouse; x stays fixed so the button moves within its column.
            _button.position = new Vector2(_button.position.x, Input.mousePosition.y);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            int amount = _buttonContent.childCount;
            //Si solo tenemos uno nos quedamos en nuestra posicion
            if (amount == 1)
            {
                // With a single button there is nothing to reorder.
                _button.position = _initPos;
                _layoutGroup.enabled = true;
                onDrag = false;
                return;
            }

            float heightButton = _button.GetComponent<RectTransform>().rect.height;
            // The drop height is the mouse y minus half the button height. For example, with
            // children at y 300, 250 and 200, a height of 40 and the mouse at 230, the target is
            // 210. The nearest child is then index 2 (distance 10), so the button moves to the
            // end. The dragged button itself is among the children compared.
            float desiredPos = Input.mousePosition.y - heightButton / 2;
            int closestElementInPos = -1;
            float closesDistance = float.MaxValue;
            for (int i = 0; i < amount; i++)
            {
                float yPosInElement = _buttonContent.GetChild(i).GetComponent<RectTransform>().position.y;
                float distance = Mathf.Abs(yPosInElement - desiredPos);
                if (distance < closesDistance)
                {
                    closesDistance = distance;
                    closestElementInPos = i;
                }

            }

            _button.SetSiblingIndex(closestElementInPos);
            // Restoring the start position before re-enabling the layout leaves the final
            // placement to the layout group.
            _button.position = _initPos;
            _layoutGroup.enabled = true;
            onDrag = false;
        }
        
    }
}
