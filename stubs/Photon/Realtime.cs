// Stand-in for Photon PUN (Photon Realtime and ExitGames types): players, rooms as the lobby lists
// them and as the client is in them, room options, lobby and disconnect cause, Photon's Hashtable.
// There is no server: the rooms live in PhotonServer, in this process.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    /// <summary>A client in a room. Two players are equal when their actor numbers are (no == overload, as in PUN).</summary>
    public class Player
    {
        internal Room room; // a remote player's room (set by PhotonServer)

        internal Player(int actorNumber, string nickName, bool isLocal)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            IsLocal = isLocal;
        }

        /// <summary>Number of the player in its room, from 1 in order of joining; -1 for the local player outside a room.</summary>
        public int ActorNumber { get; internal set; }
        public string NickName { get; set; }
        public bool IsLocal { get; }
        /// <summary>The local client is the only one and so the master of any room it is in.</summary>
        public bool IsMasterClient => IsLocal && PhotonNetwork.InRoom;

        public override bool Equals(object obj) => obj is Player p && p.ActorNumber == ActorNumber;
        public override int GetHashCode() => ActorNumber;
        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    /// <summary>A room as the lobby lists it: a copy taken when the list was sent.</summary>
    public class RoomInfo
    {
        internal int playerCount;
        internal int maxPlayers;
        internal bool isOpen = true;
        internal bool isVisible = true;
        internal bool removed;
        internal Hashtable customProperties = new Hashtable();

        internal RoomInfo(string name) { Name = name; }

        public string Name { get; }
        public virtual int PlayerCount => playerCount;
        /// <summary>0 for no limit.</summary>
        public int MaxPlayers => maxPlayers;
        public bool IsOpen => isOpen;
        public bool IsVisible => isVisible;
        /// <summary>In a lobby update: the room is gone (closed, hidden or empty) and is to be dropped from the list.</summary>
        public bool RemovedFromList => removed;
        /// <summary>In the lobby, only the properties named in RoomOptions.CustomRoomPropertiesForLobby; in the room, all.</summary>
        public Hashtable CustomProperties => customProperties;

        public override string ToString() => $"Room: '{Name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {PlayerCount}/{MaxPlayers}{(RemovedFromList ? " removed!" : "")}";
        public string ToStringFull() => ToString() + " customProps: " + CustomProperties;
    }

    /// <summary>The room the client is in (PhotonNetwork.CurrentRoom), and the server's record of any room.</summary>
    public class Room : RoomInfo
    {
        internal bool cleanupCacheOnLeave = true;
        internal string[] propertiesForLobby;
        internal int nextActor = 1;

        internal Room(string name, RoomOptions options) : base(name)
        {
            options ??= new RoomOptions();
            maxPlayers = options.MaxPlayers;
            isOpen = options.IsOpen;
            isVisible = options.IsVisible;
            cleanupCacheOnLeave = options.CleanupCacheOnLeave;
            propertiesForLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
            if (options.CustomRoomProperties != null)
                foreach (var p in options.CustomRoomProperties) customProperties[p.Key] = p.Value;
        }

        /// <summary>The players in the room by actor number, the local one included.</summary>
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;

        internal RoomInfo ListEntry(bool removedFromList)
        {
            var info = new RoomInfo(Name)
            {
                playerCount = PlayerCount, maxPlayers = maxPlayers, isOpen = isOpen, isVisible = isVisible, removed = removedFromList
            };
            foreach (string key in propertiesForLobby.Where(k => customProperties.ContainsKey(k)))
                info.customProperties[key] = customProperties[key];
            return info;
        }
    }

    public class RoomOptions
    {
        /// <summary>0 for no limit.</summary>
        public int MaxPlayers;
        public bool IsVisible = true;
        public bool IsOpen = true;
        /// <summary>When true, a player's networked objects are destroyed when it leaves the room.</summary>
        public bool CleanupCacheOnLeave = true;
        public Hashtable CustomRoomProperties;
        /// <summary>The keys of CustomRoomProperties shown in the lobby's room list.</summary>
        public string[] CustomRoomPropertiesForLobby;
    }

    public class TypedLobby
    {
        public string Name = "";
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic
    }
}

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: reading a missing key gives null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out object value) ? value : null;
            set => base[key] = value;
        }

        public override string ToString() => "{" + string.Join(", ", this.Select(p => $"{p.Key}={p.Value}")) + "}";
    }
}
