/*
 * Plays a phone message between two avatars, as text or as an image, either sent or received.
 * PreLoad prepares a speech clip for a text message. Configure finds both phones and the sprite,
 * and Execute hands the message to the avatar's phone and, when it was found, to the other party's
 * phone. Execute leaves its report to a later Notify through the phone's obs, while Skip and a
 * failed Execute take the prepared clip off the queue and report at once. Notify clears the
 * phone's back-reference before reporting to the observer or, when there is none, by RPC to the
 * executing player.
 */
using System.Collections;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

namespace Director.Scripts
{
    public class Accion_Celular : IAccion, IInterceptable, IObserver
    {
        public class AccionCelularData
        {
            [JsonProperty("avatar")]
            public string Avatar { get; set; }

            [JsonProperty("remitente")]
            public string Remitente { get; set; }

            [JsonProperty("tipoMsg")]
            public string TipoMsg { get; set; }

            [JsonProperty("direccion")]
            public string Direccion { get; set; }

            [JsonProperty("texto")]
            public string Texto { get; set; }

            [JsonProperty("genero")]
            public string Genero { get; set; }

            [JsonProperty("imagen")]
            public string Imagen { get; set; }

            [JsonProperty("modo")]
            public int Modo { get; set; }

            public AccionCelularData() { }

            public AccionCelularData(string avatar, string remitente, string tipoMsg, string direccion, string texto,
                string genero, string imagen, int modo)
            {
                Avatar = avatar;
                Remitente = remitente;
                TipoMsg = tipoMsg;
                Direccion = direccion;
                Texto = texto;
                Genero = genero;
                Imagen = imagen;
                Modo = modo;
            }
        }

        private AccionCelularData _data;

        private Sprite _image;
        /// <summary>
        /// Phone of the avatar whose view is shown; Execute stops without it.
        /// </summary>
        private ScriptCelular _phoneA;
        /// <summary>
        /// Phone of the other party; it is optional, and calls to it are skipped when it is null.
        /// </summary>
        private ScriptCelular _phoneB;
        private Player _executor;
        private IObserver _observer;
        public string Type => "Accion_Celular";
        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionCelularData>(value.ToString());
        }
        public string Name => "Acción Celular";
        public string Description => "Seleccione un avatar y un remitente junto con la operación a realizar en el celular";
        /// <summary>
        /// Looked up in PreLoad, and only for text messages.
        /// </summary>
        private TextToSpeech _tts;
        public IEnumerator PreLoad()
        {
            // Only text messages get an audio clip; images need no preparation.
            if(_data.TipoMsg == "Texto")
            {
                _tts = GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<TextToSpeech>();
                // Yields the generation coroutine, so PreLoad continues past it only after the
                // clip is generated in Spanish with the chosen voice gender.
                yield return _tts.GenerateAudioClip(_data.Texto, TextToSpeech.Language.es, _data.Genero);
            }
        }
        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            try
            {
                _image = Resources.Load<Sprite>("Sprites/" + _data.Imagen);
            }
            catch
            {
                Debug.LogError("La imagen seleccionada no existe");
            }
            // Both phones are found by object name, and either may end up null.
            _phoneA = GameObject.Find(_data.Avatar)?.GetComponent<ScriptCelular>();
            _phoneB = GameObject.Find(_data.Remitente)?.GetComponent<ScriptCelular>();
        }

        /// <summary>
        /// Flipped by each Pause call; it starts unpaused.
        /// </summary>
        private bool paused = false;
        public IEnumerator Execute()
        {
            if (!_phoneA)
            {
                Debug.LogError("El avatar " + _data.Avatar + " no existe o no tiene el scriptCelular");
                // As in Skip, a text's clip made in PreLoad is taken off the queue.
                if (_data.TipoMsg == "Texto")
                    GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<AudioClipManager>().GetNextClip();
                Notify();
                yield break;
            }
            // Modo 0 keeps the current camera; other values point it at the avatar's phone.
            if (_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_phoneA.gameObject, _data.Modo);
            }

            // The shown phone keeps this action as its observer; the text and image branches below
            // end without calling Notify.
            _phoneA.obs = this;
            if (_data.TipoMsg == "Texto")
            {
                // With Enviar the avatar is the sender: the first argument is true for phoneA and
                // false for phoneB. Any other direction swaps it, so the avatar receives. Only
                // phoneA gets true as the last argument.
                if (_data.Direccion == "Enviar")
                {
                    // Each phone is given the other party's name: phoneB gets the avatar and
                    // phoneA gets the sender.
                    _phoneB?.ProcesarTexto(false, _data.Avatar, _data.Texto, false);
                    _phoneA.ProcesarTexto(true, _data.Remitente, _data.Texto, true);
                }
                else
                {
                    _phoneB?.ProcesarTexto(true, _data.Avatar, _data.Texto, false);
                    _phoneA.ProcesarTexto(false, _data.Remitente, _data.Texto, true);
                }
                yield break;
            }

            // Same pairing as for text, with the sprite in place of the text.
            if (_data.Direccion == "Enviar")
            {
                _phoneB?.ProcesarImagen(false, _data.Avatar, _image, false);
                _phoneA.ProcesarImagen(true, _data.Remitente, _image, true);
                yield break;
            }
            _phoneB?.ProcesarImagen(true, _data.Avatar, _image, false);
            _phoneA.ProcesarImagen(false, _data.Remitente, _image, true);
        }

        public bool Pause()
        {
            // Each call flips the state and asks the phone to pause, so two calls return true and
            // then false.
            paused = !paused;
            _phoneA.Pausar();
            return paused;
        }
        public void Notify()
        {
            // Clearing obs stops the phone from holding this finished action.
            if (_phoneA)
            {
                _phoneA.obs = null;
            }

            // The observer, when set, ends the report; otherwise the executing player is told by
            // RPC.
            if (_observer != null)
            {
                _observer.Notify();
                return;
            }

            GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
        }
        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Matches on the configured avatar name, even if no phone was found.
            return _data.Avatar == condition;
        }
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            // Nothing is shown; only the prepared clip is consumed, so later messages still pick
            // up their own clips.
            if (_data.TipoMsg == "Texto")
            {
                GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<AudioClipManager>().GetNextClip();
            }
            Notify();
            yield break;
        }
    }
}
