/*
 * Makes a named avatar speak a line. PreLoad has a text-to-speech component produce a clip for the
 * text and voice gender, and Execute later plays the next clip from the AudioClipManager on the
 * avatar's AudioSource. PreLoad and Configure both read Data and must run before Execute, and
 * Configure also finds the audio objects. While the avatar speaks, the line is also shown through
 * an optional suggestion component. Notify hides the line, stops the audio and reports completion
 * to the observer or, without one, to the executor by RPC.
 */
using System.Collections;
using Photon.Pun;
using Newtonsoft.Json;
using UnityEngine;
using Photon.Realtime;
using Director.Manager;

namespace Director.Scripts
{
    public class Accion_Hablar : IAccion, IInterceptable, IObserver
    {
        public string Type => "Accion_Hablar";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionHablarData>(value.ToString());
        }
        
        public string Name => "Acción Hablar";
        public string Description => "Seleccione un avatar en la escena y escriba que quiere que diga";
        
        public class AccionHablarData
        {
            public AccionHablarData(){}

            public AccionHablarData(string avatar, string texto, string genero, int modo)
            {
                Avatar = avatar;
                Texto = texto;
                Genero = genero;
                Modo = modo;
            }

            [JsonProperty("avatar")] public string Avatar { get; set; }
            [JsonProperty("texto")] public string Texto { get; set; }
            [JsonProperty("genero")] public string Genero { get; set; }
            [JsonProperty("modo")] public int Modo { get; set; }
        }

        private AccionHablarData _data;
        private ScriptSugerencia _codeSuggestion;
        private AudioSource _audio;
        private Player _executor;
        private IObserver _observer;
        private AudioClipManager _audMang;
        private bool paused;

        public IEnumerator PreLoad()
        {
            var tts = GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<TextToSpeech>();
            // The language is fixed to Spanish. Only the gender comes from Data.
            yield return tts.GenerateAudioClip(_data.Texto, TextToSpeech.Language.es, _data.Genero);
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            paused = false;
            // Null when no object has the avatar's name or it has no AudioSource. Execute checks
            // this before playing.
            _audio = GameObject.Find(_data.Avatar)?.GetComponent<AudioSource>();
            _audMang = GameObject.FindGameObjectWithTag("AudioClipManager").GetComponent<AudioClipManager>();
            // Optional, and every use goes through the null-conditional operator.
            _codeSuggestion = GameObject.FindGameObjectWithTag("SugerenciaGL")?.GetComponent<ScriptSugerencia>();
        }

        public IEnumerator Execute()
        {
            // A missing avatar or AudioSource ends the step immediately; its pre-generated clip is
            // still taken from the queue.
            if (!_audio)
            {
                _audMang.GetNextClip();
                Notify();
                yield break;
            }

            // Modo 0 leaves the camera unchanged. Any other value is passed on with the avatar to
            // switch cameras.
            if (_data.Modo != 0)
            {
                CameraManager.Instance.SwitchearCamaras(_audio.gameObject, _data.Modo);
            }
            
            // A looping source keeps playing, so the wait below would never end.
            if (_audio.loop)
                _audio.loop = false;
            
            _codeSuggestion?.addPalabra(_data.Avatar + ": " + _data.Texto);
            
            var clip = _audMang.GetNextClip();
            // A missing or destroyed clip ends the step without sound.
            if (!clip)
            {
                Notify();
                yield break;
            }
            
            _audio.volume = 1f;
            _audio.clip = clip;
            _audio.Play();
            // The check runs once per real-time second. Completion can therefore lag the end of
            // the clip by up to a second, and the wait ignores Unity's time scale.
            do
            {
                yield return new WaitForSecondsRealtime(1f);
            } while (_audio.isPlaying || paused);
            Notify();
        }

        public bool Pause()
        {
            // Pausing hides the line and pauses the source. Resuming shows the line again and
            // calls Play.
            paused = !paused;
            if (paused)
            {
                _codeSuggestion?.Desactivar();
                _audio.Pause();
            }
            else
            {
                _codeSuggestion?.addPalabra(_data.Avatar + ": " + _data.Texto);
                _audio.Play();
            }

            return paused;
        }

        public void Notify()
        {
            // The line is hidden and the sound stopped before reporting, so a finished or skipped
            // step leaves nothing shown or playing.
            _codeSuggestion?.Desactivar();
            _audio?.Stop();
            if (_observer == null)
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
            else
                _observer.Notify();
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Matches when the condition is exactly the avatar's name.
            return _data.Avatar == condition;
        }

        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            // Takes this step's clip as Execute does, so the queue stays in step with the lines.
            _audMang.GetNextClip();
            Notify();
            yield break;
        }
    }
}
