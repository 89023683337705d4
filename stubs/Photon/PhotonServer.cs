// Stand-in only, for the other players' phones: rooms they host, players who join and leave the
// current room, objects they own, RPCs they send and their objects' state. The host and the tests reach them here.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonServer
{
    public static void AddRoom(string name, string map, int mode, int max_players, int players, string password, bool pvp)
    {
        var room = new Room { name = name, maxPlayers = (byte)max_players, lobby_keys = new[] { "Map", "GameMode", "Password", "PvP" } };
        room.customProperties = new Hashtable { { "Map", map }, { "GameMode", mode }, { "MaxProps", 400 }, { "MaxVehicles", 50 }, { "PropsCount", 0 }, { "VehiclesCount", 0 }, { "PvP", pvp } };
        if (password != "") room.customProperties["Password"] = password;
        for (int i = 0; i < players; i++) room.Join(i == 0 ? "Host" : "Guest" + (i + 1));
        PhotonNetwork.rooms.Add(room);
    }

    public static void AddPlayer(string name)
    {
        var player = PhotonNetwork.current.Join(name);
        Engine.Broadcast("OnPhotonPlayerConnected", player);
    }

    public static void RemovePlayer(string name)
    {
        var room = PhotonNetwork.current;
        var player = room.players.First(p => p.name == name);
        room.players.Remove(player);
        if (room.master == player) room.master = room.players.FirstOrDefault();
        // Rooms made with default options take a leaving player's instantiated objects with them,
        // before this phone's next frame.
        foreach (var g in Engine.Objects().Where(g => g.GetComponent<PhotonView>()?.creator_id == player.ID).ToList())
        {
            g.SetActive(false);
            Object.Destroy(g);
        }
        Engine.Broadcast("OnPhotonPlayerDisconnected", player);
    }

    public static void Instantiate(string player, string prefab, float x, float y, float z, int skin)
    {
        PhotonNetwork.Spawn(prefab, new Vector3(x, y, z), Quaternion.identity, Player(player).ID, new object[] { skin });
    }

    // An RPC from that player, to the view on the object of that name, its arguments typed as the method takes them.
    public static void Rpc(string player, string target, string method, params string[] args)
    {
        var view = Engine.Live<PhotonView>().First(v => v.name == target);
        var m = view.gameObject.GetComponents<MonoBehaviour>().Select(c => Engine.Method(c.GetType(), method)).First(i => i != null);
        var types = m.GetParameters().Select(p => p.ParameterType).Where(t => t != typeof(PhotonMessageInfo)).ToArray();
        view.Receive(method, args.Select((a, i) => Engine.Parse(a, types[i])).ToArray(), Player(player));
    }

    // That player's state of the object of that name, read by its components' OnPhotonSerializeView
    // in order; true/false is a bool, a number with a point a float, any other number an int.
    public static void Serialize(string player, string target, params string[] values)
    {
        int id = Player(player).ID;
        var view = Engine.Live<PhotonView>().OrderBy(v => v.owner_id != id).First(v => v.name == target);
        var stream = new PhotonStream(values.Select(v => v == "true" || v == "false" ? bool.Parse(v) : v.Contains('.') ? float.Parse(v, CultureInfo.InvariantCulture) : (object)int.Parse(v)));
        foreach (var c in view.gameObject.GetComponents<MonoBehaviour>()) Engine.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }

    public static void Disconnect() => PhotonNetwork.Disconnect();

    static PhotonPlayer Player(string name) => PhotonNetwork.current.players.First(p => p.name == name);
}
