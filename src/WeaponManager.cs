/*
 * Runs only on the owning client. It tracks the selected slot, fires at a limited rate while Fire
 * is held, and tells the other clients which slot is active so SkinManager can show it there. Slot
 * 0 fires nothing here. Other slots either send ShootRocket to all clients or raycast from the
 * camera and send a damage RPC chosen by the hit object's tag. Start must run before SetWeapon,
 * because SetWeapon uses the GUIManager and the normal field of view that Start fetches.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The player's seven weapon slots. Slot 0 is the physics gun, which fires itself. Hitscan
/// slots hit what the camera looks at; launcher slots fire their rocket on every client.
/// </summary>
public class WeaponManager : Photon.MonoBehaviour
{
    #region Field's

    [System.Serializable]
    public class WeaponSetup
    {
        public GameObject model;
        public float damage;
        public float fire_rate = 0.3f;
        public float distance = 300f;
        /// <summary>
        /// The prefab a launcher fires; empty for a hitscan weapon.
        /// </summary>
        public string rocket = string.Empty;
    }

    /// <summary>
    /// Indexed by slot. SetWeapon touches every entry's model, so each entry needs one, and
    /// NextWeapon wraps with Length.
    /// </summary>
    public WeaponSetup[] weapons = new WeaponSetup[7];
    public GraviGun gravi_gun;
    public RootWeapon root_weapon;
    public Camera player_camera;
    public Transform shoot_point;
    public int sniper_weapon = 4;
    public float zoom_field_of_view = 20f;
    public float repulsion_force_player = 5f;

    [HideInInspector]
    public int current_local_weapon;
    [HideInInspector]
    public int previous_weapon;
    [HideInInspector]
    public bool zoom;

    private GUIManager gui_manager;
    private float normal_field_of_view;
    /// <summary>
    /// The earliest Time.time at which Fire may shoot again.
    /// </summary>
    private float next_shot;
    private bool death;

    #endregion
    #region Unity messages

    void Start()
    {
        // Remote copies are disabled, so their Update never reads this client's input or fires.
        if (!photonView.isMine)
        {
            enabled = false;
            return;
        }
        gui_manager = GetComponent<PlayerManager>().gui_manager;
        normal_field_of_view = player_camera.fieldOfView;
        current_local_weapon = -1;
        SetWeapon(previous_weapon);
    }

    void Update()
    {
        // Neither slot 0 nor -1 has anything to fire here.
        if (death || current_local_weapon <= 0) return;
        if (CrossPlatformInputManager.GetButton("Fire") && Time.time >= next_shot)
        {
            // Example: with fire_rate 0.3 at Time.time 10, the next shot is allowed at 10.3, so
            // holding Fire gives at most one shot per 0.3 s, on frame boundaries.
            next_shot = Time.time + weapons[current_local_weapon].fire_rate;
            Shoot();
        }
    }

    #endregion
    #region Weapon select

    public void SetWeapon(int num)
    {
        // Reselecting the current slot does nothing and sends no RPC; after death the slot is
        // frozen.
        if (death || num == current_local_weapon) return;

        current_local_weapon = num;
        // Every switch drops the zoom and restores the field of view saved in Start.
        zoom = false;
        player_camera.fieldOfView = normal_field_of_view;
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i].model.SetActive(i == num);
        }
        root_weapon.ChangeWeapon();

        gui_manager.SetWeaponIcon(num);
        gui_manager.ActiveAim(num != 0);
        gui_manager.ActiveSniperButton(num == sniper_weapon);
        gui_manager.sniper_zoom.SetActive(false);

        // This is sent to the other clients only, where SkinManager shows the slot on this
        // player's model.
        photonView.RPC("NetworkWeapon", PhotonTargets.Others, num);
    }

    public void NextWeapon()
    {
        // Example: with seven slots, (6 + 1) % 7 wraps to 0, the physics gun.
        SetWeapon((current_local_weapon + 1) % weapons.Length);
    }

    public void SniperZoom()
    {
        if (current_local_weapon != sniper_weapon) return;
        zoom = !zoom;
        player_camera.fieldOfView = zoom ? zoom_field_of_view : normal_field_of_view;
    }

    [PunRPC]
    private void NetworkWeapon(int num)
    {
        GetComponent<SkinManager>().ActiveWeapon(num);
    }

    #endregion
    #region Shoot

    private void Shoot()
    {
        WeaponSetup weapon = weapons[current_local_weapon];
        // A non-empty prefab name marks a launcher. Its shot goes to all clients with the muzzle
        // pose, and the raycast is skipped.
        if (weapon.rocket != string.Empty)
        {
            photonView.RPC("ShootRocket", PhotonTargets.All, current_local_weapon, shoot_point.position, shoot_point.rotation);
            return;
        }

        // Aims from the camera's centre, not from shoot_point, up to weapon.distance. A miss does
        // nothing.
        Ray ray = new Ray(player_camera.transform.position, player_camera.transform.forward);
        RaycastHit hit;
        if (!Physics.Raycast(ray, out hit, weapon.distance)) return;

        switch (hit.transform.tag)
        {
            case "Player":
                // With PvP off, only the shooter gets a chat warning and no damage is sent.
                if (!RoomProperties.GetPvP())
                {
                    ChatManager.Instance.PostWarning(Localization.Instance.GetWord("NoPvP"));
                    break;
                }
                // Sent through the victim's own PhotonView to all clients with the damage, the
                // PlayerRepulsion result, the push force and the hit point.
                hit.transform.GetComponent<PhotonView>().RPC("TakeDamagePlayer", PhotonTargets.All, weapon.damage, GlobalCommand.PlayerRepulsion(hit.transform.position, transform.position), repulsion_force_player, hit.point);
                break;

            case "Vehicle":
                hit.transform.GetComponent<PhotonView>().RPC("TakeDamage", PhotonTargets.All, weapon.damage);
                break;

            case "Prop":
                Prop prop = hit.transform.GetComponent<Prop>();
                // Only explosive props and mines react to shots.
                if (prop.type == Prop.PropType.Explode || prop.type == Prop.PropType.Mine)
                {
                    prop.photonView.RPC("TakeDamageProp", PhotonTargets.All);
                }
                break;
        }
    }

    /// <summary>
    /// Runs on every client; only the shooter's rocket is my_shoot.
    /// </summary>
    [PunRPC]
    private void ShootRocket(int num, Vector3 position, Quaternion rotation)
    {
        // Each client instantiates its own local copy from Resources rather than a networked
        // object.
        GameObject rocket_object = Instantiate(Resources.Load(weapons[num].rocket), position, rotation) as GameObject;
        Rocket rocket = rocket_object.GetComponent<Rocket>();
        rocket.my_shoot = photonView.isMine;
        // Only grenades get a starting velocity here, along their forward axis.
        if (rocket.type == Rocket.RocketType.Grenade)
        {
            rocket_object.GetComponent<Rigidbody>().velocity = rocket_object.transform.forward * rocket.speed;
        }
    }

    #endregion
    #region Death

    /// <summary>
    /// Hides the first-person weapon and hands the model, with this weapon, to SkinManager.
    /// </summary>
    public void PlayerDeath()
    {
        // Set first, so Update stops firing and later SetWeapon calls are ignored.
        death = true;
        zoom = false;
        weapons[current_local_weapon].model.SetActive(false);
        gui_manager.ActiveAim(false);
        gui_manager.ActiveSniperButton(false);
        gui_manager.sniper_zoom.SetActive(false);
        GetComponent<SkinManager>().ActivePlayerOnDeath(current_local_weapon);
    }

    #endregion
}
