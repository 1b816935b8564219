/*
 * Starts a random track from a named playlist asset and completes at once, without waiting for the
 * music. Configure loads the MusicQueue from Resources, using a fixed folder plus the playlist
 * name. Execute and Skip both pick a track and hand it to the shared audio manager before Notify
 * reports to the observer or, without one, to the executor by RPC.
 */
using System.Collections;
using Photon.Pun;
using Newtonsoft.Json;
using UnityEngine;
using Photon.Realtime;
using Director.Manager;

namespace Director.Scripts
{
    public class Accion_Musica : IAccion, IInterceptable, IObserver
    {
        public string Type => "Accion_Musica";
        public string Key { get; set; }
        
        public object Data
        {
            get => _data;
            set => _data = JsonConvert.DeserializeObject<AccionMusicaData>(value.ToString());
        }
        
        public string Name => "Acción Musica";
        public string Description => "Elija la musica a reproducir";
        
        public class AccionMusicaData
        {
            public AccionMusicaData(){}
            public AccionMusicaData(string nombrePlaylist) => NombrePlaylist = nombrePlaylist;
            
            [JsonProperty("nombrePlaylist")] public string NombrePlaylist { get; set; }
        }

        /// <summary>
        /// Folder inside Resources with the playlist name appended, so a name of Calm loads
        /// ScriptableObjects/MusicQueue/Calm.
        /// </summary>
        private const string MusicQueuePath = "ScriptableObjects/MusicQueue/";
        private AccionMusicaData _data;
        private MusicQueue _musicQueue;
        private Player _executor;
        private IObserver _observer;
        
        public IEnumerator PreLoad()
        {
            yield break;
        }

        public void Configure(Player executor, IObserver observer)
        {
            _executor = executor;
            _observer = observer;
            // Resources.Load returns null when no asset of that type exists at the path. Execute
            // and Skip treat that as nothing to play.
            _musicQueue = Resources.Load<MusicQueue>(MusicQueuePath + _data.NombrePlaylist);

        }

        public IEnumerator Execute()
        {
            if (!_musicQueue)
            {
                Notify();
                yield break;
            }

            // The integer overload excludes the upper bound, so a list of 4 tracks gives an index
            // from 0 to 3.
            var rand = Random.Range(0, _musicQueue.musicList.Count);
            
            AudioManagerSequence.audManager.PlayCustomMusic(_musicQueue.musicList[rand]);
            // Completes right after playback starts.
            Notify();
            yield return true;
        }

        public bool Pause()
        {
            // Pausing is not supported, and the call always reports not paused.
            return false;
        }

        public void Notify()
        {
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
            // Never matches any condition.
            return false;
        }
        
        public IEnumerator Skip()
        {
            new WaitForFixedUpdate();
            // Skipping still starts the music, the same way Execute does.
            if (!_musicQueue)
            {
                Notify();
                yield break;
            }
            var rand = Random.Range(0, _musicQueue.musicList.Count);
            AudioManagerSequence.audManager.PlayCustomMusic(_musicQueue.musicList[rand]);
            Notify();
            yield break;
        }
    }
}
