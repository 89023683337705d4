/*
 * Networked vehicle or seat synced through Photon. The players list holds one Photon player ID per
 * seat, with 0 as an empty seat and index 0 as the driver. Only the view owner edits it; other
 * clients send AddPlayer or RemovePlayer RPCs, and OnPhotonSerializeView replicates the seats, hit
 * points and, for chairs, the skin. A coroutine refreshes the floating nickname labels above each
 * seat twice a second. The owner applies damage, explodes the vehicle locally and by RPC, and
 * destroys it over the network two seconds later; VehicleManager drives entering and leaving.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class PlayerSkin {
    public int id;
    public GameObject model;
    public PlayerSkin(int i, GameObject m)
    {
        id = i;
        model = m;
    }
}
public class Vehicle : Photon.MonoBehaviour {
    /// <summary>
    /// Selects which setup object EnableOrDisableController uses, and whether seated-player models
    /// are shown (Chair only).
    /// </summary>
    public enum TypeVehicle { Car, Aeroplane, Helicopter, SpaceShip, Chair};
    public TypeVehicle type_vehicle;

    /// <summary>
    /// One label spawn point per seat. It needs at least as many entries as players, since
    /// UpdateNickNames indexes both by seat.
    /// </summary>
    public Transform[] nickname_points;
    /// <summary>
    /// Skin id for the chair's seated model. It is set locally on sitting, and for chairs the
    /// owner's value is synced to the others.
    /// </summary>
    public int player_skin;
    public Transform sit_down_point;
    public CarSetup car_setup;
    public AeroplaneSetup aeroplane_setup;
    public HelicopterSetup helicopter_setup;
    public SpaceShipSetup space_ship_setup;
    //Для взрыва
    public GameObject explosion_particle;
    /// <summary>
    /// Upward impulse that the owner applies when the vehicle explodes.
    /// </summary>
    public float explosion_up_force = 5000f;
    /// <summary>
    /// Offset from the vehicle position where the explosion effect spawns.
    /// </summary>
    public Vector3 explosion_position;
    public float current_hp { get; set; }
    public float max_hp;
    /// <summary>
    /// Relative collision speed above which explode_on_collision destroys the vehicle outright.
    /// </summary>
    public float force_for_explode = 40f;
    //Временный костыль
    public bool destroy;
    public bool explode_on_collision;

    private VehicleManager vehicle_manager;
    private Rigidbody rigidbody;
    private GameObject[] nicknames;
    private TextMesh[] nicknames_text;
    /// <summary>
    /// Seat count cached in Awake from the inspector-filled players list; the seat loops use it
    /// rather than the live count.
    /// </summary>
    private int players_count;
    /// <summary>
    /// Photon player ID per seat, or 0 for an empty seat. The size is fixed in the inspector, and
    /// seat 0 is the driver.
    /// </summary>
    public List<int> players = new List<int>();
    public List<PlayerSkin> player_skins = new List<PlayerSkin>();

    void Awake ()
    {
        // Has to run before the nickname coroutine started below reads players_count.
        players_count = players.Count;
        rigidbody = GetComponent<Rigidbody>();
        current_hp = max_hp;

        SetupNickNames();
        StartCoroutine(UpdateNickNames());
    }

    void Start()
    {
        vehicle_manager = VehicleManager.Instance;
    }

    public void EnableOrDisableController(bool active)
    {
        
        // Each type toggles its own components. Turning a car off also sends its controller zero
        // inputs after its input script is disabled.
        switch (type_vehicle)
        {
            case TypeVehicle.Car:
                car_setup.car_audio.StopSound();
                car_setup.car_audio.enabled = active;
                car_setup.car_user_control.enabled = active;
                if (!active)
                {
                    car_setup.car_controller.Move(0f, 0f, 0f, 0f);
                }
                break;

            case TypeVehicle.Aeroplane:
                aeroplane_setup.aeroplane_user_control.enabled = active;
                if (active)
                {
                    aeroplane_setup.aeroplane_audio.StartSound();
                }
                else
                {
                    aeroplane_setup.aeroplane_audio.StopSound();
                    aeroplane_setup.aeroplane_controller.ResetEngine();
                }
                break;

            case TypeVehicle.Helicopter:
                // Helicopter and space ship take a driver flag plus Sit or Exit calls instead of
                // component toggles.
                helicopter_setup.helicopter_controller.isDriver = active;
                if (active)
                {
                    helicopter_setup.helicopter_controller.Sit();
                }
                else
                {
                    helicopter_setup.helicopter_controller.Exit();
                }
                break;

            case TypeVehicle.SpaceShip:
                space_ship_setup.space_ship_controller.isDriver = active;
                if (active)
                {
                    space_ship_setup.space_ship_controller.Sit();
                }
                else
                {
                    space_ship_setup.space_ship_controller.Exit();
                }
                break;
            // Chairs have no controls to toggle.
            case TypeVehicle.Chair:
                break;
        }
    }

    //Создание текст мешей для ников игроков, которые сидят на сидениях
    private void SetupNickNames()
    {
        // Nickname prefab loaded from Resources; one instance is spawned per seat point and
        // parented to it so it follows the vehicle.
        GameObject nick_prefab = Resources.Load<GameObject>("Nickname");
        //Создание
        nicknames = new GameObject[nickname_points.Length];
        nicknames_text = new TextMesh[nickname_points.Length];
        for(int i = 0;i < nickname_points.Length;i++)
        {
            var new_nick = Instantiate(nick_prefab, nickname_points[i].position, Quaternion.identity) as GameObject;
            new_nick.transform.parent = nickname_points[i];
            nicknames[i] = new_nick;
            nicknames_text[i] = nicknames[i].GetComponentInChildren<TextMesh>();
        }
    }

    //Обновление
    private IEnumerator UpdateNickNames()
    {
        // Runs for the object's lifetime, refreshing every 0.5 s, so a label can lag a seat change
        // by up to half a second.
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < players_count; i++)
            {
                // Empty seat: hide and clear its label; on a chair this also hides the seated
                // model.
                if (players[i] == 0)
                {
                    if (nicknames[i].activeSelf)
                    {
                        nicknames[i].SetActive(false);
                    }
                    nicknames_text[i].text = string.Empty;
                    if(type_vehicle == TypeVehicle.Chair)
                    {
                        DisableVisualPlayer();
                    }
                }
                else
                {
                    // Looks up the seated ID among the connected players to show that player's
                    // name; an ID with no match leaves the label unchanged.
                    for (int v = 0; v < PhotonNetwork.playerList.Length; v++)
                    {
                        if (PhotonNetwork.playerList[v].ID == players[i])
                        {
                            if (!nicknames[i].activeSelf)
                            {
                                nicknames[i].SetActive(true);
                            }
                            nicknames_text[i].text = PhotonNetwork.playerList[v].name;

                            if (type_vehicle == TypeVehicle.Chair)
                            {
                                // Called on every refresh while the seat is occupied; a cached
                                // model only gets reactivated, so repeat calls spawn nothing new.
                                SetupVisualPlayer();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the model for player_skin at sit_down_point. A cached PlayerSkin with that id is
    /// reactivated; otherwise the prefab under Players/&lt;id&gt; is spawned, parented and cached.
    /// For example, with skin 3 cached and player_skin 5, Players/5 is spawned and the cache
    /// becomes 3 and 5.
    /// </summary>
    public void SetupVisualPlayer()
    {
        bool skin_found = false;
        if (player_skins.Count >= 1)
        {
            for (int i = 0; i < player_skins.Count; i++)
            {
                if (player_skins[i].id == player_skin)
                {
                    if(!player_skins[i].model.activeSelf)
                    {
                        player_skins[i].model.SetActive(true);
                    }
                    skin_found = true;
                    break;
                }
            }
            if (!skin_found)
            {
                var skin_player = Instantiate(Resources.Load<GameObject>("Players/" + player_skin), sit_down_point.position, sit_down_point.rotation) as GameObject;
                skin_player.transform.SetParent(sit_down_point);
                player_skins.Add(new PlayerSkin(player_skin, skin_player)); 
            }
        }
        else
        {
            var skin_player = Instantiate(Resources.Load<GameObject>("Players/" + player_skin), sit_down_point.position, sit_down_point.rotation) as GameObject;
            skin_player.transform.SetParent(sit_down_point);
            player_skins.Add(new PlayerSkin(player_skin, skin_player));
            Debug.Log("Заспавнил");
        }
        // DisableVisualPlayer may have deactivated the seat point, which hides any model under it.
        if(!sit_down_point.gameObject.activeSelf)
        {
            sit_down_point.gameObject.SetActive(true);
        }

    }

    void DisableVisualPlayer()
    {
        // Guarded by the seat point's state, so the repeated calls from the nickname loop do
        // nothing after the first.
        if (sit_down_point.gameObject.activeSelf)
        {
            sit_down_point.gameObject.SetActive(false);
            for (int i = 0; i < player_skins.Count; i++)
            {
                player_skins[i].model.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stops the controls if the local player is driving, then frees that player's seat. The owner
    /// edits players directly; any other client sends the RPC to all clients, where only the
    /// owner's copy acts.
    /// </summary>
    public void ExitVehicle()
    {
        int player_id = PhotonNetwork.player.ID;
        if (IsDriver())
        {
            EnableOrDisableController(false);
        }
        if (photonView.isMine)
        {
            RemovePlayer(player_id);
            if (type_vehicle == TypeVehicle.Chair)
            {
                DisableVisualPlayer();
            }
        }
        else
        {
            photonView.RPC("RemovePlayer", PhotonTargets.All, player_id);
        }
    }

    /// <summary>
    /// Compares seat 0, the driver's seat, with the local player's ID.
    /// </summary>
    public bool IsDriver()
    {
        if (players[0] == PhotonNetwork.player.ID)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when seat 0 is empty.
    /// </summary>
    public bool CanSitOnDriverPlace()
    {
        if (players[0] == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// In a private building room, chairs owned by someone else are refused with a chat notice
    /// naming the owner. Otherwise the result is true if any seat holds 0, e.g. 7,0 gives true and
    /// 7,9 gives false.
    /// </summary>
    public bool CanSit()
    {
        if(type_vehicle == TypeVehicle.Chair)
        {
            if (!photonView.isMine && RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Private)
            {
                ChatManager.Instance.PostMessagePrivateProp(photonView.owner.NickName);
                return false;
            }
        }
        
        int i = 0;
        for (i = 0; i < players_count; i++)
        {
            if (players[i] == 0)
            {
                break;
            }
        }
        if (i == players_count)
        {
            return false;
        }
        return true;
    }

    public bool PlayersInVehicle()
    {
        for (int i = 0; i < players_count; i++)
        {
            if(players[i] != 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only the owner subtracts hit points; the others get the new value through
    /// OnPhotonSerializeView. Reaching 0 explodes the vehicle locally and on the other clients just
    /// once, guarded by destroy. The HP slider updates for the local player if they are seated
    /// here.
    /// </summary>
    [PunRPC]
	public void TakeDamage (float damage) {
	    if(photonView.isMine)
        {
            current_hp -= damage;
            if (current_hp <= 0 && !destroy)
            {
                VehicleExplode();
                photonView.RPC("VehicleExplode", PhotonTargets.Others);
            }
        }
        if (vehicle_manager.PlayerInVehicle(this))
        {
            vehicle_manager.gui_manager.SetSliderHpValue(current_hp, max_hp);
        }
    }

    [PunRPC]
    void VehicleExplode()
    {
        destroy = true;
        var explosion = Instantiate(explosion_particle, transform.position + explosion_position, Quaternion.identity) as GameObject;
        explosion.transform.SetParent(transform);
        if (photonView.isMine)
        {
            rigidbody.AddForce(Vector3.up * explosion_up_force, ForceMode.Impulse);
        }
        if (vehicle_manager.PlayerInVehicle(this))
        {
            if (photonView.isMine)
            {
                EnableOrDisableController(false);
            }
            vehicle_manager.StartCoroutine("DeathInVehicle", 2.0f);
        }
        if (photonView.isMine)
        {
            // Invoke by name calls the Destroy method below, not Object.Destroy.
            Invoke("Destroy", 2f); 
        }
    }

    void Destroy()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// Writer and reader follow the same order: each seat ID, then the HP, then the skin for chairs
    /// only.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if(stream.isWriting)
        {
            foreach(var v in players)
            {
                stream.SendNext(v);
            }
            stream.SendNext(current_hp);
            if(type_vehicle == TypeVehicle.Chair)
            {
                stream.SendNext(player_skin);
            }
        }
        else
        {
            for (int i = 0; i < players_count; i++)
            {
                // Each ID is read even when it goes unused, so the stream position stays in step
                // with what was written.
                int p = (int)stream.ReceiveNext();
                if (!photonView.isMine)
                {
                    players[i] = p;
                }
            }
            current_hp = (float)stream.ReceiveNext();
            if (type_vehicle == TypeVehicle.Chair && !photonView.isMine)
            {
                player_skin = (int)stream.ReceiveNext();
            }
        }
    }

    /// <summary>
    /// Owner only: clears the first seat holding this ID; an ID that is not seated changes nothing.
    /// </summary>
    [PunRPC]
    public void RemovePlayer(int id)
    {
        if (photonView.isMine)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] == id)
                {
                    players[i] = 0;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Owner only: puts the ID in the first empty seat, so it lands in seat 0 when the driver place
    /// is free; with every seat full the ID is dropped.
    /// </summary>
    [PunRPC]
    public void AddPlayer(int id)
    {
        if (photonView.isMine)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i] == 0)
                {
                    players[i] = id;
                    break;
                }
            }
        }

    }

    //Если игрок, который сидит в машине, отключится, то убираем его из транспортного средства
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Only the owner frees the seat; the change reaches the other clients through
        // serialization.
        if (photonView.isMine)
        {
            RemovePlayer(otherPlayer.ID);
        }
    }

    /// <summary>
    /// When explode_on_collision is set, an owner hit faster than force_for_explode deals all
    /// remaining HP. When the driver hits a Player-tagged object faster than 10, that player takes
    /// 5 times the relative speed on all clients (a speed of 12 gives 60), unless PvP is off.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (explode_on_collision && photonView.isMine)
        {
            if (collision.relativeVelocity.magnitude > force_for_explode)
            {
                TakeDamage(current_hp);
            }
        }
        if (IsDriver() && collision.transform.tag == "Player")
        {
            if (collision.relativeVelocity.magnitude > 10f)
            {
                if (!RoomProperties.GetPvP())
                {
                    ChatManager.Instance.PostWarning(Localization.Instance.GetWord("NoPvP"));
                    return;
                }
                var player = collision.transform.GetComponent<PhotonView>();
                // Passes positionally the damage, the push from GlobalCommand.PlayerRepulsion, a
                // fixed 500 and a zero vector.
                player.RPC("TakeDamagePlayer", PhotonTargets.All, collision.relativeVelocity.magnitude*5f, GlobalCommand.PlayerRepulsion(collision.transform.position, transform.position),500f, Vector3.zero);
            }
        }
    }

    void OnDisable()
    {
        // If the vehicle is disabled while the local player sits in it without an explosion, the
        // player is ejected 2 units to the right and 2 up.
        if (!destroy && vehicle_manager.PlayerInVehicle(this))
        {
            var exit_position = transform.position + transform.right*2f + Vector3.up *2f;
            vehicle_manager.ExtraExit(exit_position);
        }
    }
}
