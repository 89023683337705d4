/*
 * Runs the local player's session in a Photon room. Awake creates the GUI and cross-links it with
 * the vehicle, chat and player-list components on this object, and Start spawns the networked
 * player. UI actions arrive through GUIManager and become raycasts from the player's camera that
 * remove objects, enter vehicles, trigger mechanisms or spawn objects. Spawning respects per-room
 * prop and vehicle limits kept in RoomProperties. In Building_Free mode the master client creates
 * scene objects on request, and in other modes each client instantiates its own.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameManager : Photon.MonoBehaviour {
    #region Field's 

    public Transform spawn_point;
    public Transform scene_camera;
    public GameObject player;
    public GameObject player_gui;
    /// <summary>
    /// Carries hp and weapon from DestroyPlayerWithSaveData to a later SpawnPlayer call with
    /// player_old_data set to true.
    /// </summary>
    private class PlayerState
    {
        public float hp;
        public int weapon;
    }
    private PlayerState player_state = new PlayerState();

    private VehicleManager  vehicle_manager;
    private GUIManager gui_manager;
    private ChatManager chat_manager;
    private SpisokPidorov player_list;
    [HideInInspector]
    public PlayerManager player_manager;
    /// <summary>
    /// Set for 0.4 seconds by SpawnObjectTimer, during which SpawnObject calls return at once.
    /// </summary>
    private bool spawn_process;
    /// <summary>
    /// Set by OnPlayerDeath and cleared by SpawnPlayer; GUIManager reads it to stop the tool menu
    /// from opening.
    /// </summary>
    public bool player_death;
    public int number_player_test;
    public int player_skin = 0;

    #endregion 
    #region Unity messages

    /// <summary>
    /// GetComponent expects VehicleManager, ChatManager and the player list on this same
    /// GameObject. SetupGui runs here, so gui_manager exists before Start calls SpawnPlayer, which
    /// uses it at once.
    /// </summary>
    void Awake()
    {
        vehicle_manager = GetComponent<VehicleManager>();
        chat_manager = GetComponent<ChatManager>();
        player_list = GetComponent<SpisokPidorov>();
        SetupGui();
    }

	void Start () {
        scene_camera.gameObject.SetActive(false);
        SpawnPlayer(spawn_point.position, spawn_point.rotation, false);
	}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.X))
        {
           Debug.Log("Current prop: " + RoomProperties.GetPropsCount() + " Max props: " + RoomProperties.GetMaxProps());
            Debug.Log("Current vehicles: " + RoomProperties.GetVehiclesCount() + " Max vehicles: " + RoomProperties.GetMaxVehicles());
        }
    }

    void OnDisconnectedFromPhoton()
    {
        Application.LoadLevel("MainMenu");
    }

    #endregion
    #region Gui

    void SetupGui()
    {
        // The cast uses 'as', so a prefab without GUIManager leaves gui_manager null and the
        // wiring below throws.
        GameObject g = Instantiate(player_gui, Vector3.zero, Quaternion.identity) as GameObject;
        gui_manager = g.GetComponent<GUIManager>();
        gui_manager.game_manager = this;
        gui_manager.vehicle_manager = vehicle_manager;
        chat_manager.gui_manager = gui_manager;
        vehicle_manager.gui_manager = gui_manager;
        gui_manager.player_list = player_list;
        player_list.gui_manager = gui_manager;
    }

    #endregion  
    #region Death and respawn
    public void OnPlayerDeath()
    {
        gui_manager.OnPlayerDeath();
        player_death = true;
    }

    public void Death()
    {
        // Respawns at the spawn point with identity rotation and no saved state, unlike Start,
        // which uses spawn_point.rotation.
        SpawnPlayer(spawn_point.position, Quaternion.identity, false);
    }

    public void DestroyPlayerWithSaveData()
    {
        // hp and the current weapon are copied before PhotonNetwork.Destroy removes the player;
        // SpawnPlayer with player_old_data true restores them.
        player_state.hp = player.GetComponent<PlayerManager>().hp;
        player_state.weapon = player.GetComponent<WeaponManager>().current_local_weapon;
        PhotonNetwork.Destroy(player);
    }
    #endregion  
    #region Player controller
    /// <summary>
    /// Resets the GUI to Main, reads the skin index and instantiates the "CarlNew" prefab over the
    /// network with the skin as instantiation data. It then wires the managers, and
    /// gui_manager.weapon_manager is replaced with the new player's.
    /// </summary>
    public void SpawnPlayer(Vector3 position, Quaternion rotation, bool player_old_data)
    {
        gui_manager.SetGuiState(GUIManager.GuiState.Main);

        player_skin = ObscuredPrefs.GetInt("CharacterNumber");
        player = PhotonNetwork.Instantiate("CarlNew", position, rotation, 0, new object[] { player_skin });
        player_manager = player.GetComponent<PlayerManager>();
        player_manager.game_manager = this;
        player_manager.vehicle_manager = vehicle_manager;
        player_manager.gui_manager = gui_manager;
        gui_manager.weapon_manager = player.GetComponent<WeaponManager>();
        // Saved values are applied only on request, and the saved weapon goes into
        // previous_weapon, not the current weapon.
        if (player_old_data)
        {
            player_manager.hp = player_state.hp;
            player.GetComponent<WeaponManager>().previous_weapon = player_state.weapon;
        }
        player_death = false;
    }

    /// <summary>
    /// Casts 10 units along the player's camera. Each hit with a Prop, Vehicle or Mechanism tag is
    /// cast to Prop without a null check, so such objects need a Prop component.
    /// </summary>
    public void RemoveObject()
    {
        if (player == null) return;
        Ray ray = new Ray(player_manager.camera.position, player_manager.camera.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10f))
        {
            string tag = hit.transform.tag;
            if (tag == "Prop" || tag == "Vehicle" || tag == "Mechanism")
            {
                Prop prop = hit.transform.GetComponent<Prop>();
                if (tag == "Vehicle")
                {
                    Vehicle vehicle = hit.transform.GetComponent<Vehicle>();
                    // An occupied vehicle can be removed only in Building_Private mode.
                    if (vehicle.PlayersInVehicle() && RoomProperties.GetGameMode() != RoomProperties.GameMode.Building_Private) return;
                }
                // In Building_Free mode, another player's object is sent a "Remove" RPC to the
                // other clients. In other modes, only the caller's own objects are destroyed, and
                // otherwise a chat message names the owner.
                if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
                {
                    if (prop.photonView.isMine) PhotonNetwork.Destroy(hit.transform.gameObject);
                    else prop.photonView.RPC("Remove", PhotonTargets.Others);
                }
                else
                    if (prop.photonView.isMine) PhotonNetwork.Destroy(hit.transform.gameObject);
                    else ChatManager.Instance.PostMessagePrivateProp(prop.photonView.owner.NickName);
            }
        }
    }

    public void SitDownVehicle()
    {
        if (player == null) return;
        Ray ray = new Ray(player_manager.camera.position, player_manager.camera.forward);
        RaycastHit hit;

        // The vehicle reach is 8 units, shorter than the 10 used for removal.
        if (Physics.Raycast(ray, out hit, 8f))
        {
            if (hit.transform.tag == "Vehicle")
            {
                vehicle_manager.SitDownVehicle(hit.transform.GetComponent<Vehicle>());
            }
        }
    }

    #region Spawn object 

    /// <summary>
    /// The throttle check comes first, then the 0.4 s timer and the limit toast, and only then the
    /// actual spawn. The toast only warns, while the limit itself is checked again in the branches
    /// below.
    /// </summary>
    public void SpawnObject(string name, Vector3 position)
    {
        if (spawn_process) return;

        StartCoroutine(SpawnObjectTimer());
        MessageMaxObjects(name);

        if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
        {
            // In Building_Free mode the master client checks the limits and creates the object,
            // whether it is called directly or by RPC.
            if (PhotonNetwork.isMasterClient) SpawnObjectMaster(name, position);           
            else photonView.RPC("SpawnObjectMaster", PhotonTargets.MasterClient, name, position);            
        }
        else
        {
            // Names starting with "Prop" count toward the prop limit, and any other name counts
            // toward vehicles, so "PropBox" counts as a prop and "Car1" as a vehicle. A name
            // shorter than four characters throws.
            if (name[0] == 'P' && name[1] == 'r' && name[2] == 'o' && name[3] == 'p')
            {
                if (RoomProperties.GetPropsCount() >= RoomProperties.GetMaxProps()) return;
                RoomProperties.AddPropsCount(1);
            }
            else
            {
                if (RoomProperties.GetVehiclesCount() >= RoomProperties.GetMaxVehicles()) return;
                RoomProperties.AddVehiclesCount(1);
            }             
            // In other modes the object is created here, owned by this client.
            PhotonNetwork.Instantiate(name, position, Quaternion.identity, 0);
        }
    }

    /// <summary>
    /// Uses the same prefix test as SpawnObject and only shows a localized toast when the matching
    /// limit is already reached.
    /// </summary>
    private void MessageMaxObjects(string name)
    {
        if (name[0] == 'P' && name[1] == 'r' && name[2] == 'o' && name[3] == 'p')
        {
            if (RoomProperties.GetPropsCount() >= RoomProperties.GetMaxProps()) GlobalCommand.ShowMessageToast(Localization.Instance.GetWord("MaxPropsMessage"));
        }
        else if (RoomProperties.GetVehiclesCount() >= RoomProperties.GetMaxVehicles()) GlobalCommand.ShowMessageToast(Localization.Instance.GetWord("MaxVehiclesMessage"));
    }

    private IEnumerator SpawnObjectTimer()
    {
        spawn_process = true;
        yield return new WaitForSeconds(0.4f);
        spawn_process = false;
    }

    /// <summary>
    /// Scene objects created with InstantiateSceneObject belong to the room rather than to the
    /// requesting player.
    /// </summary>
    [PunRPC]
    private void SpawnObjectMaster(string name, Vector3 position)
    {
        if (name[0] == 'P' && name[1] == 'r' && name[2] == 'o' && name[3] == 'p')
        {
            if (RoomProperties.GetPropsCount() >= RoomProperties.GetMaxProps()) return;
            RoomProperties.AddPropsCount(1);
        }
        else
        {
            if (RoomProperties.GetVehiclesCount() >= RoomProperties.GetMaxVehicles()) return;
            RoomProperties.AddVehiclesCount(1);
        }  
        PhotonNetwork.InstantiateSceneObject(name, position, Quaternion.identity, 0, null);
    }

    /// <summary>
    /// Places the object 4 units ahead of the player, so a spawned player is required.
    /// </summary>
    public void SpawnObjectGui(string name)
    {
        SpawnObject(name, player.transform.position + player.transform.forward * 4f);
    }
    #endregion

    /// <summary>
    /// Casts 8 units and acts only on Mechanism-tagged hits, which must carry a Mechanism
    /// component.
    /// </summary>
    public void DoAction()
    {
        if (player == null) return;
        Ray ray = new Ray(player_manager.camera.position, player_manager.camera.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 8f))
        {
            if (hit.transform.tag == "Mechanism")
            {
                hit.transform.GetComponent<Mechanism>().DoAction();
            }
        }
    }
    #endregion

    /// <summary>
    /// When the master client's app pauses while others are present, the master role moves to a
    /// random other player. Random.Range with ints excludes the upper bound, so 3 others give an
    /// index from 0 to 2.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (PhotonNetwork.isMasterClient && pauseStatus && PhotonNetwork.otherPlayers.Length > 0)
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.otherPlayers[Random.Range(0, PhotonNetwork.otherPlayers.Length)]);
        }
    }
  

}
