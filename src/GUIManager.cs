/*
 * Drives the in-game canvas by holding panels, buttons and HUD widgets assigned in the Inspector,
 * and its public methods are wired to UI buttons. Each one either toggles panels or passes the
 * press on to the game, vehicle and weapon managers. GameManager creates this object and fills
 * game_manager, vehicle_manager and player_list, while weapon_manager is set again on every spawn,
 * so methods that read it need a spawned player. SetGuiState hides every mode panel before it
 * enables one, and Pause remembers the mode it replaced so that it can restore it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour {

    #region Field's
    #region Panels
    public GuiSetup gui_setup;
    [Serializable]
    public class GuiSetup
    {
        public GameObject main_panel, main_panel_buttons, general_panel;
        public GameObject[] physic_gun_buttons;
        public GameObject sniper_button, weapons_panel, tool_menu, car_panel, aeroplane_panel, helicopter_panel, space_ship_panel, free_look_panel, pause_panel;
    }
    #endregion
    #region Panel weapon select button
    public WeaponSelect weapon_select;
    [Serializable]
    public class WeaponSelect
    {
        public Image weapon_main_image;
        public Sprite[] weapon_images;
    }
    #endregion
    #region Player list setup
    public PlayersListSetup players_list_setup;
    [Serializable]
    public class PlayersListSetup
    {
        public Transform player_list_panel;
        public Transform root_list;
        public Text room_name;
        public Text players_count;
        public Text props_and_vehicles_count;
    }
    #endregion    
    #region Circle Hp setup
    public Slider hp_slider;
    public Text hp_count_text;
    public Text ray_info_text;
    #endregion
    [HideInInspector]
    public GameManager game_manager;
    [HideInInspector]
    public VehicleManager vehicle_manager;
    [HideInInspector]
    public WeaponManager weapon_manager;
    [HideInInspector]
    public SpisokPidorov player_list;
    /// <summary>
    /// current_gui_state is updated by every SetGuiState call, but last_gui_state is written only
    /// by Pause(true). Unpausing therefore returns to the mode that was active at that moment, and
    /// calling Pause(true) twice in a row stores Pause as the state to return to.
    /// </summary>
    private GuiState current_gui_state, last_gui_state;
    public enum GuiState { Main, Car, Aeroplane, Helicopter, SpaceShip, FreeLook, Pause }
    public GameObject sit_down_button, action_button;
    public GameObject sniper_zoom, main_aim;
    public GameObject chat_button, player_list_button;
    public Image damage_image;
    public Transform chat;
    public GameObject vignat_text_panel;
    #endregion
    void Start () {
	
	}	
    #region Panel weapon and icon
    /// <summary>
    /// All seven mode panels are hidden first, so at most one is visible after the call.
    /// general_panel is not hidden here and is only re-enabled for Main. Any state without its own
    /// case, such as Pause, falls to default and shows pause_panel.
    /// </summary>
    public void SetGuiState(GuiState gui_state)
    {
        current_gui_state = gui_state;
        if (gui_setup.main_panel.activeSelf) gui_setup.main_panel.SetActive(false);
        if (gui_setup.car_panel.activeSelf) gui_setup.car_panel.SetActive(false);
        if (gui_setup.aeroplane_panel.activeSelf) gui_setup.aeroplane_panel.SetActive(false);
        if (gui_setup.helicopter_panel.activeSelf) gui_setup.helicopter_panel.SetActive(false);
        if (gui_setup.free_look_panel.activeSelf) gui_setup.free_look_panel.SetActive(false);
        if (gui_setup.pause_panel.activeSelf) gui_setup.pause_panel.SetActive(false);
        if (gui_setup.space_ship_panel.activeSelf) gui_setup.space_ship_panel.SetActive(false);
        switch (gui_state)
        {
            case GuiState.Main:
                gui_setup.main_panel.SetActive(true);
                gui_setup.general_panel.SetActive(true);
                break;
            case GuiState.Car:
                gui_setup.car_panel.SetActive(true);
                break;
            case GuiState.Aeroplane:
                gui_setup.aeroplane_panel.SetActive(true);
                break;
            case GuiState.Helicopter:
                gui_setup.helicopter_panel.SetActive(true);
                break;
            case GuiState.FreeLook:
                gui_setup.free_look_panel.SetActive(true);
                break;
            case GuiState.SpaceShip:
                gui_setup.space_ship_panel.SetActive(true);
                break;
            default:
                gui_setup.pause_panel.SetActive(true);
                break;
            
        }
    }

    
    /// <summary>
    /// Leaves the Photon room and then loads the menu scene by name, so that scene must be included
    /// in the build.
    /// </summary>
    public void Quit()
    {
        PhotonNetwork.LeaveRoom();
        Application.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Pause(true) hides general_panel and switches to Pause, and Pause(false) shows it again and
    /// restores the remembered mode. For example, Car goes to Pause and then back to Car.
    /// </summary>
    public void Pause(bool active)
    {
        if (active)
        {
            last_gui_state = current_gui_state;
            gui_setup.general_panel.SetActive(false);
            SetGuiState(GuiState.Pause);
        }
        else
        {
            gui_setup.general_panel.SetActive(true);
            SetGuiState(last_gui_state);
        }
    }

    /// <summary>
    /// Each of the three objects is flipped, so the tool menu alternates with the general panel and
    /// the main buttons. While the player is dead the early return fires only when the menu is
    /// hidden, so the menu can be closed but not opened.
    /// </summary>
    public void ActiveToolMenu()
    {
        if (game_manager.player_death && !gui_setup.tool_menu.activeSelf) return;
        gui_setup.general_panel.SetActive(!gui_setup.general_panel.activeSelf);
        gui_setup.main_panel_buttons.SetActive(!gui_setup.main_panel_buttons.activeSelf);
        gui_setup.tool_menu.SetActive(!gui_setup.tool_menu.activeSelf);
    }

    /// <summary>
    /// Closes an open tool menu and restores the two panels that ActiveToolMenu hid; when the menu
    /// is already closed nothing changes.
    /// </summary>
    public void OnPlayerDeath()
    {
        if (gui_setup.tool_menu.activeSelf)
        {
            gui_setup.tool_menu.SetActive(false);
            gui_setup.main_panel_buttons.SetActive(true);
            gui_setup.general_panel.SetActive(true);
        }
    }

    public void SniperZoom()
    {
        weapon_manager.SniperZoom();
        // The overlay is read from weapon_manager.zoom after the manager has toggled it, so the
        // two stay in step.
        sniper_zoom.SetActive(weapon_manager.zoom);
    }

    public void ActiveSniperButton(bool active)
    {
        gui_setup.sniper_button.SetActive(active);
    }

    public void ActiveAim(bool active)
    {
        main_aim.SetActive(active);
    }

    public void ActiveWeaponsPanel()
    {
        // The chat and player-list buttons follow the inverse of the new panel state, so they are
        // hidden while the weapons panel is open. SetWeapon shows them again after a choice.
        gui_setup.weapons_panel.SetActive(!gui_setup.weapons_panel.activeSelf);
        chat_button.SetActive(!gui_setup.weapons_panel.activeSelf);
        player_list_button.SetActive(!gui_setup.weapons_panel.activeSelf);
    }

    public void ActivePlayerListPanel()
    {
        // The list is refreshed before the panel is shown, so it opens with current data; no
        // method here hides the panel.
        player_list.UpdatePlayerList();
        players_list_setup.player_list_panel.gameObject.SetActive(true);
    }
    #endregion
    #region Circle Hp control
    /// <summary>
    /// maxValue is set before value because a Slider clamps value to its current range. With an old
    /// maximum of 100, setting 150 of 200 first would store 100. The text shows the clamped slider
    /// value.
    /// </summary>
    public void SetSliderHpValue(float value, float max_value)
    {
        hp_slider.maxValue = max_value;
        hp_slider.value = value;
        hp_count_text.text = hp_slider.value.ToString();
    }
    #endregion
    #region Weapon control

    public void NextWeapon()
    {
        // weapon_manager is assigned only when a player spawns, so the call is skipped until then.
        if (weapon_manager) weapon_manager.NextWeapon();
    }

    public void SetWeapon(int num)
    {
        if (weapon_manager)
        {
            weapon_manager.SetWeapon(num);
            // num indexes weapon_images, so it must lie within that array or an
            // IndexOutOfRangeException is thrown.
            SetWeaponIcon(num);
        }
        chat_button.SetActive(true);
        player_list_button.SetActive(true);
    }

    public void SetWeaponIcon(int num)
    {
        weapon_select.weapon_main_image.sprite = weapon_select.weapon_images[num];
    }

    public void ActivePhysicGunButtons(bool active)
    {
        for (int i = 0; i < gui_setup.physic_gun_buttons.Length; i++)
        {
            gui_setup.physic_gun_buttons[i].SetActive(active);
        }
    }

    /// <summary>
    /// Both physic gun handlers need weapon_manager and its gravi_gun to be set, because neither
    /// checks for null.
    /// </summary>
    public void PhysicGunFreezeObject()
    {
        weapon_manager.gravi_gun.FreezeObject();
    }

    public void PhysicGunRotateObject()
    {
        // Toggles rotation mode, in which GraviGun turns the held object on two axes from mouse
        // input instead of only yawing it.
        weapon_manager.gravi_gun.SetRotation(!weapon_manager.gravi_gun.rotation);
    }
    #endregion
    #region Vehicle control

    public void SitDown()
    {
        game_manager.SitDownVehicle();
    }

    public void QuitVehicle()
    {
        vehicle_manager.ExitVehicle();
    }
    #endregion

    public void DoAction()
    {
        game_manager.DoAction();
    }

    public void DeleteObject()
    {
        game_manager.RemoveObject();
    }

    public void SpawnObject(string name)
    {
        game_manager.SpawnObjectGui(name);
    }

    /// <summary>
    /// Empty messages are dropped before reaching ChatManager, but a null message is not equal to
    /// string.Empty and is passed on. Through a GUIManager reference this declaration hides the
    /// inherited Component.SendMessage(string).
    /// </summary>
    public void SendMessage(string message)
    {
        if (message != string.Empty)
            ChatManager.Instance.SendMessagePlayer(message);
    }


}
