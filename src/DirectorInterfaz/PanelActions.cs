using System.Collections.Generic;
using System.Linq;
using Director;
using TMPro;
using UnityEngine;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handles the actions panel behaviour
    /// </summary>
    public class PanelActions : PanelBasic
    {
        [Header("Actions Props")]
        [SerializeField] private ButtonAction btnActionPrefab;
        [SerializeField] private TMP_InputField panelName;
        [Header("Animation Panel")]
        [SerializeField] protected float timeAnimation = 0.25f;
        [SerializeField] protected Vector2 openDimension;
        [SerializeField] protected Vector2 closeDimension;

        private int _previousPanel;
        /// <summary>
        /// function that converts the info of the button actions into info class
        /// </summary>
        /// <returns></returns>
        public List<InfoAccion> ConvertAction()
        {
            var actions = new List<InfoAccion>();
            // Only the direct children of the content are read, and each must have a ButtonAction
            // component or the call throws.
            foreach (Transform action in content)
            {
                actions.Add(action.GetComponent<ButtonAction>().GetInfoAction());
            }

            return actions;
        }
        /// <summary>
        /// function that add a action in the panel
        /// </summary>
        /// <param name="actionBehaviour">the action data that we want to add</param>
        public void AddAction(ActionBehaviour actionBehaviour)
        {
            if (btnActionPrefab == null || actionBehaviour == null) return;
            // Actions with parameters get widgets. Actions without them become a group with their
            // own nested panel and sub-actions.
            var paramsUI = dirController.SetupParameters(actionBehaviour.GetParameters());
            var btnAction = Instantiate(btnActionPrefab, content);
            btnAction.Setup(actionBehaviour.GetKey(), actionBehaviour.GetDataClass(), actionBehaviour.GetName());
            if (paramsUI != null && paramsUI.Count > 0)
            {
                btnAction.SetParametersUI(paramsUI);
                return;
            }

            var panel = dirController.CreateNewActionPanel();
            btnAction.SetPanelActions(panel);
            dirController.LoadGuionConjunta(actionBehaviour.GetSubActions()?.ToList(), panel);
        }
        /// <summary>
        /// function that removes the action
        /// </summary>
        public void RemoveActionSelected()
        {
            // This checks the singleton but then uses the dirController field. The selected action
            // must be set, or the Destroy call throws.
            if (DirectorInterfazController.Instance == null)
                return;
            dirController.DisableComplementPanels();
            Destroy(dirController.actualActionSelected.gameObject);
            dirController.actualActionSelected = null;
        }
        /// <summary>
        /// function that clears the panel
        /// </summary>
        public override void Clear()
        {
            dirController.actualActionSelected = null;
            dirController.DisableComplementPanels();
            // Clear here destroys the children, unlike PanelBasic.Clear, which only hides them.
            Remove();
        }
        /// <summary>
        /// function that opens the panel
        /// </summary>
        public override void Open()
        {
            // Open and Close resize the panel with a tween and never deactivate it; TurnOff
            // deactivates it instead.
            LeanTween.size(main, openDimension, timeAnimation).setEaseInOutSine();
        }
        /// <summary>
        /// function that closes the panel
        /// </summary>
        public override void Close()
        {
            LeanTween.size(main, closeDimension, timeAnimation).setEaseInOutSine();
        }
        /// <summary>
        /// function that sets the panel name
        /// </summary>
        /// <param name="name">the name</param>
        public void SetName(string name)
        {
            panelName.text = name;
        }
        /// <summary>
        /// function that gets the panel name
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return panelName.text;
        }
        /// <summary>
        /// function that turns off the panel when it has another behaviour
        /// </summary>
        /// <param name="value"></param>
        public void TurnOff(bool value)
        {
            main.gameObject.SetActive(value);
        }
        /// <summary>
        /// function that points to the last panel
        /// </summary>
        /// <param name="previousPanel"></param>
        public void SetPreviousPanel(int previousPanel)
        {
            _previousPanel = previousPanel;
        }
        /// <summary>
        /// function that gets the last panel from the actual one
        /// </summary>
        /// <returns></returns>
        public int GetPreviousPanel()
        {
            return _previousPanel;
        }
        /// <summary>
        /// function that closes the panel
        /// </summary>
        public void CloseExtraPanel()
        {
            dirController.DeSelectPanel(this);
        }
    }
}
