// Stand-in for Photon PUN's PhotonView, [PunRPC], RpcTarget, MonoBehaviourPun and
// MonoBehaviourPunCallbacks. With one local client, an RPC whose targets include the local player
// runs here at once (the ...ViaServer targets on the next frame, when the server would echo them);
// one for the others or for a remote player reaches no one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer
    }

    public class PhotonView : MonoBehaviour
    {
        private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        private static readonly Dictionary<int, int> lastIdOfActor = new Dictionary<int, int>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

        private int viewId;
        private Player owner;
        private bool awake;

        static PhotonView() => PhotonServer.Ensure();

        /// <summary>Scene views get one when they wake (if 0); PhotonNetwork.Instantiate gives actor * 1000 + n.</summary>
        public int ViewID
        {
            get => viewId;
            set
            {
                if (!awake) { viewId = value; return; }
                Unregister();
                viewId = value;
                if (value != 0) views[value] = this;
            }
        }

        /// <summary>The player who instantiated the object; null for a scene view.</summary>
        public Player Owner => owner;
        public int OwnerActorNr => owner?.ActorNumber ?? 0;
        /// <summary>The owner while it is in the room, else the master client (the local player).</summary>
        public Player Controller =>
            owner != null && (owner.IsLocal || PhotonNetwork.CurrentRoom?.Players.Values.Any(p => ReferenceEquals(p, owner)) == true) ? owner : PhotonNetwork.LocalPlayer;
        public bool IsMine => Controller.IsLocal;
        /// <summary>The data given to PhotonNetwork.Instantiate.</summary>
        public object[] InstantiationData { get; set; }

        public static PhotonView Find(int viewID) => views.TryGetValue(viewID, out PhotonView v) && v ? v : null;

        private void Awake()
        {
            awake = true;
            // A copy made by Object.Instantiate carries its original's id: it becomes a new scene view.
            if (viewId != 0 && views.TryGetValue(viewId, out PhotonView other) && other && !ReferenceEquals(other, this))
            {
                viewId = 0;
                owner = null;
                InstantiationData = null;
            }
            if (viewId == 0) viewId = NewId(0);
            views[viewId] = this;
        }

        private void OnDestroy() => Unregister();

        internal void Setup(int id, Player newOwner, object[] data)
        {
            Unregister();
            viewId = id;
            owner = newOwner;
            InstantiationData = data;
            views[id] = this;
        }

        internal void Unregister()
        {
            if (views.TryGetValue(viewId, out PhotonView v) && ReferenceEquals(v, this)) views.Remove(viewId);
        }

        internal static int NewId(int actor)
        {
            lastIdOfActor.TryGetValue(actor, out int n);
            int id;
            do id = actor * 1000 + ++n;
            while (views.TryGetValue(id, out PhotonView v) && v);
            lastIdOfActor[actor] = n;
            return id;
        }

        internal static void ResetViews()
        {
            views.Clear();
            lastIdOfActor.Clear();
        }

        // --- RPCs ----------------------------------------------------------------------------

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // AllBuffered, OthersBuffered and AllBufferedViaServer are stored nowhere here; in PUN
            // the server caches buffered RPCs and sends them to players who join the room later.
            switch (target)
            {
                case RpcTarget.Others:
                case RpcTarget.OthersBuffered:
                    return;
                case RpcTarget.AllViaServer:
                case RpcTarget.AllBufferedViaServer:
                    PhotonServer.Later(() => Execute(methodName, parameters));
                    return;
                default: // All, AllBuffered, MasterClient: the local client is the master
                    Execute(methodName, parameters);
                    return;
            }
        }

        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (targetPlayer == null)
            {
                Debug.LogError($"RPC \"{methodName}\" of PhotonView {viewId} not sent: the target player is null.");
                return;
            }
            if (targetPlayer.IsLocal) Execute(methodName, parameters);
        }

        /// <summary>Calls the [PunRPC] method of that name whose parameters take the arguments, on every script of the object.</summary>
        private void Execute(string methodName, object[] args)
        {
            args ??= new object[0];
            if (!this)
            {
                Debug.LogError($"RPC \"{methodName}\" not executed: PhotonView {viewId} was destroyed.");
                return;
            }
            bool found = false, called = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName))
                {
                    found = true;
                    if (!Takes(m, args)) continue;
                    called = true;
                    try
                    {
                        m.Invoke(mb, args);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                    break;
                }
            }
            if (!found)
                Debug.LogError($"PhotonView with ID {viewId} has no method \"{methodName}\" marked with the [PunRPC] attribute on its GameObject {gameObject.name}.");
            else if (!called)
                Debug.LogError($"PhotonView with ID {viewId} has no method \"{methodName}\" that takes {args.Length} argument(s): " +
                               string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")));
        }

        private static MethodInfo[] RpcMethods(Type type, string name)
        {
            if (rpcMethods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.IsDefined(typeof(PunRPC), true)));
            return rpcMethods[(type, name)] = list.ToArray();
        }

        private static bool Takes(MethodInfo m, object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            // The parameter count must equal the argument count, so a [PunRPC] method that adds
            // PUN's optional PhotonMessageInfo last parameter never matches here and is reported
            // as not taking the arguments.
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                if (args[i] == null ? t.IsValueType && Nullable.GetUnderlyingType(t) == null : !t.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }

        public override string ToString() => $"View {viewId} on {(this ? gameObject.name : "destroyed object")} (owner {owner?.ToString() ?? "scene"})";
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView _photonView;

        public PhotonView photonView
        {
            get
            {
                if (!_photonView) _photonView = GetComponent<PhotonView>();
                return _photonView;
            }
        }
    }

    /// <summary>Receives the network callbacks while enabled (OnEnable registers it, OnDisable removes it).</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        internal static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();

        public virtual void OnEnable()
        {
            PhotonServer.Ensure();
            if (!targets.Any(t => ReferenceEquals(t, this))) targets.Add(this);
        }

        public virtual void OnDisable() => targets.RemoveAll(t => ReferenceEquals(t, this));

        /// <summary>
        /// Only these callbacks are declared here; PUN's class has more, such as
        /// OnJoinRandomFailed, OnMasterClientSwitched and OnRoomPropertiesUpdate, so overriding one
        /// of those does not compile against this stub.
        /// </summary>
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    }
}
