/*
 * A button in the script editor's action list. It selects its action, shows that action's editing
 * UI and turns its settings back into an InfoAccion. Setup must run first, since it stores the
 * key, the data class and the DirectorInterfazController instance that every click uses. Selection
 * is shared through the controller's actualActionSelected. A click deselects the current button
 * and closes other panels, then either selects this button or, if it was already selected, leaves
 * nothing selected.
 */
using System;
using System.Collections.Generic;
using Director;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DirectorInterfaz
{
    public class ButtonAction : MonoBehaviour,IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler,IPointerUpHandler,IPointerDownHandler,IPointerObject
    {
        [Header("UI Props")]
        [SerializeField] private TMP_InputField nameInput;
        /// <summary>
        /// Drag handle of this button. Clicks are ignored while it reports a drag in progress.
        /// </summary>
        [SerializeField] private ButtonActionDrag drag;
        /// <summary>
        /// Index 0 colors the content image and index 1 the stroke and drag handle, so both arrays
        /// need at least two entries.
        /// </summary>
        [SerializeField] private Color[] colorsSelect;
        [SerializeField] private Color[] colorsDeSelect;
        [SerializeField] private Image buttonContent;
        [SerializeField] private Image strokeButton;
        [SerializeField] private Image dragButton;
        [SerializeField] private Transform paramIcon;
        [Header("Animation Props")]
        [SerializeField] private float scale=0.95f;
        [SerializeField] private float speedAnimation=0.1f;

        private List<ParameterUI> _parametersUI = new List<ParameterUI>();
        private bool _clicked;
        private bool _overed;
        private string _key;
        private Type _dataClass;
        private DirectorInterfazController _dirController;
        private PanelActions _panelAction;
        
        // Start is called before the first frame update
        void Start()
        {
            _clicked = false;
            _overed = false;
        }

        public bool IsClicked()
        {
            return _clicked;
        }

        public bool IsOvered()
        {
            return _overed;
        }

        public void OnPointerClick(PointerEventData eventData)
        {   
            // The click that ends a drag must not toggle the selection.
            if (drag.onDrag)
            {
                return;
            }
            // The previous selection is cleared before the equality check, so clicking the
            // selected button again turns it off.
            _dirController.actualActionSelected?.DeSelectButton();
            _dirController.DisableComplementPanels();
            _dirController.SetParameterPanel(false);
            // Si selecionamos el mismo boton, cerramos la interfaz
            if (_dirController.actualActionSelected != null && _dirController.actualActionSelected == this)
            {
                _dirController.actualActionSelected=null;
                return;
            }

            _dirController.actualActionSelected = this;
            _dirController.actualActionSelected.SelectButton();
            ActiveUI();
            _clicked = true;

        }

        /// <summary>
        /// Shows the parameter panel with this button's fields when it has any. Otherwise it opens
        /// the button's sub-action panel, if one was set.
        /// </summary>
        private void ActiveUI()
        {
            //Si no tenemos ningun parametro solo cambiamos de panel para configurarlo
            if (_parametersUI != null && _parametersUI.Count > 0)
            {
                _dirController.SetParameterPanel(true);
                foreach (var paramUI in _parametersUI)
                {
                    paramUI.gameObject.SetActive(true);
                }
            }
            else if(_panelAction!=null)
            {
                _dirController.SelectPanel(_panelAction);
            }
            
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _clicked = true;
            
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _overed = true;
            // LeanScale tweens toward the hover scale over speedAnimation seconds, and
            // OnPointerExit tweens back to full size.
            transform.LeanScale(new Vector3(scale, scale, 1), speedAnimation).setEaseInOutSine();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _overed = false;
            _clicked = false;
            transform.LeanScale(Vector3.one, speedAnimation).setEaseInOutSine();

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _clicked = false;
        }

        private void SelectButton()
        {
            buttonContent.color = colorsSelect[0];
            strokeButton.color = colorsSelect[1];
            dragButton.color = colorsSelect[1];
            // Setting the icon's x scale to -1 mirrors it while the button is selected;
            // DeSelectButton sets it back to 1.
            paramIcon.LeanScaleX(-1, speedAnimation).setEaseInOutSine();

        }
        private void DeSelectButton()
        {
            buttonContent.color = colorsDeSelect[0];
            strokeButton.color = colorsDeSelect[1];
            dragButton.color = colorsDeSelect[1];
            paramIcon.LeanScaleX(1, speedAnimation).setEaseInOutSine();
        }

        public void SetParametersUI(List<ParameterUI> parameterUI)
        {
            _parametersUI = parameterUI;
        }

        public void SetPanelActions(PanelActions panelAction)
        {
            _panelAction = panelAction;
        }

        public void Setup(string key, Type dataClass, string actionName)
        {
            _key = key;
            _dataClass = dataClass;
            nameInput.text = actionName;
            _dirController = DirectorInterfazController.Instance;
        }
        /// <summary>
        /// Builds the saved form of this action: the key, the name field's text as description, and
        /// the data. Parameter values go by position to the data class constructor, so the order of
        /// _parametersUI must match its arguments. For example, five values for
        /// AccionSpawnObjetoData fill nombre, path, posicion, rotacion and padre. With no
        /// parameters, the data is the array of sub-actions from _panelAction, which must then be
        /// set.
        /// </summary>
        public InfoAccion GetInfoAction()
        {
            InfoAccion actionInfo = new InfoAccion();
            actionInfo.Key = _key;
            actionInfo.Description = nameInput.text;
            if (_parametersUI != null && _parametersUI.Count > 0)
             {
                 var parameterValues = new List<object>();
                
                 foreach (var parameterUI in _parametersUI)
                 {
                     parameterValues.Add(parameterUI.GetData());
                 }
        
                 actionInfo.Data = Activator.CreateInstance(_dataClass, parameterValues.ToArray());

             }
             else
             {
                 InfoAccion[] subActions = _panelAction.ConvertAction().ToArray();
                 actionInfo.Data = subActions;
             }
             return actionInfo;
        }
    }
}
