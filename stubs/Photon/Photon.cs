// Stand-in for Photon PUN classic over an in-process server: the lobby, rooms and their
// properties, players, networked instantiation, views, RPCs and ownership; once LeaveRoom is
// called, instantiation and property changes are refused. Nothing leaves this
// process: what would be sent to other players is written to the log as "sent: ...".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }
public enum PhotonTargets { All, Others, MasterClient }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public readonly int ID;
    public string name;

    public PhotonPlayer(int id, string name) { ID = id; this.name = name; }

    public string NickName { get => name; set => name = value; }
    public bool isMasterClient => PhotonNetwork.room != null && PhotonNetwork.room.master == this;
    public override string ToString() => name;
}

public class RoomInfo
{
    public string name { get; internal set; }
    public byte maxPlayers { get; internal set; }
    public Hashtable customProperties { get; internal set; } = new Hashtable();
    internal int player_count;

    public virtual int playerCount => player_count;
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    internal string[] lobby_keys = new string[0];
    internal int next_id = 1;

    public override int playerCount => players.Count;

    public void SetCustomProperties(Hashtable properties)
    {
        if (PhotonNetwork.Leaving("change the room's properties")) return;
        foreach (var p in properties)
        {
            if (p.Value == null) customProperties.Remove(p.Key);
            else customProperties[p.Key] = p.Value;
        }
        // No OnPhotonCustomRoomPropertiesChanged is broadcast here. In PUN, the clients in the
        // room, this one included, get that callback once the server applies the change.
        PhotonNetwork.Sent("SetCustomProperties " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)));
    }

    internal PhotonPlayer Join(string player_name, PhotonPlayer player = null)
    {
        player = player ?? new PhotonPlayer(next_id, player_name);
        next_id = Math.Max(next_id, player.ID) + 1;
        players.Add(player);
        if (master == null) master = player;
        return player;
    }
}

public class RoomOptions
{
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int read;

    public PhotonStream() { }

    // What another player's phone sent: a stream to read.
    internal PhotonStream(IEnumerable<object> values)
    {
        data.AddRange(values);
        isWriting = false;
    }

    public bool isWriting { get; set; } = true;

    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => data[read++];
}

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
}

public class PhotonTransformView : UnityEngine.MonoBehaviour { }

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    internal int owner_id, creator_id;
    internal object[] instantiation_data;

    public object[] instantiationData => instantiation_data;
    public PhotonPlayer owner => PhotonNetwork.Find(owner_id);

    // A room object, or one whose owner has left, belongs to the master client.
    public bool isMine => owner == null ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool here = target == PhotonTargets.All || target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient;
        if (!here || target == PhotonTargets.All) PhotonNetwork.Sent("RPC " + methodName + "(" + string.Join(", ", parameters) + ") to " + target + " on " + name);
        if (here) Receive(methodName, parameters, PhotonNetwork.player);
    }

    internal void Receive(string methodName, object[] parameters, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo { sender = sender };
        bool found = false;
        foreach (var c in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            var m = Engine.Method(c.GetType(), methodName);
            if (m == null || !m.IsDefined(typeof(PunRPC))) continue;
            found = true;
            var args = m.GetParameters().Length > parameters.Length ? parameters.Concat(new object[] { info }).ToArray() : parameters;
            Engine.Invoke(m, c, args);
        }
        if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute");
    }

    public void RequestOwnership()
    {
        PhotonNetwork.Sent("RequestOwnership of " + name);
        // Here ownership passes to this player on a later frame with no check. In PUN, the view's
        // ownershipTransfer setting decides: Fixed, the default, keeps ownership with its creator,
        // and Request waits for the current owner to consent.
        Engine.Later(() => owner_id = PhotonNetwork.player.ID);
    }
}

public static class PhotonNetwork
{
    public static PhotonLogLevel logLevel;
    internal static readonly List<Room> rooms = new List<Room>();
    internal static Room current;
    static bool connected, leaving;
    static int next_view;

