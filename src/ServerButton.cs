using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A room in the server list: name, players, map, mode, PvP and a lock when it has a password.
/// Pressing it joins the room, or asks for its password first.
/// </summary>
public class ServerButton : MonoBehaviour
{
    public Text server_name, players_count, map_name, game_mode, pvp_text;
    public GameObject lock_icon;

    public void SetupInfo(RoomInfo room, ServerList server_list)
    {
        server_name.text = room.name;
        players_count.text = room.playerCount + "/" + room.maxPlayers;
        map_name.text = (string)room.customProperties[PropiertiesKeys.MapKey];
        game_mode.text = ((RoomProperties.GameMode)(int)room.customProperties[PropiertiesKeys.GameMode]).ToString();
        pvp_text.text = (bool)room.customProperties[PropiertiesKeys.PvPKey] ? "PvP" : string.Empty;

        bool password = room.customProperties.ContainsKey(PropiertiesKeys.Password);
        lock_icon.SetActive(password);

        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (password) server_list.ActivePasswordPanel((string)room.customProperties[PropiertiesKeys.Password], room.name);
            else server_list.ConnectRoom(room.name);
        });
    }
}
