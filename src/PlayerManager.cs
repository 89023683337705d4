/*
 * Tracks a networked player's health, damage and death. Damage arrives by RPC on every copy: each
 * copy spawns blood, but only the owner lowers hp, updates the GUI slider, pushes its rigidbody
 * and decides on death. The owner's health regenerates after a pause without damage. Death
 * disables control, shows the third-person camera, and after three seconds destroys the player
 * over the network and spawns a new one through GameManager. game_manager and gui_manager are not
 * assigned here and must be set before Start.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : Photon.MonoBehaviour
{
    

    public ObscuredFloat hp;

    public bool death;
    
    public Transform camera;
    public Transform third_camera;

    [HideInInspector] public GameManager game_manager;

    [HideInInspector] public VehicleManager vehicle_manager;
    [HideInInspector] public GUIManager gui_manager;

    private AnimSync anim_sync;

    private Animator animator;
    private WeaponManager weapon_manager;
    [HideInInspector]public PlayerControllerRigidbody player_controller;
    private Rigidbody m_rigidbody;
    
    // damagee
    private bool damaged;
    public float damage_flash_speed = 5f;
    public Color damage_flash_colour = new Color(1f, 0f, 0f, 0.1f);

    // Use this for initialization
    private void Start () {
        if (photonView.isMine )
        {
            gui_manager.SetSliderHpValue(hp, 100);
            animator = GetComponent<Animator>();
            animator.enabled = false;
			weapon_manager = GetComponent<WeaponManager>();
            player_controller = GetComponent<PlayerControllerRigidbody>();
            m_rigidbody = GetComponent<Rigidbody>();
            gameObject.name = "My Player";
            // A player whose hp starts below 100 begins regenerating right away.
            if (hp != 100)
            {
                StartCoroutine("Regeneration");
            }
        }
        else
        {
            gameObject.name = photonView.owner.name;
        }

        anim_sync = GetComponent<AnimSync>();
    }

    // Update is called once per frame
    private void Update ()
    {
        if (photonView.isMine) UpdateDamageScreen();
    }

    private void UpdateDamageScreen()
    {
        // Set the damage image's color to the flash colour.
       if (damaged)
        {
            gui_manager.damage_image.color = damage_flash_colour;
        } else
        {
            // Otherwise transition the colour back to clear.
            gui_manager.damage_image.color =
                Color.Lerp(gui_manager.damage_image.color, Color.clear, damage_flash_speed * Time.deltaTime);
        }

        // Reset the damaged flag.
        damaged = false;
    }

    [PunRPC]
    public void TakeDamagePlayer(float damage, Vector3 dir, float explosion_force, Vector3 hit_point)
    {
        // Blood spawns on every copy, facing outward from the player's vertical axis at the hit
        // height. A zero hit_point means no blood.
        if (hit_point != Vector3.zero && !anim_sync.death)
        {
            Instantiate(Resources.Load("Blood"), hit_point,
                Quaternion.LookRotation(hit_point - new Vector3(transform.position.x, hit_point.y, transform.position.z)));
        }
        
        if (photonView.isMine)
        {
            // Damage after death is ignored, so Death starts only once.
            if (death) return;
            hp -= damage;
            damaged = true;
		
            gui_manager.SetSliderHpValue(hp, 100);

            m_rigidbody.AddForce(dir * explosion_force, ForceMode.Impulse);
		
            if (hp <= 0 && !death)
            {
		    // Death is started from an enumerator rather than by name, so the StopCoroutine by
		    // name below does not affect it.
		    StartCoroutine(Death());
	    }else {
				// Restarting resets the delay, so each hit means another full 10 seconds before
				// healing.
				StopCoroutine("Regeneration");
				StartCoroutine("Regeneration");
		    }

        }
        
        
    }

    private IEnumerator Death()
    {
        
        
        game_manager.OnPlayerDeath();
        m_rigidbody.drag = 2.5f;
        death = true;
        anim_sync.death = true;
        player_controller.enabled = false;
        weapon_manager.PlayerDeath();
        animator.SetBool("Death", death);
        third_camera.gameObject.SetActive(true);
        // After three seconds the networked object is destroyed and a new player is spawned at (0,
        // 5, 0) with identity rotation.
        yield return new WaitForSeconds(3);
        PhotonNetwork.Destroy(gameObject);
        game_manager.SpawnPlayer(Vector3.up*5,Quaternion.identity,false);
    }

    private IEnumerator Regeneration()
    {
        // For example, at 60 hp regeneration waits 10 s, then adds 1 hp every 0.5 s and reaches
        // 100 after another 20 s, unless damage or death ends the loop.
        yield return new WaitForSeconds(10);
        while (!damaged && hp < 100 && !death)
        {
            yield return new WaitForSeconds(0.5f);
            hp = Mathf.Min(hp + 1, 100);
            gui_manager.SetSliderHpValue(hp, 100);
        }

        // Clears a damage flag that was still set when the loop ended.
        if (damaged)
        {
            damaged = false;
        }
    }

    private void SpawnObject()
    {
        Ray ray = new Ray(camera.transform.position, camera.transform.forward);
        // Casts a ray up to 10 units along the camera and spawns cop_mesh where it hits; nothing
        // spawns on a miss.
        if (Physics.Raycast(ray, out RaycastHit hit, 10))
        {
            game_manager.SpawnObject("cop_mesh",hit.point);
        }
    }
}
