/*
 * Handles the local player's side of vehicle use, reached through a static Instance set in Awake.
 * SitDownVehicle checks that a seat is available and runs a coroutine that takes a seat, switches
 * the GUI, replaces the player avatar and turns on the camera for the vehicle type. In free
 * building mode it first claims ownership when the driver seat is free. ExitVehicle, ExtraExit and
 * DeathInVehicle undo this by leaving the seat, respawning the avatar or reporting death, and
 * switching every vehicle camera off. cur_vehicle and player_in_car hold the single current seat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//По сути должен предоставлять интерфейс для взаимодействия игрока с транспортными средствами
public class VehicleManager : Photon.MonoBehaviour {

    /// <summary>
    /// Vehicle reads this in its Start.
    /// </summary>
    public static VehicleManager Instance { get; private set; }

    public RCCCarCamera car_camera;
    public CarCamera aeroplane_camera;
    public FreeLookCamera free_look_camera;
    public FollowTargetCamera helicopter_camera;
    public SpaceShipCamera space_ship_camera;
    [HideInInspector]
    public GUIManager gui_manager;

    public bool player_in_car;
    private Vehicle cur_vehicle;

    /// <summary>
    /// Blocks a second sit-down while the coroutine is still waiting for ownership.
    /// </summary>
    private bool sit_down_process;

    private GameManager game_manager;

    void Awake()
    {
        Instance = this;
        game_manager = GetComponent<GameManager>();
    }

    void Update()
    {
        //Debug
        if(Input.GetKeyDown(KeyCode.F))
        {
            ExitVehicle();
        }
    }

    public void SitDownVehicle(Vehicle vehicle)
    {
        var prop = vehicle.gameObject.GetComponent<Prop>();
        // Refused if the prop is held, no seat is free, the vehicle has exploded, or a sit is
        // already in progress; the vehicle needs a Prop component.
        if(prop.take || !vehicle.CanSit() || vehicle.destroy || sit_down_process)
        {
            return;
        }
        StartCoroutine(SitDownVehicleCoroutine(vehicle));
    }

    IEnumerator SitDownVehicleCoroutine(Vehicle vehicle)
    {
        sit_down_process = true;
        int id = PhotonNetwork.player.ID;
        if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
        {
            //Это значит, что пилота ещё нет, то, чтобы зафризить машину - игрок захватывает её, является пилотом и только потом может выйти/отдать управление из машины
            if (vehicle.CanSitOnDriverPlace())
            {
                // Requests ownership and polls each frame for about 1.5 s; if ownership never
                // arrives, the sit is abandoned.
                if (!vehicle.photonView.isMine)
                {
                    float timer = 0f;
                    vehicle.photonView.RequestOwnership();
                    while (!vehicle.photonView.isMine && timer <= 1.5f)
                    {
                        timer += Time.deltaTime;
                        yield return null;
                    }
                    if (!vehicle.photonView.isMine)
                    {
                        sit_down_process = false;
                        cur_vehicle = null;
                        yield break;
                    }
                }
                // Now the owner, so the seat is written directly; the first empty seat is seat 0,
                // which makes this player the driver.
                vehicle.AddPlayer(id);
            }
            else
            {
                // The driver seat is taken: ask all clients, where only the owner fills a seat.
                vehicle.photonView.RPC("AddPlayer", PhotonTargets.All, id);
            }
        }
        else
        {
            if(vehicle.photonView.isMine)
            {
                vehicle.AddPlayer(id);
            }
            else
            {
                vehicle.photonView.RPC("AddPlayer", PhotonTargets.All, id);
            }
        }

        // A player seated by RPC is not yet in the local players list, so the checks below treat
        // them as a passenger.
        cur_vehicle = vehicle;
        gui_manager.SetSliderHpValue(cur_vehicle.current_hp, cur_vehicle.max_hp);
        if (cur_vehicle.IsDriver())
        {
            switch (cur_vehicle.type_vehicle)
            {
                case Vehicle.TypeVehicle.Car:
                    gui_manager.SetGuiState(GUIManager.GuiState.Car);
                    break;
                case Vehicle.TypeVehicle.Aeroplane:
                    gui_manager.SetGuiState(GUIManager.GuiState.Aeroplane);
                    break;
                case Vehicle.TypeVehicle.Helicopter:
                    gui_manager.SetGuiState(GUIManager.GuiState.Helicopter);
                    break;
                case Vehicle.TypeVehicle.SpaceShip:
                    gui_manager.SetGuiState(GUIManager.GuiState.SpaceShip);
                    break;
                case Vehicle.TypeVehicle.Chair:
                    gui_manager.SetGuiState(GUIManager.GuiState.FreeLook);
                    break;
            }
        }
        else
        {
            gui_manager.SetGuiState(GUIManager.GuiState.FreeLook);
        }
        if (cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Chair)
        {
            // Chairs show the player's own skin model in the seat.
            cur_vehicle.player_skin = game_manager.player_skin;
            cur_vehicle.SetupVisualPlayer();
        }
        player_in_car = true;
        // Removes the walking avatar while seated; SpawnPlayer recreates it on exit.
        game_manager.DestroyPlayerWithSaveData();
        EnableVehicleCamera(cur_vehicle);
        cur_vehicle.EnableOrDisableController(cur_vehicle.IsDriver());
        sit_down_process = false;
    }

    public void ExitVehicle()
    {
        // Ignored when not seated or when the vehicle has exploded; in that case DeathInVehicle
        // resets the state.
        if (!player_in_car || cur_vehicle == null)
        {
            return;
        }
        if(cur_vehicle.destroy)
        {
            return;
        }
        player_in_car = false;
        cur_vehicle.ExitVehicle();
        //Спавн игрока при выходе
        game_manager.SpawnPlayer(cur_vehicle.transform.position + cur_vehicle.transform.right*2f + Vector3.up*2f , Quaternion.Euler(0,cur_vehicle.transform.eulerAngles.y,0), true);
        SwitchOffCameras();
        cur_vehicle = null;
    }

    /// <summary>
    /// Exits to a given position without the destroyed check; Vehicle.OnDisable calls it while
    /// cur_vehicle is still set.
    /// </summary>
    public void ExtraExit(Vector3 exit_position)
    {
        player_in_car = false;
        cur_vehicle.ExitVehicle();
        game_manager.SpawnPlayer(exit_position, Quaternion.Euler(0, cur_vehicle.transform.eulerAngles.y, 0), true);
        SwitchOffCameras();
        cur_vehicle = null;
    }

    /// <summary>
    /// Picks the camera from the vehicle's CameraConfig: drivers get their type's camera, while
    /// chair occupants and passengers get the free-look camera. The checks read cur_vehicle, so
    /// vehicle is expected to be the current one.
    /// </summary>
    public void EnableVehicleCamera(Vehicle vehicle)
    {
        CameraConfig config = vehicle.gameObject.GetComponent<CameraConfig>();
        if (cur_vehicle.IsDriver())
        {
            if (cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Car)//Для машины
            {
                car_camera.distance = config.car_config.distance;
                car_camera.height = config.car_config.height;
                car_camera.SetTarget(vehicle.transform);
                car_camera.gameObject.SetActive(true);
            }
            else if (cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Aeroplane)
            {
                aeroplane_camera.SetConfig(config.aeroplane_config.distance, config.aeroplane_config.height);
                aeroplane_camera.SetTarget(vehicle.transform);
                aeroplane_camera.gameObject.SetActive(true);
            }
            else if (cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Helicopter)
            {
                helicopter_camera.SetTarget(vehicle.transform);
                helicopter_camera.gameObject.SetActive(true);
            }
            else if (cur_vehicle.type_vehicle == Vehicle.TypeVehicle.SpaceShip)
            {
                space_ship_camera.SetTarget(vehicle.transform);
                space_ship_camera.gameObject.SetActive(true);
            }
            else if (cur_vehicle.type_vehicle == Vehicle.TypeVehicle.Chair)
            {
                free_look_camera.SetConfig(config.free_look_config.pivot, config.free_look_config.distance);
                free_look_camera.SetTarget(vehicle.transform);
                free_look_camera.gameObject.SetActive(true);
            }
        }
        else //Для пассажиров
        {
            free_look_camera.SetConfig(config.free_look_config.pivot, config.free_look_config.distance);
            free_look_camera.SetTarget(vehicle.transform);
            free_look_camera.gameObject.SetActive(true);
        }
    }

    public void SwitchOffCameras()
    {
        car_camera.gameObject.SetActive(false);
        aeroplane_camera.gameObject.SetActive(false);
        free_look_camera.gameObject.SetActive(false);
        helicopter_camera.gameObject.SetActive(false);
        space_ship_camera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reference check against the local player's current vehicle.
    /// </summary>
    public bool PlayerInVehicle(Vehicle vehicle)
    {
        if(vehicle == cur_vehicle)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Started by name from Vehicle.VehicleExplode. After the delay it clears the seat state and
    /// passes death handling to the GUI and the game manager.
    /// </summary>
    public IEnumerator DeathInVehicle(float time)
    {
        yield return new WaitForSeconds(time);
        gui_manager.OnPlayerDeath();
        SwitchOffCameras();
        player_in_car = false;
        cur_vehicle = null;
        game_manager.Death();
    }
}
