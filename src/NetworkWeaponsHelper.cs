/*
 * Holds scene references to a physics-gun halo and seven weapon skin objects.
 */
using UnityEngine;

public class NetworkWeaponsHelper : MonoBehaviour
{
    public GameObject physic_gun_halo;

    public GameObject[] weapon_skins = new GameObject[7];
}
