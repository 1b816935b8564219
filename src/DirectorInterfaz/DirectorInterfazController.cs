using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using WebSocketSharp;
namespace DirectorInterfaz
{
    /// <summary>
    /// class that handle all the user interface data in director interface, it contains reference to all the panels
    /// made in the application
    /// </summary>
    public class DirectorInterfazController : MonoBehaviour, ISeteable
    {
        /// <summary>
        /// the singleton of the manager
        /// </summary>
        public static DirectorInterfazController Instance;
        /// <summary>
        /// the button action who is actually selected
        /// </summary>
        [HideInInspector] public ButtonAction actualActionSelected;
        /// <summary>
        /// the content panel where the player can put actions
        /// </summary>
        public RectTransform actionsContent;
        [Header("UI Panels")]
        [SerializeField] private GameObject closeAddIcon;
        [SerializeField] private List<PanelActions> actionPanels;
        [SerializeField] private PanelText textAreaPanel;
        [SerializeField] private PanelGallery galleryPanel;
        [SerializeField] private PanelBasic parameterPanel;
        [SerializeField] private PanelBasic actionSelectPanel;
        [Header("UI Prefabs")]
        [SerializeField] private PanelActions actionPanelPrefab;
        [SerializeField] private ButtonActionSelection actionSelectPrefab;
        [SerializeField] private List<ParameterUI> parametersUIs;
        private int _actualPanel;
        private int _lastPanel;
        /// <summary>
        /// base function from unity where it setups all the data in the application
        /// </summary>
        private void Awake()
        {
            // The first instance to wake keeps the singleton; any later one removes only this
            // component, so its GameObject stays in the scene.
            if (Instance == null)
            {
                Instance = this;
                return;
            }
            Destroy(this);
        }
        /// <summary>
        /// function that inicialize all the attributes of the user interface
        /// </summary>
        public void Inicializar()
        {
            _actualPanel = 0;
            _lastPanel = 0;
            // Every action asset found under the resource path is registered by its key and gets
            // one button in the selection panel. A second asset with the same key makes
            // Dictionary.Add throw and stops the loop.
            foreach (var behaviour in Resources.LoadAll<ActionBehaviour>(ACTIONS_PARAM_PATH).ToList())
            {
                _actionBehaviours.Add(behaviour.GetKey(), behaviour);
                var buttonAction = Instantiate(actionSelectPrefab, actionSelectPanel.GetContent());
                buttonAction.SetupBehaviour(behaviour);
            }
        }
        /// <summary>
        /// function that takes a list of parameters and setups visually the parameters in the panel parameters
        /// </summary>
        /// <param name="parameters">the list of parameters</param>
        /// <returns></returns>
        public List<ParameterUI> SetupParameters(List<ParameterBase> parameters = null)
        {
            // Returns null rather than an empty list when there is nothing to show, so callers
            // must check for null.
            if (parameters == null || parameters.Count == 0)
                return null;
            var parametrosUI = new List<ParameterUI>();
            foreach (var parameterBase in parameters)
            {
                // Only the first UI prefab whose type matches is used. A parameter type with no
                // matching prefab is skipped, so the returned list can be shorter than the input.
                foreach (var parameterUIPrefab in parametersUIs)
                {
                    if (parameterUIPrefab.type != parameterBase.paramType)
                        continue;
                    var paramUI = Instantiate(parameterUIPrefab, parameterPanel.GetContent());
                    paramUI.SetupData(parameterBase);
                    // Parameter widgets start hidden and are shown only when their action is
                    // selected.
                    paramUI.gameObject.SetActive(false);
                    parametrosUI.Add(paramUI);
                    break;
                }
            }
            return parametrosUI;
        }
        /// <summary>
        /// function that loads the text input panel and link it with the actual parameter
        /// </summary>
        /// <param name="parameterTxt">the parameter text ui that wants to use the text panel</param>
        public void LoadTextInput(ParameterTextUI parameterTxt)
        {
            textAreaPanel.SetActualParameter(parameterTxt);
            textAreaPanel.Open();
        }
        /// <summary>
        /// function that adds a new action in the actions panel
        /// </summary>
        /// <param name="actionBehaviour">the action to be added in the panel</param>
        public void AddActionOnGuion(ActionBehaviour actionBehaviour)
        {
            // New actions always go to the panel that is current at that moment, which may be a
            // nested group panel.
            actionPanels[_actualPanel].AddAction(actionBehaviour);
        }
        /// <summary>
        /// function that load the actions script in the game logic and plays it
        /// </summary>
        public void PlayGuion()
        {
            // The loader is emptied first so that only the root panel's actions are played. Nested
            // panels reach it through their buttons' converted info.
            Director.Manager.GuionLoader.Instance.RemoveScript();
            Director.Manager.GuionLoader.Instance.AddAction(actionPanels[0].ConvertAction());
            Director.Manager.GuionLoader.Instance.PlayScript();
        }
        /// <summary>
        /// function that saves the created actions with the name given by the user, or with no name when
        /// the user gave none
        /// </summary>
        public void SaveGuion()
        {
            // The same rebuild as in PlayGuion, so the saved script matches what the root panel
            // shows now.
            Director.Manager.GuionLoader.Instance.RemoveScript();
            Director.Manager.GuionLoader.Instance.AddAction(actionPanels[0].ConvertAction());
            // An empty name field is passed as null, not as an empty string.
            Director.Manager.GuionLoader.Instance.SaveGuion(actionPanels[0].GetName().IsNullOrEmpty() ? null : actionPanels[0].GetName());
        }
        /// <summary>
        /// function that loads a bundle of actions and loads it on a specific panel
        /// </summary>
        /// <param name="actions">the bundle of actions</param>
        /// <param name="panel">the panel where it is going to be loaded the actions</param>
        public void LoadGuionConjunta(List<Director.InfoAccion> actions, PanelActions panel)
        {
            if (actions == null)
                return;
            foreach (var infoAccion in actions)
            {
                // Entries whose key has no registered behaviour are dropped without notice.
                if (!_actionBehaviours.ContainsKey(infoAccion.Key))
                    continue;
                // Each loaded action works on its own copy of the registered asset, so setting a
                // name or data does not change the shared asset.
                var action = Instantiate(_actionBehaviours[infoAccion.Key]);
                action.SetName(infoAccion.Description);
                action.LoadDefaultData(infoAccion.Data);
                // Adding an action without parameters creates a nested panel and calls back into
                // this method, so nested groups load recursively.
                panel.AddAction(action);
            }
        }
        /// <summary>
        /// function that loads a list of actions to the actions panel
        /// </summary>
        /// <param name="actions"></param>
        public void LoadGuion(List<Director.InfoAccion> actions)
        {
            // Unlike LoadGuionConjunta there is no null check here, so a null list throws.
            foreach (var infoAccion in actions)
            {
                if (!_actionBehaviours.ContainsKey(infoAccion.Key))
                    continue;
                var action = Instantiate(_actionBehaviours[infoAccion.Key]);
                action.SetName(infoAccion.Description);
                action.LoadDefaultData(infoAccion.Data);
                AddActionOnGuion(action);
            }

            // Loading can change the current panel through nested groups, so it is reset to the
            // remembered previous panel afterwards.
            _actualPanel = _lastPanel;
        }
        /// <summary>
        /// function that turn off all extra panels
        /// </summary>
        public void DisableComplementPanels()
        {
            parameterPanel.Close();
            textAreaPanel.Close();
            galleryPanel.Close();
        }
        /// <summary>
        /// function that opens or close the parameter panel
        /// </summary>
        /// <param name="value">activated or not activated</param>
        public void SetParameterPanel(bool value)
        {
            // Clearing first hides the widgets of the previously selected action before the panel
            // is shown or hidden.
            parameterPanel.Clear();
            if (value)
            {
                // The current actions panel and the parameter panel swap places and are never both
                // open.
                actionPanels[_actualPanel].Close();
                parameterPanel.Open();
            }
            else
            {
                actionPanels[_actualPanel].Open();
                parameterPanel.Close();
            }
        }
        /// <summary>
        /// function that opens or close the text panel
        /// </summary>
        /// <param name="value">activated or not activated</param>
        public void SetTextArePanel(bool value)
        {
            textAreaPanel.Clear();
            if (value)
                textAreaPanel.Open();
            else
                textAreaPanel.Close();
        }
        /// <summary>
        /// function that loads a path to a gallery panel
        /// </summary>
        /// <param name="param"></param>
        public void LoadParameterPath(ParameterObjectUI param)
        {
            SetGalleryPanel(true);
            galleryPanel.SetActualParameter(param);
        }
        /// <summary>
        /// function that loads the guions path to a gallery panel
        /// </summary>
        public void LoadGuionPath()
        {
            SetGalleryPanel(true);
            galleryPanel.LoadCustomPath(this, GUIONS_PATH);
        }
        /// <summary>
        /// function that open or close the gallery panel
        /// </summary>
        /// <param name="value">activated or not activated</param>
        public void SetGalleryPanel(bool value)
        {
            // Clearing the gallery destroys its items and unlinks its target, so every open starts
            // empty.
            galleryPanel.Clear();
            if (value)
                galleryPanel.Open();
            else
                galleryPanel.Close();
        }
        /// <summary>
        /// function that opens or close the select panel, the panel where we can see all the actions we can use
        /// </summary>
        /// <param name="value">activated or not activated</param>
        public void SetSelectActionPanel(bool value)
        {
            // The close icon's active state is the only record of whether the selection panel is
            // open; TurnActionPanel reads it.
            closeAddIcon.SetActive(value);
            if (value)
                actionSelectPanel.Open();
            else
                actionSelectPanel.Close();
        }
        /// <summary>
        /// function that close or open the select panel
        /// </summary>
        public void TurnActionPanel()
        {
            SetSelectActionPanel(!closeAddIcon.activeSelf);
        }
        /// <summary>
        /// sets the guions name in the UI and loads the guion with that name
        /// </summary>
        /// <param name="obj">the object whose name is the guion name</param>
        /// <param name="customPath">with no use</param>
        public void Set(Object obj, string customPath = null)
        {
            // The name is applied to the root panel before loading, so a later SaveGuion reuses
            // it.
            actionPanels[0].SetName(obj.name);
            // The customPath argument is ignored.
            Director.Manager.GuionLoader.Instance?.LoadGuion(obj.name);
        }
        /// <summary>
        /// function that creates a new panel for a group of actions
        /// </summary>
        /// <returns></returns>
        public PanelActions CreateNewActionPanel()
        {
            // A new group panel remembers the panel that was current when it was made as its
            // parent index, and starts hidden.
            var panel = Instantiate(actionPanelPrefab, actionsContent);
            panel.SetPreviousPanel(_actualPanel);
            panel.SetController(this);
            panel.TurnOff(false);
            actionPanels.Add(panel);
            return panel;
        }
        /// <summary>
        /// function that removes the panel where is it contained the action that we want to remove
        /// </summary>
        /// <param name="panel">the panel where is contained the action</param>
        public void RemovePanel(PanelActions panel)
        {
            // Removing from the list shifts the indices of later panels, so the stored indices
            // past it move down one too.
            int index = actionPanels.IndexOf(panel);
            actionPanels.Remove(panel);
            foreach (var p in actionPanels.Where(x => index >= 0 && x.GetPreviousPanel() > index))
                p.SetPreviousPanel(p.GetPreviousPanel() - 1);
            if (index >= 0 && _actualPanel > index) _actualPanel--;
            if (index >= 0 && _lastPanel > index) _lastPanel--;
            Destroy(panel.gameObject);
        }
        /// <summary>
        /// function that selects a panel
        /// </summary>
        /// <param name="panel">the panel</param>
        public void SelectPanel(PanelActions panel)
        {
            _lastPanel = panel.GetPreviousPanel();
            // IndexOf returns -1 for a panel that is not in the list, and the following indexing
            // would then throw.
            _actualPanel = actionPanels.IndexOf(panel);
            // The parent panel is hidden and the chosen one shown, so only one level is visible at
            // a time.
            actionPanels[_lastPanel].TurnOff(false);
            actionPanels[_actualPanel].TurnOff(true);
        }
        /// <summary>
        /// function that deselects a panel
        /// </summary>
        /// <param name="panel"></param>
        public void DeSelectPanel(PanelActions panel)
        {
            _lastPanel = panel.GetPreviousPanel();
            _actualPanel = actionPanels.IndexOf(panel);
            // This is the mirror of SelectPanel: the parent is shown again and the parent becomes
            // current.
            actionPanels[_lastPanel].TurnOff(true);
            actionPanels[_actualPanel].TurnOff(false);
            _actualPanel = _lastPanel;
        }
        /// <summary>
        /// function that returns to the main menu
        /// </summary>
        public void BackToMenu()
        {
            SceneManager.LoadScene("Menu");
        }

        #region Props
        /// <summary>
        /// This path is relative to a Resources folder, as Resources.LoadAll expects.
        /// </summary>
        private string ACTIONS_PARAM_PATH = "DirectorTest/ActionParam";
        private string GUIONS_PATH = "CustomActions";
        private Dictionary<string, ActionBehaviour> _actionBehaviours = new Dictionary<string, ActionBehaviour>();
        #endregion
    }
}
