/*
 * Runs a group of actions at the same time and reports once all of them have reported. Data builds
 * each child from JSON through the component factory, and Configure makes this group the observer
 * of every child. Execute or Skip starts each child as its own coroutine. Each child's report
 * lands in Notify, which counts the reports under a lock and passes on only the last one.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;

namespace Director.Scripts
{
    public class Accion_Conjunta : IAccion, IInterceptable, IObserver
    {
        /// <summary>
        /// Guards _notifications across the children's Notify calls.
        /// </summary>
        private readonly object _lock = new object();

        private List<IAccion> _data;
        private int _notifications;
        private Player _executor;
        private IObserver _observer;
        public string Type => "Accion_Conjunta";
        public string Key { get; set; }

        public object Data
        {
            get => _data;
            set
            {
                var factory = Cajero.ComponentManager.GetInstance();
                _data = new List<IAccion>();
                // Each array entry becomes one child, in order; an empty array gives a group that
                // reports at once when run.
                var infoData = JsonConvert.DeserializeObject<InfoAccion[]>(value.ToString());
                foreach (var item in infoData)
                {
                    _data.Add(factory.GetComponent(item, this));
                }
            }
        }
        public string Name => "Acción Conjunta";
        public string Description => "Seleccione multiples acciones para reproducirlas a la vez";

        public IEnumerator PreLoad()
        {
            foreach (var action in _data)
            {
                yield return action.PreLoad();
            }
        }

        public void Configure(Player executor, IObserver observer)
        {
            foreach (var action in _data)
            {
                // Each child reports to this group rather than to the outer observer, and is then
                // passed to the loader's TestIntercept.
                action.Configure(executor, this);
                Manager.GuionLoader.Instance.TestIntercept(action);
            }
            _executor = executor;
            _observer = observer;
        }

        public IEnumerator Execute()
        {
            foreach (var action in _data)
            {
                // Started on the loader rather than yielded, so the children run side by side and
                // Execute returns without waiting for them.
                Manager.GuionLoader.Instance.StartCoroutine(action.Execute());
            }
            // With no children there is nothing to wait for.
            if (_data.Count == 0) Notify();
            yield break;
        }
        public bool Pause()
        {
            foreach (var action in _data)
            {
                // The children's results are ignored, and the group always returns false.
                action.Pause();
            }
            return false;
        }

        public void Notify()
        {
            lock (_lock)
            {
                // Counts the children that have reported. With 3 children, only the third call
                // passes on. The counter is never reset, so a second run of the same instance
                // would not report again. With zero children the one call from Execute or Skip
                // passes on.
                _notifications++;
                if (_data.Count != _notifications && _data.Count > 0) return;
            }

            if (_observer != null)
            {
                _observer.Notify();
                return;
            }
            Manager.GuionLoader.SlPv.RPC("NotifyRPC", _executor, PhotonNetwork.LocalPlayer);
        }

        public void InterceptObserver(Accion_Seguimiento traceAction)
        {
            traceAction.SetObserverInterceptado(_observer);
            _observer = traceAction;
        }

        public bool EvaluateCondition(string condition)
        {
            // Always true, so any condition matches a group.
            return true;
        }
        public IEnumerator Skip()
        {
            foreach (var action in _data)
            {
                // Children are skipped side by side, and each reports to Notify as in Execute.
                Manager.GuionLoader.Instance.StartCoroutine(action.Skip());
            }
            if (_data.Count == 0) Notify();
            yield break;
        }
    }
}
