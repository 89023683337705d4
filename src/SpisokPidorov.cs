/*
 * Fills the in-room player list UI and handles kicking a player and handing over the host role
 * through RPCs. UpdatePlayerList writes the room name, the player count and the prop and vehicle
 * counts, then makes one button per entry in PhotonNetwork.playerList. Vignat and HostChange send
 * a player name to the other clients. A receiver acts only if the name is its own and the sender
 * is the master client. A kicked client shows a panel, waits one second, leaves the room and loads
 * the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpisokPidorov : Photon.MonoBehaviour
{
    public GameObject player_button;
    [HideInInspector]
    public GUIManager gui_manager;

    private List<GameObject> player_list_buttons = new List<GameObject>();

    void Start()
    {
    }

    public void UpdatePlayerList()
    {
        gui_manager.players_list_setup.room_name.text = PhotonNetwork.room.name;
        gui_manager.players_list_setup.players_count.text = PhotonNetwork.room.playerCount + "/" + PhotonNetwork.room.maxPlayers;
        gui_manager.players_list_setup.props_and_vehicles_count.text = "Props: " + RoomProperties.GetPropsCount() + " /" + RoomProperties.GetMaxProps() + "\nVehicles: " + RoomProperties.GetVehiclesCount() + "/" + RoomProperties.GetMaxVehicles();

        foreach(GameObject g in player_list_buttons)
        {
            // Buttons from the previous build are destroyed before the new ones are made.
            if (g != null) Destroy(g);
        }

        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            GameObject instantiate = Instantiate(player_button);
            player_list_buttons.Add(instantiate);
            instantiate.transform.SetParent(gui_manager.players_list_setup.root_list);
            instantiate.transform.localScale = Vector3.one;
            instantiate.transform.localPosition = Vector3.zero;

            // Each button gets the player's name, the master flag and this component to route its
            // actions.
            instantiate.GetComponent<PlayerListButton>().Setup(player.name, player.isMasterClient, this);
        }
    }

    void Update()
    {
    }

    public void Vignat(string player_name)
    {
        // Sending is allowed for the master client or when smuh is set. The receiver still checks
        // that the sender is master.
        if(PhotonNetwork.isMasterClient || ChatManager.Instance.smuh)
            photonView.RPC("VignatPidora", PhotonTargets.Others, player_name);
    }

    public void HostChange(string player_name)
    {
        if (PhotonNetwork.isMasterClient || ChatManager.Instance.smuh)
        {
            photonView.RPC("ChangeGlavnuy", PhotonTargets.Others, player_name);
            // The list is rebuilt one second later rather than at once, after the RPC has been
            // sent.
            Invoke("UpdatePlayerList", 1f);
        }
    }

    [PunRPC]
    void VignatPidora(string player_name, PhotonMessageInfo info)
    {
        // Both the target name and a master-client sender are required before the kick starts.
        if(PhotonNetwork.playerName == player_name && info.sender.isMasterClient)
        {
            StartCoroutine(NachatVigonatPidora());
        }
    }

    [PunRPC]
    void ChangeGlavnuy(string player_name, PhotonMessageInfo info)
    {
        if (PhotonNetwork.playerName == player_name && info.sender.isMasterClient)
        {
            // The target makes itself the master client.
            PhotonNetwork.SetMasterClient(PhotonNetwork.player);
        }
    }

    IEnumerator NachatVigonatPidora()
    {
        // A client with smuh set ignores the kick.
        if (ChatManager.Instance.smuh)
            yield break;
        gui_manager.vignat_text_panel.SetActive(true);
        yield return new WaitForSeconds(1f);
        PhotonNetwork.LeaveRoom();
        Application.LoadLevel("MainMenu");
    }
}
