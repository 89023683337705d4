/*
 * Chooses which character model and weapon model a networked player shows. The skin index arrives
 * as the first item of the instantiation data. Remote copies show their skin at once, while the
 * owner's model stays hidden until ActivePlayerOnDeath turns it on and enables the animator.
 * ActiveWeapon shows one weapon model of the current skin and hides the rest.
 */
using UnityEngine;

public class SkinManager : Photon.MonoBehaviour
{
    [System.Serializable]
    public class PlayerSkinSetup
    {
        public GameObject model;
        public Avatar avatar;
        public NetworkWeaponsHelper root_network_weapon;
    }

    public PlayerSkinSetup[] player_skins;

    public int skin_number;

    private Animator animator;

    private int network_weapon_number, last_network_weapon;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        object[] instantiationData = photonView.instantiationData;
        // The spawner must pass an int as element 0, and it must be a valid index into
        // player_skins.
        skin_number = (int)instantiationData[0];

        if (!photonView.isMine)
        {
            ActivePlayerSkin();
        }
    }

    void ActivePlayerSkin()
    {
        animator.avatar = player_skins[skin_number].avatar;
        player_skins[skin_number].model.SetActive(true);
    }

    public void ActivePlayerOnDeath(int weapon_number)
    {
        animator.avatar = player_skins[skin_number].avatar;
        player_skins[skin_number].model.SetActive(true);
        animator.enabled = true;
        ActiveWeapon(weapon_number);
    }

    public void ActiveWeapon(int number)
    {
        // Repeat calls with the same number change nothing. Since the field starts at 0, a first
        // call with 0 also returns here.
        if (network_weapon_number != number) network_weapon_number = number;
        else return;

        for (int i = 0; i < player_skins[skin_number].root_network_weapon.weapon_skins.Length; i++)
        {
            player_skins[skin_number].root_network_weapon.weapon_skins[i].SetActive(false);
        }

        player_skins[skin_number].root_network_weapon.weapon_skins[number].SetActive(true);
    }

    public void ActivePhysicGunHalo(bool active)
    {
        // SetActive is called only when the state would actually change.
        if(player_skins[skin_number].root_network_weapon.physic_gun_halo.activeSelf != active)
            player_skins[skin_number].root_network_weapon.physic_gun_halo.SetActive(active);
    }
}
