/*
 * Photon room browser and creator. UpdateServerList rebuilds one ServerButton per listed room, and
 * CreateServer packs the settings chosen through the setter methods into custom room properties.
 * Joining by button, by name search or after a password check ends in OnJoinedRoom, which loads
 * the scene named by the room's Map property. The setters keep their previous value on unknown
 * indexes or unparsable text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
 
 
public class ServerList : MonoBehaviour {
    public Transform button_parent;
    public GameObject server_button;
    /// <summary>
    /// Buttons created by the last refresh, tracked so the next refresh can destroy them.
    /// </summary>
    List<GameObject> buttons_list = new List<GameObject>();
    /// <summary>
    /// Upper limits for the input fields; current_props and current_vehicles are the values sent
    /// with a new room.
    /// </summary>
    int max_props = 800;
    int max_vehicles = 100;
    string map = "Desert";
    int max_players = 4;
    int current_props = 400;
    int current_vehicles = 50;

    public ServerCreateSetup server_create_setup;

    [System.Serializable]
    public class ServerCreateSetup
    {
        public InputField server_name_input_field;
        public InputField max_props_input_field;
        public InputField max_vehicles_input_field;
        public InputField password_input_field;
        public Toggle weapons_toogle;
    }

    public GameObject password_panel;
    public InputField check_password_input_field;
    string current_password;
    string current_server_name;
    public InputField find_server_input_field;
    int gamemode;

    public void UpdateServerList()
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        // Old buttons are destroyed before new ones are made; null entries are skipped because a
        // button may already be gone.
        foreach (GameObject g in buttons_list)
        {
            if (g!= null)
            {
                Destroy(g);
            }           
        }
        buttons_list.Clear();
        foreach (RoomInfo r in rooms)
        { 
            GameObject g = Instantiate(server_button);
            buttons_list.Add(g);
            g.transform.SetParent(button_parent);
            // Scale and local position are reset after SetParent so each button sits in the
            // parent's layout at normal size.
            g.transform.localScale = new Vector3(1, 1, 1);
            g.transform.localPosition = new Vector3(0, 0, 0);
            ServerButton button = g.GetComponent<ServerButton>();
            button.SetupInfo(r,this);
        }    
    }

    public void ConnectRoom(string name)
    {
        PhotonNetwork.JoinRoom(name);
    }

    void OnJoinedRoom()
    {
        // The Map property holds a scene name set by CreateServer, and that scene is loaded once
        // the room is joined.
        PhotonNetwork.LoadLevel((string)PhotonNetwork.room.customProperties["Map"]);
    }

    public void CreateServer()
    {
        RoomOptions options = new RoomOptions();

        options.maxPlayers = (byte)max_players;
        options.customRoomProperties = new ExitGames.Client.Photon.Hashtable(); 
        options.customRoomProperties.Add("Map", map);
        options.customRoomProperties.Add("GameMode", gamemode);
        options.customRoomProperties.Add("MaxProps", current_props);
        options.customRoomProperties.Add("MaxVehicles", current_vehicles);
        // The current counts start at zero beside the MaxProps and MaxVehicles limits.
        options.customRoomProperties.Add("PropsCount", 0);
        options.customRoomProperties.Add("VehiclesCount", 0);
        
        options.customRoomProperties.Add("PvP", server_create_setup.weapons_toogle.isOn);
        
        // Password is added only when the field is not empty, so its presence alone marks a
        // protected room for FindGame.
        if (server_create_setup.password_input_field.text != string.Empty)
        {
            options.customRoomProperties.Add("Password", server_create_setup.password_input_field.text);
        }
        
        // Only these keys reach the lobby listing; Password must be among them for FindGame to
        // read it from rooms seen from outside.
        options.customRoomPropertiesForLobby = new string[] { "Map", "GameMode", "Password", "PvP" };

        // An empty name falls back to "Room " plus a number from 1 to 9999, since Random.Range's
        // upper bound is exclusive for ints.
        string r_name = server_create_setup.server_name_input_field.text == string.Empty ? "Room " + Random.Range(1, 10000) : server_create_setup.server_name_input_field.text;
        PhotonNetwork.CreateRoom(r_name, options, TypedLobby.Default);
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // Only error code 32765 shows the localized ServerFull message; other failures are
        // ignored.
        if (int.Parse(codeAndMsg[0].ToString()) == 32765)
        {
            GlobalCommand.ShowMessageToast(Localization.Instance.GetWord("ServerFull"));
        }
    }

    public void SetMap(int number)
    {
        // Indexes 0 to 3 map to scene names; any other index keeps the current map.
        switch (number)
        {
            case 0:
                map = "Desert";
                break;
            case 1:
                map = "Moon";
                break;
            case 2:
                map = "Space";
                break;
            case 3:
                map = "Gridsand";
                break;
        }
    }

    public void SetMap(string name)
    {
        map = name;
    }

    public void SetMode(int i)
    {
        gamemode = i;
    }

    public void SetMaxProps(string text)
    {
        int new_text_parse;
        if (!int.TryParse(text, out new_text_parse)) return;
        // Clamps to 0..max_props and rewrites the field when out of range: "900" sets 800, "-5"
        // sets 0, and text that is not an integer leaves current_props as it was.
        if (new_text_parse > max_props)
        {
            server_create_setup.max_props_input_field.text = max_props.ToString();
            current_props = max_props;
        }
        else if (new_text_parse < 0)
        {
            server_create_setup.max_props_input_field.text = "0";
            current_props = 0;
        }
        else
        {
            current_props = new_text_parse;
        }
    }

    public void SetMaxVehicles(string text)
    {
        int new_text_parse;
        if (!int.TryParse(text, out new_text_parse)) return;
        // Same clamping as SetMaxProps, against max_vehicles of 100.
        if (new_text_parse > max_vehicles)
        {
            server_create_setup.max_vehicles_input_field.text = max_vehicles.ToString();
            current_vehicles = max_vehicles;
        }
        else if (new_text_parse < 0)
        {
            server_create_setup.max_vehicles_input_field.text = "0";
            current_vehicles = 0;
        }
        else
        {
            current_vehicles = new_text_parse;
        }

    }

    public void SetMaxPlayers(int i)
    {
        // Dropdown index 0..3 gives 2, 4, 8 or 12 players; other indexes keep the previous count.
        switch (i)
        {
            case 0:
                max_players = 2;
                break;
            case 1:
                max_players = 4;
                break;
            case 2:
                max_players = 8;
                break;
            case 3:
                max_players = 12;
                break;
        }
    }

    public void ActivePasswordPanel(string password,string server_name)
    {
        // Stores the room's password and name for CheckPassword, then opens the panel with an
        // empty entry field.
        current_password = password;
        current_server_name = server_name;
        check_password_input_field.text = string.Empty;
        password_panel.SetActive(true);
    }

    public void FindGame()
    {
        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        for(int i =0; i < rooms.Length; i++)
        {
            // The name must match exactly, and every matching room in the list is handled.
            if (rooms[i].name == find_server_input_field.text)
            {
                //Если комната с паролем
                if (rooms[i].customProperties.ContainsKey("Password"))
                {
                    var server_password = (string)rooms[i].customProperties["Password"];
                    ActivePasswordPanel(server_password, rooms[i].name);
                }
                else
                {
                    PhotonNetwork.JoinRoom(find_server_input_field.text);
                }                
            }            
        }
    }

    public void CheckPassword()
    {
        // Joins only on an exact match with the stored password; otherwise nothing happens.
        if (current_password == check_password_input_field.text)
        {
            PhotonNetwork.JoinRoom(current_server_name);
        }
    }
}
