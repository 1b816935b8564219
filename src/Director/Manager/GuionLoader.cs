/*
 * Loads a script, a JSON array of InfoAccion read from Assets/Resources/CustomActions, and plays
 * its actions one after another, keeping every client in a Photon room in step. Each step goes to
 * all clients as PlayActionRPC, where ComponentManager builds the action, a waiting interceptor
 * may wrap its observer, and its Execute coroutine runs. Offline, the loader itself is the
 * observer. Online, every client reports to the executor, whose NotifyRPC waits for the whole room
 * before Notify advances _counter. The preloading, _paused, skipping and _executing flags decide
 * what PlayScript and Notify do next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Director.Cajero;
using Director.Scripts;
using DirectorInterfaz;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebSocketSharp;
using Object = System.Object;

namespace Director.Manager
{
    public class GuionLoader : MonoBehaviour, IObserver
    {
        /// <summary>
        /// Static so actions can reach the loader and send RPCs through its PhotonView; SlPv is
        /// null when the object has no PhotonView, which makes the loader offline.
        /// </summary>
        public static GuionLoader Instance;
        public static PhotonView SlPv;

        private ScriptSugerencia _codeSuggestion;
        
        private int preloadStatus;

        public bool preload;
        
        public bool resetting;
        
        public GameObject textInput;
        public GameObject loadButton;
        
        /// <summary>
        /// Trace actions waiting to wrap the observer of the next action they accept; each one is
        /// used once.
        /// </summary>
        private List<Accion_Seguimiento> interceptores;

        private List<InfoAccion> _actions;
        /// <summary>
        /// Players who have finished the current action, compared with the room size before
        /// advancing.
        /// </summary>
        private List<Player> _executedPlayers;
        /// <summary>
        /// (avatar, name) pairs of objects equipped during the script, removed from every client
        /// when it ends.
        /// </summary>
        private List<Tuple<string, string>> addedObjects;

        private bool _paused;
        private bool preloading;
        private bool _executing;
        private bool offline;
        private bool skipping;

        public Sprite[] pauseButtonState;
        private Image pauseButton;
        
        /// <summary>
        /// Index of the action now playing; PlayScript and Skip also start from it.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Number of leading actions to skip; Notify stops skipping when _counter reaches it.
        /// </summary>
        private int skippingCounter;
        
        private const string ScriptsPath = @"CustomActions";
        
        private ComponentManager _componentManager;
        private IAccion _executingAction;

        private string loadedGuion;
        
        /// <summary>
        /// Appends to the loaded script without touching _counter.
        /// </summary>
        public void AddAction(List<InfoAccion> actions)
        {
            foreach(InfoAccion info in actions)
            {
                _actions.Add(info);
            }
        }

        /// <summary>
        /// Called once per finished action: directly when offline, or through the room-wide wait in
        /// NotifyRPC when online.
        /// </summary>
        public void Notify()
        {
            if (_paused)
            {
                // While paused, the advance is retried every second rather than dropped, so the
                // finished action still moves the script on after resuming.
                Invoke(nameof(Notify), 1.0f);
                return;
            }

            if (skipping)
            {
                Debug.Log($"Se notifico que se salteo la accion {_counter}");
                // With skippingCounter 3 and _counter 0, actions 0, 1 and 2 are skipped. When
                // _counter reaches 3, skipping ends and PlayScript would start at action 3.
                _counter++;
                if (_counter < skippingCounter)
                {
                    Skip();
                    return;
                }

                skipping = false;
                Debug.Log("Se notifico que termino de saltearse el guion");

                return;
            }
            
            // With 3 actions: after action 0, _counter becomes 1; after action 1 it becomes 2;
            // after action 2 the test 2 >= 2 ends the script.
            if (_counter >= _actions.Count - 1)
            {
                // Objects equipped during the script are removed before every client is told it
                // ended.
                DeleteAddedObjects();
                if (offline) EndGuionRPC();
                else SlPv.RPC("EndGuionRPC", RpcTarget.All);
                return;
            }

            _counter++;
            PlayAction(_actions[_counter]);
        }

        public void LoadGuion(string guionID = "")
        {
            // In the Test scene an empty id means the text typed into the input field, which is
            // then cleared.
            if (SceneManager.GetActiveScene().name == "Test" && guionID == "")
            {
                guionID = textInput.GetComponent<InputField>().text;

                textInput.GetComponent<InputField>().text = "";
            }

            // <El id es el nombre del archivo>
            if (!File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", ScriptsPath, guionID + ".json")))
            {
                // A missing file hides the pause button and shows an error, leaving the loaded
                // actions unchanged.
                pauseButton?.gameObject.SetActive(false);
                if (pauseButton) pauseButton.sprite = !_paused ? pauseButtonState[1] : pauseButtonState[0];
                _codeSuggestion.addPalabra("Error, el guion especificado no existe");
                new WaitForSeconds(2);
                return;
            }

            if (SceneManager.GetActiveScene().name == "Test")
            {
                pauseButton.gameObject.SetActive(true);
                pauseButton.sprite = !_paused ? pauseButtonState[1] : pauseButtonState[0];
            }
            
            if (SceneManager.GetActiveScene().name == "Test")
            {
                // Every client hides its load controls before the file is read.
                if (offline) LoadGuionRPC();
                else SlPv.RPC("LoadGuionRPC", RpcTarget.All);
            }
            
            // <Resetear el guion si se quiere volver a cargar el echo anteriormente>
            if (loadedGuion == guionID)
            {
                // The file is not read again; playback restarts from the current _counter.
                ResetGuion();
                return;
            }
            loadedGuion = guionID; 
            _actions = new List<InfoAccion>();
            {
                string fileGuion = System.IO.File.ReadAllText(Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", ScriptsPath, guionID + ".json"));
                // This replaces the whole action list and rewinds _counter; a malformed file makes
                // JsonConvert throw here.
                _actions = JsonConvert.DeserializeObject<InfoAccion[]>(fileGuion).ToList();
                _counter = 0;
                
                // Preload runs as a coroutine, and a PlayScript call made before it finishes is
                // held back by the preloading flag.
                if(preload) StartCoroutine(PreLoadScript());
                
                if (DirectorInterfazController.Instance != null) DirectorInterfazController.Instance.LoadGuion(_actions);
            }
        }

        [PunRPC]
        public void LoadGuionRPC()
        {
            loadButton.gameObject.SetActive(false);
            textInput.gameObject.SetActive(false);
        }

        public void SaveGuion(string name = null)
        {
            SaveCustomGuion(_actions, name);
        }
        
        /// <summary>
        /// Used for every action's data sent over the network and for saved files. Reference loops
        /// are skipped instead of throwing, and types marked Serializable are written by their
        /// public members.
        /// </summary>
        protected JsonSerializerSettings JsonSetting() => new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = true }
        };

        [PunRPC]
        public void PreloadStats(int stats, int total)
        {
            _codeSuggestion.Desactivar();
            // A total of 0 or less is the completion signal sent at the end of PreLoadScript;
            // otherwise, for example, 2 and 5 show 2/5.
            if (total <= 0)
            {
                _codeSuggestion.addPalabra("Completado el preloading del guion");
            }
            else
            {
                _codeSuggestion.addPalabra($"Preloading guion accion {stats}/{total}");
            }
        }

        private IEnumerator PreLoadScript()
        {
            // Clips generated in an earlier run are deleted on every client before new ones are
            // preloaded.
            GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<TextToSpeech>().DeleteAudioClips();
            preloading = true;
            // An unknown key gives a null action, and yielding null then just waits one frame.
            foreach (IAccion accion in from action in _actions select _componentManager.GetComponent(action,this))
            {
                // preloadStatus counts from 1 up to the number of actions and is reset to 0
                // afterwards.
                preloadStatus++;
                if (offline) PreloadStats(preloadStatus, _actions.Count);
                else SlPv.RPC("PreloadStats", RpcTarget.All, preloadStatus,_actions.Count);
                // Unity runs the nested PreLoad coroutine to its end before the loop goes on to
                // the next action.
                yield return accion?.PreLoad();
            }

            preloading = false;
            preloadStatus = 0;
            if (offline) PreloadStats(1, 0);
            else SlPv.RPC("PreloadStats", RpcTarget.All, 1,0);
            // A PlayScript call that was held back during preloading starts here.
            if (_executing) PlayScript();
        }
        
        private void SaveCustomGuion(List<InfoAccion> nuevoGuion, string optionalName = null)
        {
            string json = JsonConvert.SerializeObject(nuevoGuion, Formatting.Indented, JsonSetting());

            // A null or empty name gets a random GUID file name; a file with the same name is
            // overwritten.
            string fileName = (optionalName.IsNullOrEmpty()? $"Guion_{Guid.NewGuid()}" : optionalName) + ".json";

            using (StreamWriter writer =new StreamWriter(Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources", ScriptsPath, fileName)))
            {
                writer.Write(json);
            }
            
            
        }
        
        [PunRPC]
        public void PlayScriptRPC()
        {
            _codeSuggestion.Desactivar();
            // Marks the script as running on every client; PauseGuionRPC checks this.
            _executing = true;
            if (SceneManager.GetActiveScene().name == "Test")
            {
                CameraManager.Instance?.Inicializar();
                AudioManagerSequence.audManager.PlayMusic(0);
                pauseButton?.gameObject.SetActive(true);
                pauseButton.sprite = _paused ? pauseButtonState[1] : pauseButtonState[0];
            }
        }
        
        [PunRPC]
        public void NotifyRPC(Player notifier)
        {
            _executedPlayers.Add(notifier);
            // Reports are collected until they match the room's player count; only then is the
            // list cleared and the script advanced. In a 3-player room, the third report triggers
            // Notify.
            if (_executedPlayers.Count != PhotonNetwork.CurrentRoom.PlayerCount) return;
            _executedPlayers.Clear();
            Notify();
        }

        [PunRPC]
        public void RemovePlayerRPC(Player player)
        {
            // Dropping a report and checking again lets the script advance once the remaining
            // reports equal the room size.
            _executedPlayers.Remove(player);
            if (_executedPlayers.Count != PhotonNetwork.CurrentRoom.PlayerCount) return;
            _executedPlayers.Clear();
            Notify();
        }

        [PunRPC]
        public void PlayActionRPC(Player executor, string key, string data)
        {
            // The data arrives as JSON text and is parsed into a generic object, which the
            // action's Data setter converts to its own type.
            InfoAccion action = new InfoAccion
            {
                Key = key,
                Data = JsonConvert.DeserializeObject(data)
            };
            
            _executingAction = _componentManager.GetComponent(action, this);
            if (_executingAction == null)
            {
                Debug.Log("No se encontro la accion"); return;
            }
            // Online the observer is null, so the action reports to the executor through NotifyRPC
            // instead of calling this loader.
            _executingAction.Configure(executor, offline? this : null);
            // Interceptors attach before Execute starts, so the action's completion is routed
            // through them.
            TestIntercept(_executingAction);
            StartCoroutine(_executingAction.Execute());
        }

        public void AddInterceptor(Accion_Seguimiento interceptor)
        {
            interceptores.Add(interceptor);
        }
        public void TestIntercept(IAccion ac)
        {
            // Only the first matching interceptor is attached and removed; returning right after
            // RemoveAt keeps the loop index valid.
            for (int it = 0; it != interceptores.Count; it++)
            {
                Accion_Seguimiento interceptor = interceptores[it];
                if (interceptor.Interceptable(ac))
                {
                    ac.InterceptObserver(interceptor);
                    interceptores.RemoveAt(it);
                    return;
                }
            }
        }

        [PunRPC]
        public void SetSkippingCounter(int skipCount)
        {
            // Sets the target and flag on each client; Skip must still be called to begin
            // skipping.
            skippingCounter = skipCount;
            skipping = true;
        }

        public void Skip()
        {
            skipping = true;
            // skippingCounter must be between 1 and Count-1. For example, with 10 actions a value
            // of 10 or 0 is refused and skipping is cleared.
            if(skippingCounter >= _actions.Count || skippingCounter < 1)
            {
                Debug.LogError("La cantidad especificada excede la cantidad de acciones en el guion");
                skipping = false;
                return;
            }

            // Sends the current action; Notify moves _counter forward after each skipped action.
            string data = JsonConvert.SerializeObject(_actions[_counter].Data, Formatting.Indented, JsonSetting());
            string key = _actions[_counter].Key;
            if (offline)
            {   
                SkipNextActionRPC(null, _actions[_counter].Key, data);
                return;
            }
            SlPv.RPC("SkipNextActionRPC", RpcTarget.All, PhotonNetwork.LocalPlayer, key, data);
        }


        [PunRPC]
        public void SkipNextActionRPC(Player executor, string key, string data)
        {
            InfoAccion action = new InfoAccion
            {
                Key = key,
                Data = JsonConvert.DeserializeObject(data)
            };

            _executingAction = _componentManager.GetComponent(action, this);
            if (_executingAction == null)
            {
                Debug.Log("No se encontro la accion");
                return;
            }
            _executingAction.Configure(executor, offline? this : null);
            TestIntercept(_executingAction);
            // Runs Skip instead of Execute; completion still comes back through Notify, which
            // continues the skipping chain.
            StartCoroutine(_executingAction.Skip());
        }

        private void Awake()
        {
            // The first instance becomes Instance; a later one destroys only this component, not
            // its GameObject.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        private void Start()
        {
            _codeSuggestion = GameObject.FindGameObjectWithTag("SugerenciaGL")?.GetComponent<ScriptSugerencia>();
            SlPv = gameObject.GetComponent<PhotonView>();
            // Without a PhotonView the loader runs offline and calls each RPC method directly.
            if (SlPv == null)
            {
                offline = true;
            }
            interceptores = new List<Accion_Seguimiento>();
            _actions = new List<InfoAccion>();
            _executedPlayers = new List<Player>();
            addedObjects = new List<Tuple<string, string>>();
            preloadStatus = 0;
            _paused = false;
            _executing = false;
            preloading = false;
            _counter = 0;
            skippingCounter = 0;
            _componentManager = ComponentManager.GetInstance();
            // The Test scene preloads and needs the Btn_Pausar image under Show_Image; other
            // scenes skip preloading.
            if (SceneManager.GetActiveScene().name == "Test")
            {
                preload = true;
                pauseButton = GameObject.Find("Show_Image/Btn_Pausar").GetComponent<Image>();
                pauseButton.gameObject.SetActive(false);
            }
            else
            {
                DirectorInterfazController.Instance?.Inicializar();
                preload = false;
            }
        }

        [PunRPC]
        public void EndGuionRPC()
        {
            Debug.Log("Notificando Completado el guion");
            // Restores the load controls, stops camera and audio, and rewinds both the clip cursor
            // and _counter, so the next run starts at the first clip and action.
            loadButton.gameObject.SetActive(true);
            textInput.gameObject.SetActive(true);
            CameraManager.Instance?.Desactivar();
            AudioManagerSequence.audManager.StopAll();
            pauseButton?.gameObject.SetActive(false);
            _executing = false;
            resetting = false;
            GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<AudioClipManager>().ResetNextClip();
            _counter = 0;
        }

        public void PauseGuion()
        {
            // The press goes to every client along with the presser, so all of them toggle
            // together.
            SlPv.RPC("PauseGuionRPC", RpcTarget.All, PhotonNetwork.LocalPlayer);
        }

        /// <summary>
        /// When nothing is executing, or the preload still holds the start, the pause button acts as
        /// a play button, on the client that pressed it only.
        /// </summary>
        [PunRPC]
        public void PauseGuionRPC(Player presser)
        {
            if (!_executing || preloading)
            {
                if (presser.IsLocal) PlayScript();
                return;
            }
            // Toggles the state and passes the pause on to the running action; while _paused is
            // set, Notify holds the advance.
            _paused = !_paused;
            pauseButton.sprite = _paused ? pauseButtonState[1] : pauseButtonState[0];
            _executingAction.Pause();
            if (_paused)
            {
                CameraManager.Instance?.Desactivar();
            }
            else
            {
                CameraManager.Instance?.Reanudar();
            }
        }
        private void PlayAction(InfoAccion action)
        {
            // The data goes as JSON text because it can be any object.
            string data = JsonConvert.SerializeObject(action.Data, Formatting.Indented, JsonSetting());
            if (offline)
            {
                PlayActionRPC(null, action.Key, data);
                return;
            }
            // AllBuffered keeps the call in the room buffer, so players who join later also
            // receive it.
            SlPv.RPC("PlayActionRPC", RpcTarget.AllBuffered, PhotonNetwork.LocalPlayer, action.Key, data);
        }

        public void AddNewObject(string avatar, string name)
        {
            addedObjects.Add(new Tuple<string, string>(avatar, name));
        }
        public void RemoveNewObject(string avatar, string name)
        {
            // Tuples compare by value, so a new tuple with the same avatar and name removes the
            // matching entry.
            addedObjects.Remove(new Tuple<string, string>(avatar, name));
        }

        public void DeleteAddedObjects()
        {
            foreach (var item in addedObjects)
            {
                // Every client destroys its own copy of each equipped object.
                if (offline) DeleteObject(item.Item1, item.Item2);
                else SlPv.RPC("DeleteObject", RpcTarget.All,item.Item1,item.Item2);
            }
            addedObjects.Clear();
            new WaitForSeconds(2);
        }
        [PunRPC]
        public void DeleteObject(string avatar,string name)
        {
            // The avatar is found by name, and whatever its Inventory returns for unequipping name
            // is destroyed.
            Destroy(GameObject.Find(avatar).GetComponent<Inventory>().DesequiparObjeto(name));
        } 

        [ContextMenu("ResetGuion")]
        public void ResetGuion()
        {
            // Sets resetting on every client and restarts playback at the current _counter;
            // EndGuionRPC clears the flag.
            SlPv.RPC("SetRessetingTrue", RpcTarget.All);
            PlayScript();
        }

        [PunRPC]
        public void SetRessetingTrue()
        {
            resetting = true;
        }
        
        [ContextMenu("Probar wea")]
        public void Probarwae()
        {
            // Logs each subfolder and the same path relative to Assets/Resources.
            string path = "Assets/Resources/AvatarAssets/Hombre/";
            foreach(var item in  Directory.GetDirectories(Path.Combine(Directory.GetCurrentDirectory(), path)))
            {
                Debug.Log(item);
                Debug.Log(item.Remove(0, Path.Combine(Directory.GetCurrentDirectory(), "Assets/Resources/").Length));
            }
        
        }
        
        [ContextMenu("LoadGuion")]
        public void CargarGuionPub()
        {
            LoadGuion("Woo_Abogada");
        }

        [ContextMenu("ComenzarGuion")]
        public void PlayScript()
        {
            // During preload this only sets _executing, so PreLoadScript starts playback when it
            // finishes.
            if(preloading)
            {
                Debug.Log("El guion todavia no termino de cargarse");
                _executing = true;
                return;
            }
            if(skipping)
            {
                Debug.Log("Se esta haciendo un skip de las acciones");
                return;
            }
            if(_actions.Count <= 0)
            {
                Debug.Log("El guion esta vacio");
                return;
            }
            if (pauseButton) pauseButton.sprite = _paused ? pauseButtonState[1] : pauseButtonState[0];
            if (offline) PlayScriptRPC();
            else SlPv.RPC("PlayScriptRPC", RpcTarget.All);
            // Plays the action at _counter, so after a skip or reset, playback resumes there
            // rather than at 0.
            PlayAction(_actions[_counter]);
        }
        
        [ContextMenu("BorrarGuion")]
        public void RemoveScript()
        {
            // A running script cannot be cleared.
            if(_executing) return;
            _actions = new List<InfoAccion>();
            _counter = 0;
        }

        [ContextMenu("Saltear las 10 primeras")]
        public void Saltear()
        {
            // Skips the first 31 actions; the script needs at least 32 actions, or Skip refuses.
            skippingCounter = 31;
            Skip();
        }
    }
}
