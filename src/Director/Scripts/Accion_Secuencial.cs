/*
 * Runs a list of child steps one after another, acting as every child's observer. The Data setter
 * builds the children from a JSON array through the component manager, and Configure configures
 * each child with this sequence as its observer. Execute starts only the current child. Each
 * child's completion calls Notify, which advances the index and starts the next child, or reports
 * upward once the list is used up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Director.Cajero;
using Director.Manager;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;

namespace Director.Scripts
{
    public class Accion_Secuencial : IAccion, IInterceptable, IObserver
    {
        private List<IAccion> _data;

        /// <summary>
        /// Index of the running child, which equals the number of children that have completed.
        /// </summary>
        private int _notifications;

        private Player _executor;
        private IObserver _observer;

        // Top-Level Story Action
        public string Type => "Accion_Secuencial";

        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set
            {
                ComponentManager cm = ComponentManager.GetInstance();
                _data = new List<IAccion>();
                var accionesSecuenciales = JsonConvert.DeserializeObject<InfoAccion[]>(value.ToString());
                foreach (var a in accionesSecuenciales)
                {
                    _data.Add(cm.GetComponent(a, this));
                }
            }
        }

        public string Name => "Acción Secuencial";

        public string Description => "Seleccione multiples acciones para reproducirlas de forma secuencial";

        public IEnumerator PreLoad()
        {
            foreach(var a in _data)
            {
                yield return a.PreLoad();
            }
        }


        public void Configure(Player executor, IObserver observer)
        {
            foreach(var a in _data)
            {
                a.Configure(executor, this);
                GuionLoader.Instance.TestIntercept(a);
            }
            // Resets the position and the skip so a reconfigured sequence starts again at the first
            // child and executes it.
            _notifications = 0;
            skipping = false;
            _executor = executor;
            _observer = observer;
        }
        
        public IEnumerator Execute()
        {
            // An empty list notifies the parent at once.
            if(_notifications >= 0 && _notifications < _data.Count)
            {
                // The child runs as its own coroutine on the loader, so Execute returns at once
                // and the sequence's completion comes later through Notify.
                GuionLoader.Instance.StartCoroutine(_data[_notifications].Execute());
            }
            else if (_data.Count == 0)
            {
                Notify();
            }
            yield break;
        }

        public bool Pause()
        {
            // Pausing is passed only to the running child, and the sequence itself always reports
            // not paused.
            if(_notifications < _data.Count)
            {
                _data[_notifications].Pause();
            }
            return false;
        }

        public void Notify()
        {
            _notifications++;
            // With three children, the first two notices start children 1 and 2. The third makes
            // the index 3, which fails the bound, so the parent is notified.
            if (_notifications >= 0 && _notifications < _data.Count)
            {
                // After Skip, every remaining child is skipped instead of executed.
                if (skipping) {
                    GuionLoader.Instance.StartCoroutine(_data[_notifications].Skip());
                }
                else
                {
                    GuionLoader.Instance.StartCoroutine(_data[_notifications].Execute());
                }
                return;
            }
            if (_observer == null)
            {
                GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
                return;
            }
            _observer.Notify();
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(this._observer);
            this._observer = traceAction;
        }
        
        public bool EvaluateCondition(string condition)
        {
            // Always true, so any follow step's target matches a sequence and only its Condicion
            // type name decides.
            return true;
        }        
        
        private bool skipping = false;
        public IEnumerator Skip()
        {
            skipping = true;
            if (_notifications < _data.Count)
            {
                GuionLoader.Instance.StartCoroutine(_data[_notifications].Skip());
            }
            else if (_data.Count == 0)
            {
                Notify();
            }
            yield break;
        }

    }
}
