// Stand-in for Photon PUN 2 and Photon Realtime, with an in-process room server in place of Photon's
// cloud: connecting, rooms by name with players and a master client, callbacks delivered on a later
// frame, scene loading, networked Instantiate of registered prefabs, and RPCs run locally at once.
// Remote players are the server's part: RoomServer lets the host act for their clients, and the one
// copy of a remote player's object stands for its owner's copy, whose state its stream would bring.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol { Udp, Tcp, WebSocket, WebSocketSecure }
    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName = "";
        public int ActorNumber = -1;
        internal Room room;
        public bool IsMasterClient => room != null && room.masterClientId == ActorNumber;
    }

    public class Room
    {
        public string Name;
        public int MaxPlayers;
        public Dictionary<int, Player> Players = new Dictionary<int, Player>();
        internal int masterClientId, nextActor = 1;

        internal void Add(Player player)
        {
            player.ActorNumber = nextActor++;
            player.room = this;
            Players[player.ActorNumber] = player;
            if (Players.Count == 1) masterClientId = player.ActorNumber;
        }

        /// <summary>Removes a player; a leaving master passes the master to the lowest remaining actor.</summary>
        internal Player Remove(Player player)
        {
            Players.Remove(player.ActorNumber);
            player.room = null;
            if (player.ActorNumber != masterClientId || Players.Count == 0) return null;
            masterClientId = Players.Keys.Min();
            return Players[masterClientId];
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
    }

    public class AppSettings
    {
        public string AppIdChat, AppVersion, FixedRegion, Server, ProxyServer;
        public int Port;
        public bool UseNameServer = true, EnableProtocolFallback = true;
        public ConnectionProtocol Protocol;
        public DebugLevel NetworkLogging = DebugLevel.ERROR;
        public bool IsBestRegion => UseNameServer && string.IsNullOrEmpty(FixedRegion);
        public bool IsDefaultNameServer => UseNameServer && string.IsNullOrEmpty(Server);
    }

    /// <summary>The server side: the host acts for remote players' clients.</summary>
    public static class RoomServer
    {
        internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        internal static readonly Dictionary<string, Player> remotes = new Dictionary<string, Player>();

        public static void RemoteCreate(string nickName, string roomName)
        {
            var room = new Room { Name = roomName, MaxPlayers = 10 };
            rooms[roomName] = room;
            room.Add(remotes[nickName] = new Player { NickName = nickName });
        }

        /// <summary>A remote player enters the local player's room.</summary>
        public static void RemoteJoin(string nickName)
        {
            Room room = Photon.Pun.PhotonNetwork.CurrentRoom ?? throw new InvalidOperationException("not in a room");
            var player = remotes[nickName] = new Player { NickName = nickName };
            room.Add(player);
            Photon.Pun.PhotonNetwork.Callback(c => c.OnPlayerEnteredRoom(player));
        }

        public static void RemoteLeave(string nickName)
        {
            Player player = remotes[nickName];
            Room room = player.room;
            Player newMaster = room.Remove(player);
            if (room.Players.Count == 0) rooms.Remove(room.Name);
            if (room != Photon.Pun.PhotonNetwork.CurrentRoom) return;
            Photon.Pun.PhotonNetwork.Callback(c => c.OnPlayerLeftRoom(player));
            if (newMaster != null) Photon.Pun.PhotonNetwork.Callback(c => c.OnMasterClientSwitched(newMaster));
        }

        /// <summary>A remote player's RPC reaching the local copy of a named object.</summary>
        public static void RemoteRpc(string nickName, string objectName, string method, params string[] arguments)
        {
            GameObject target = GameObject.Find(objectName) ?? throw new ArgumentException("no object named " + objectName);
            Photon.Pun.PhotonNetwork.Execute(target, method, parameters =>
            {
                var queue = new Queue<string>(arguments);
                return parameters.Select(p => p.ParameterType == typeof(Player) ? remotes[nickName]
                    : Convert.ChangeType(queue.Dequeue(), p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            });
        }

        /// <summary>A remote player's client running a script's method: meanwhile it is the local player.</summary>
        public static void RemoteCall(string nickName, string objectName, string method)
        {
            GameObject target = GameObject.Find(objectName) ?? throw new ArgumentException("no object named " + objectName);
            Photon.Pun.PhotonNetwork.ActAs(remotes[nickName], () =>
            {
                foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>().ToList()) Engine.Call(script, method);
            });
        }
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered }

    [AttributeUsage(AttributeTargets.Method)] public sealed class PunRPC : Attribute { }

    public class PhotonStream { }
    public struct PhotonMessageInfo { }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        public Player Owner;
        public bool IsMine => Owner == null ? PhotonNetwork.IsMasterClient : Owner == PhotonNetwork.LocalPlayer;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (PhotonNetwork.CurrentRoom == null)
            {
                Debug.Log("RPC " + methodName + " not sent: the client is not in a room");
                return;
            }
            bool local = target == RpcTarget.All || target == RpcTarget.AllBuffered || (target == RpcTarget.MasterClient && PhotonNetwork.Client.IsMasterClient);
            // this client runs it, but a remote player's object here is its owner's copy and runs it as that client does
            if (local) PhotonNetwork.ActAs(Owner == PhotonNetwork.Client ? null : Owner, () => PhotonNetwork.Execute(gameObject, methodName, _ => parameters));
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }

    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }

    public static class PhotonNetwork
    {
        public static ServerSettings PhotonServerSettings = new ServerSettings();
        /// <summary>The prefabs that PhotonNetwork.Instantiate can make, by name, as a Resources folder holds them.</summary>
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        public static int SendRate = 30, SerializationRate = 10;
        /// <summary>This client's player, or the remote player whose client the host is acting as.</summary>
        public static Player LocalPlayer => actingAs ?? Client;
        internal static Player Client = new Player();
        static Player actingAs;
        public static bool IsConnected { get; private set; }
        static List<Action<MonoBehaviourPunCallbacks>> pending = new List<Action<MonoBehaviourPunCallbacks>>();
        static int lastViewId;

        static PhotonNetwork()
        {
            Engine.BeforeFrame += Dispatch;
            Engine.Cleared += () =>
            {
                Client = new Player();
                actingAs = null;
                PhotonServerSettings = new ServerSettings();
                IsConnected = false;
                pending.Clear();
                RoomServer.rooms.Clear();
                RoomServer.remotes.Clear();
                Prefabs.Clear();
            };
        }

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static Room CurrentRoom => LocalPlayer.room;
        public static Player[] PlayerList => CurrentRoom?.Players.Values.OrderBy(p => p.ActorNumber).ToArray() ?? new Player[0];
        public static bool IsMasterClient => LocalPlayer.IsMasterClient;
        /// <summary>
        /// Without a fixed region this gives "local", whereas Photon gives the code of the region
        /// it connected to.
        /// </summary>
        public static string CloudRegion => IsConnected ? (string.IsNullOrEmpty(PhotonServerSettings.AppSettings.FixedRegion) ? "local" : PhotonServerSettings.AppSettings.FixedRegion) : null;

        internal static void Callback(Action<MonoBehaviourPunCallbacks> call) => pending.Add(call);

        static void Dispatch()
        {
            List<Action<MonoBehaviourPunCallbacks>> calls = pending;
            pending = new List<Action<MonoBehaviourPunCallbacks>>();
            foreach (var call in calls)
                foreach (var target in Engine.LiveComponents<MonoBehaviourPunCallbacks>().Where(c => c.enabled).ToList())
                {
                    try { call(target); }
                    catch (Exception e) { Engine.LogException(e); }
                }
        }

        public static bool ConnectUsingSettings()
        {
            // Connects at once with no server, and OnConnectedToMaster arrives on the next frame,
            // whereas Photon connects in the background.
            IsConnected = true;
            Callback(c => c.OnConnectedToMaster());
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions)
        {
            if (!IsConnected || CurrentRoom != null || RoomServer.rooms.ContainsKey(roomName ?? "")) return false;
            var room = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers };
            RoomServer.rooms[roomName] = room;
            room.Add(LocalPlayer);
            Callback(c => c.OnJoinedRoom());
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (!IsConnected || CurrentRoom != null) return false;
            // A full room gets the same "Game does not exist" failure here, whereas Photon reports
            // a full game with its own error.
            if (!RoomServer.rooms.TryGetValue(roomName ?? "", out Room room) || room.Players.Count >= room.MaxPlayers)
            {
                Callback(c => c.OnJoinRoomFailed(32758, "Game does not exist"));
                return true;
            }
            room.Add(LocalPlayer);
            Callback(c => c.OnJoinedRoom());
            return true;
        }

        public static bool LeaveRoom()
        {
            Room room = CurrentRoom;
            if (room == null) return false;
            room.Remove(LocalPlayer);
            if (room.Players.Count == 0) RoomServer.rooms.Remove(room.Name);
            Callback(c => c.OnConnectedToMaster());
            return true;
        }

        public static void Disconnect()
        {
            // No OnDisconnected callback follows, unlike in Photon.
            CurrentRoom?.Remove(LocalPlayer);
            IsConnected = false;
        }

        public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            // Prefabs come from the Prefabs dictionary that the scene builders fill, not from a
            // Resources folder. An unknown name throws KeyNotFoundException, whereas Photon logs
            // an error and returns null.
            GameObject copy = UnityEngine.Object.Instantiate(Prefabs[prefabName], position, rotation);
            foreach (PhotonView view in copy.GetComponentsInChildren<PhotonView>())
            {
                view.Owner = LocalPlayer;
                view.ViewID = ++lastViewId;
            }
            return copy;
        }

        /// <summary>
        /// Destroys only this copy, without Photon's ownership check or removal on other clients.
        /// </summary>
        public static void Destroy(GameObject target) => UnityEngine.Object.Destroy(target);

        /// <summary>Runs an action as that player's client (this client's when null).</summary>
        internal static void ActAs(Player player, Action action)
        {
            Player acting = actingAs;
            actingAs = player;
            try { action(); }
            finally { actingAs = acting; }
        }

        /// <summary>Runs the [PunRPC] methods of that name on the object's scripts.</summary>
        internal static void Execute(GameObject target, string methodName, Func<ParameterInfo[], object[]> arguments)
        {
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>().ToList())
            {
                MethodInfo method = Engine.Method(script.GetType(), methodName);
                if (method == null || method.GetCustomAttribute<PunRPC>() == null) continue;
                try { method.Invoke(script, arguments(method.GetParameters())); }
                catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            }
        }
    }
}