    static PhotonNetwork()
    {
        Engine.onReset += () =>
        {
            rooms.Clear();
            current = null;
            connected = insideLobby = leaving = false;
            player = new PhotonPlayer(-1, "");
            next_view = 0;
        };
    }

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, "");
    public static string playerName { get => player.name; set => player.name = value; }
    public static bool insideLobby { get; private set; }
    public static Room room => current;
    public static bool isMasterClient => current != null && current.master == player;
    public static PhotonPlayer[] playerList => current == null ? new PhotonPlayer[0] : current.players.ToArray();
    public static PhotonPlayer[] otherPlayers => playerList.Where(p => p != player).ToArray();
    public static int countOfPlayers => rooms.Sum(r => r.playerCount) + (connected && current == null ? 1 : 0);

    internal static void Sent(string what) => Engine.log.Add("sent: " + what);
    internal static PhotonPlayer Find(int id) => current?.players.FirstOrDefault(p => p.ID == id);

    // Once LeaveRoom is called, the room takes no more objects or property changes.
    internal static bool Leaving(string what)
    {
        if (leaving) Debug.LogError("Can't " + what + ": the client is leaving the room.");
        return leaving;
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected) return false;
        connected = true;
        Engine.Later(JoinLobby);
        return true;
    }

    static void JoinLobby()
    {
        insideLobby = true;
        Engine.Broadcast("OnJoinedLobby");
    }

    internal static void Disconnect()
    {
        connected = insideLobby = false;
        if (current != null) Leave();
        Engine.Broadcast("OnDisconnectedFromPhoton");
    }

    // The lobby lists only the properties named for it.
    public static RoomInfo[] GetRoomList()
    {
        if (!insideLobby) return new RoomInfo[0];
        return rooms.Select(r =>
        {
            var shown = new Hashtable();
            foreach (var key in r.lobby_keys.Where(r.customProperties.ContainsKey)) shown[key] = r.customProperties[key];
            return new RoomInfo { name = r.name, maxPlayers = r.maxPlayers, customProperties = shown, player_count = r.playerCount };
        }).ToArray();
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // Outside the lobby, or with a taken name, this returns false with no callback. PUN can
        // also create a room from the master server outside a lobby, and it reports a taken name
        // through OnPhotonCreateRoomFailed.
        if (!insideLobby || rooms.Any(r => r.name == roomName)) return false;
        var created = new Room { name = roomName, maxPlayers = roomOptions.maxPlayers, lobby_keys = roomOptions.customRoomPropertiesForLobby ?? new string[0] };
        foreach (var p in roomOptions.customRoomProperties ?? new Hashtable()) created.customProperties[p.Key] = p.Value;
        rooms.Add(created);
        Enter(created);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!insideLobby) return false;
        var target = rooms.FirstOrDefault(r => r.name == roomName);
        if (target == null) Failed(32758, "Game does not exist");
        else if (target.maxPlayers > 0 && target.playerCount >= target.maxPlayers) Failed(32765, "Game full");
        else Enter(target);
        return true;
    }

    static void Failed(short code, string message) => Engine.Later(() => Engine.Broadcast("OnPhotonJoinRoomFailed", (object)new object[] { code, message }));

    static void Enter(Room target)
    {
        insideLobby = false;
        player = target.Join(player.name);
        current = target;
        Sent("Join " + target.name);
        Engine.Later(() => Engine.Broadcast("OnJoinedRoom"));
    }

    public static bool LeaveRoom()
    {
        if (current == null) return false;
        Sent("Leave " + current.name);
        leaving = true;
        Engine.Later(() =>
        {
            Leave();
            JoinLobby();
        });
        return true;
    }

    static void Leave()
    {
        leaving = false;
        current.players.Remove(player);
        if (current.players.Count == 0) rooms.Remove(current);
        else if (current.master == player) current.master = current.players[0];
        current = null;
    }

    public static void LoadLevel(string levelName) => Application.LoadLevel(levelName);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) => Instantiate(prefabName, position, rotation, group, null);

    /// <summary>
    /// The group argument is ignored here. PUN sets it on the new object's views as their interest
    /// group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (Leaving("instantiate " + prefabName)) return null;
        Sent("Instantiate " + prefabName);
        return Spawn(prefabName, position, rotation, player.ID, data);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (Leaving("instantiate " + prefabName)) return null;
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be the MasterClient.");
            return null;
        }
        Sent("InstantiateSceneObject " + prefabName);
        return Spawn(prefabName, position, rotation, 0, data);
    }

    internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner, object[] data)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        return (GameObject)Engine.Instantiate(prefab, position, rotation, g =>
        {
            foreach (var view in g.GetComponentsInChildren<PhotonView>(true))
            {
                view.viewID = ++next_view;
                view.owner_id = view.creator_id = owner;
                view.instantiation_data = data;
            }
        });
    }

    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo.GetComponent<PhotonView>();
        if (view != null && !view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + targetGo.name);
            return;
        }
        Sent("Destroy " + targetGo.name);
        UnityEngine.Object.Destroy(targetGo);
    }

    // The server keeps the master client, so any player in the room may hand it on.
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (current == null) return false;
        current.master = masterClientPlayer;
        Sent("SetMasterClient " + masterClientPlayer.name);
        return true;
    }
}
