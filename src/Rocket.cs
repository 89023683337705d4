/*
 * Projectile that explodes on its first trigger contact or when life_time runs out. A Rocket flies
 * straight at a fixed speed, while a Grenade turns to face its velocity. The explosion plays its
 * effects and deals falloff damage to players (only with PvP on), vehicles and props in radius. It
 * also sets off unexploded Explode and Mine props and destroys the object 3 seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rocket : MonoBehaviour 
{
    public RocketType type;

    bool explode;

    public float speed;
    public float damage;
    public float radius;
    public float life_time;
    public float repulsion_force_player = 10f;

    public GameObject rocket;
    public ParticleSystem explosion_particle;

    Rigidbody rigidbody;
    AudioSource audio_source;

    float timer;

    [HideInInspector]
    public bool my_shoot = false;

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        audio_source = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (type == RocketType.Rocket && !explode)
        {
            // Velocity is reset each frame, so the rocket keeps a constant speed along its facing
            // whatever gravity or contacts do.
            rigidbody.velocity = transform.forward * speed;
            rigidbody.angularVelocity += transform.right * 0.0001f;
        }

        // The zero-velocity check avoids calling LookRotation on a zero vector.
        if (type == RocketType.Grenade && !explode && rigidbody.velocity != Vector3.zero)
        {
            rigidbody.rotation = Quaternion.LookRotation(rigidbody.velocity);
        }

        timer += Time.deltaTime;

        // Fuse: a rocket that touches nothing still explodes after life_time seconds.
        if (timer >= life_time && !explode)
        {
            Explode();
        }
	}

    void OnTriggerEnter()
    {
        // Only the first contact explodes.
        if (explode)
        {
            return;
        }

        Explode();
    }

    void Explode()
    {
        // Freezing the body and hiding the model keep the object in place for the particle and
        // sound until the delayed Destroy.
        rigidbody.isKinematic = true;
        explode = true;

        explosion_particle.Play();
        rocket.SetActive(false);

        Collider[] colliders = Physics.OverlapSphere(transform.position, radius);

        List<GameObject> vehicles = new List<GameObject>();

        foreach (Collider col in colliders)
        {
            // Only this exact transform is skipped, unlike the root check in Prop.
            if (col.transform == transform)
            {
                continue;
            }

            string tag = col.transform.tag;

            float dist = Vector3.Distance(transform.position, col.transform.position);
            // Full damage within 3 units, then damage divided by distance; e.g. 90 damage at 6
            // units gives 15.
            float damage = dist <= 3 ? this.damage : this.damage / dist;
            
            if(tag == "Vehicle")
            {
                if (vehicles.Contains(col.transform.root.gameObject))
                {
                    continue;
                }
                vehicles.Add(col.transform.root.gameObject);
            }

            switch (tag)
            {
                case "Player":

                    if (!RoomProperties.GetPvP())
                    {
                        // The warning goes only to the client that fired, once per Player collider
                        // in range.
                        if (my_shoot)
                        {
                            ChatManager.Instance.PostWarning(Localization.Instance.GetWord("NoPvP"));
                        }
                        break;
                    }

                    col.GetComponent<PlayerManager>().TakeDamagePlayer(damage, GlobalCommand.PlayerRepulsion(col.transform.position, transform.position, Vector3.up), repulsion_force_player, Vector3.zero);
                    break;

                case "Vehicle":
                    Vehicle vehicle = col.transform.root.GetComponent<Vehicle>();
                    // Aeroplanes take their whole current_hp, whatever the distance.
                    vehicle.TakeDamage(vehicle.type_vehicle == Vehicle.TypeVehicle.Aeroplane ? vehicle.current_hp : damage);
                    break;

                case "Prop":
                    Prop prop = col.GetComponentInParent<Prop>();
                    prop.AddForce(25000, transform.position, radius);

                    // Any unexploded Explode or Mine prop goes off, with no chain_reaction check;
                    // AddForce and TakeDamageProp act only on that prop's owner client.
                    if (prop.type == Prop.PropType.Explode || prop.type == Prop.PropType.Mine)
                    {
                        if (prop.explode_setup.explode == false)
                        {
                            prop.TakeDamageProp();
                        }
                    }
                    break;
            }
        }

        audio_source.Play();

        Destroy(gameObject, 3);
    }

    public enum RocketType
    {
        Rocket,
        Grenade
    }
}
