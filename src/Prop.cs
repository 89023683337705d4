/*
 * Networked physics object that can be held, pushed and, for the Explode and Mine kinds, blown up.
 * The owner client drives the rigidbody, while every other client keeps it kinematic and follows
 * the synced transform. The owner streams its local_take and is_kinematic, which other clients
 * store as take and is_kinematic. An explosion starts on the owner through TakeDamageProp, which
 * runs PropExplode locally and by RPC on the others. Each client then applies ExplodeDamage after
 * a short delay, and only the owner network-destroys the object afterwards, while OnDisable keeps
 * the room's prop and vehicle counts in step.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonTransformView))]
public class Prop : Photon.MonoBehaviour 
{
    public PropType type;
    /// <summary>
    /// Written only from the stream in OnPhotonSerializeView and cleared in
    /// OnPhotonPlayerDisconnected, so it carries the sending client's local_take.
    /// </summary>
    public bool take;
    public bool local_take;
    public bool is_kinematic;

    public ExplodeSetup explode_setup;

    private Rigidbody rigidbody;
    private Vehicle vehicle;

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();

        // vehicle is fetched only for Vehicle props, and CanGet reads it only for that type, so
        // other types leave it null.
        if (type == PropType.Vehicle)
        {
            vehicle = GetComponent<Vehicle>();
        }
    }

    void Start()
    {
        
    }

    public bool CanGet()
    {
        // A held prop can't be taken; explosive kinds only before they start exploding, vehicles
        // only while intact and empty.
        if (take)
        {
            return false;
        }

        if (type == PropType.Default)
        {
            return true;
        }

        if (type == PropType.Explode && !explode_setup.explode)
        {
            return true;
        }
        if (type == PropType.Vehicle && !vehicle.destroy && !vehicle.PlayersInVehicle())
        {
            return true;
        }
        if(type == PropType.Mine && !explode_setup.explode)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets both the rigidbody and the field, because Update reapplies is_kinematic every frame on
    /// the owner and the stream sends it to other clients.
    /// </summary>
    public void SetKinematic(bool kinematic)
    {
        rigidbody.isKinematic = kinematic;
        is_kinematic = kinematic;
    }

    void Update()
    {
        // While held locally, Update leaves rigidbody.isKinematic alone, so the holding code
        // controls it.
        if (local_take)
        {
            return;
        }

        // Non-owners stay kinematic so their physics doesn't fight the transform synced by
        // PhotonTransformView.
        if (!photonView.isMine)
        {
            rigidbody.isKinematic = true;
        }
        else if(!take)
        {
            if (!is_kinematic)
            {
                rigidbody.isKinematic = false;
            }
            else
            {
                rigidbody.isKinematic = true;
            }
        }
    }

    /// <summary>
    /// Only the owner applies force, since non-owners are kinematic; calls on other clients have no
    /// effect.
    /// </summary>
    public void AddForce(float force, Vector3 position, float radius)
    {
        if (photonView.isMine)
        {
            rigidbody.AddExplosionForce(force, position, radius);
        }
    }

    [PunRPC]
    public void TakeDamageProp()
    {
        // Acts only on the owner and only once: PropExplode sets explode, so later calls stop
        // here. Running PropExplode locally and then by RPC on the others makes every client play
        // the explosion.
        if (photonView.isMine && !explode_setup.explode)
        {
            PropExplode();
            photonView.RPC("PropExplode", PhotonTargets.Others);
        }
    }

    [PunRPC]
    private void PropExplode()
    {
        explode_setup.explode = true;

        // Example: an Explode prop deals damage at 0.5 s and the owner destroys it at 0.6 s; any
        // other type deals damage at 0.1 s and is destroyed at 0.2 s. On the owner, Destroy comes
        // after ExplodeDamage, so its damage pass runs first.
        float time;

        if (type == PropType.Explode)
        {
            time = 0.5f;
        }
        else
        {
            time = 0.1f;
        }

        Invoke("ExplodeDamage", time);

        if (photonView.isMine)
        {
            Invoke("Destroy", time + 0.1f);
        }
    }

    /// <summary>
    /// Runs on every client that ran PropExplode.
    /// </summary>
    private void ExplodeDamage()
    {
        Instantiate(explode_setup.explosion_particle.gameObject, transform.position, Quaternion.identity);

        Collider[] colliders = Physics.OverlapSphere(transform.position, explode_setup.radius);

        List<GameObject> vehicles = new List<GameObject>();

        foreach(Collider col in colliders)
        {
            // Skips colliders in this prop's own hierarchy.
            if(col.transform.root == transform)
            {
                continue;
            }

            string tag = col.transform.tag;

            float dist = Vector3.Distance(transform.position, col.transform.position);
            // Full damage within 1 unit, then damage divided by distance; e.g. damage 100 at 4
            // units gives 25.
            float damage = dist <= 1 ? explode_setup.damage : explode_setup.damage / dist;

            // A vehicle with several colliders is damaged once: its root is recorded on the first
            // hit, and later colliders of it are skipped.
            if (tag == "Vehicle")
            {
                if(vehicles.Contains(col.transform.root.gameObject))
                {
                    continue;
                }
                vehicles.Add(col.transform.root.gameObject);
            }

            switch(tag)
            {
                case "Player":
                    col.GetComponent<PlayerManager>().TakeDamagePlayer(damage, GlobalCommand.PlayerRepulsion(col.transform.position, transform.position), explode_setup.repulsion_force_player, Vector3.zero);
                    break;

                case "Vehicle":
                    col.transform.root.GetComponent<Vehicle>().TakeDamage(damage);
                    break;

                case "Prop":
                    Prop prop = col.transform.root.GetComponent<Prop>();
                    prop.AddForce(25000, transform.position, explode_setup.radius);

                    // Only Explode props chain, and only when this setup allows it; TakeDamageProp
                    // then takes effect only on that prop's owner client.
                    if(explode_setup.chain_reaction && prop.type == PropType.Explode && prop.explode_setup.explode == false)
                    {
                        prop.TakeDamageProp();
                    }
                    break;
            }
        }
    }

    private void Destroy()
    {
        PhotonNetwork.Destroy(gameObject);
    }

    //! Система мин
    void OnTriggerEnter(Collider other)
    {
        // Only the owner detects mine contact; the RPC goes to all, but TakeDamageProp itself
        // proceeds only on the owner.
        if (type == PropType.Mine && photonView.isMine)
        {
            // A free mine goes off on any trigger contact; one held locally ignores Player and
            // Vehicle colliders.
            if (!local_take)
            {
                photonView.RPC("TakeDamageProp", PhotonTargets.All);
            }
            else if (local_take && other.tag != "Player" && other.tag != "Vehicle")
            {
                photonView.RPC("TakeDamageProp", PhotonTargets.All);
            }
        }
    }
    //! --------------

    //! Network
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Write and read order must match: local_take, then is_kinematic. The reader stores the
        // first value in take, not local_take.
        if (stream.isWriting)
        {
            stream.SendNext(local_take);
            stream.SendNext(is_kinematic);
        }
        else
        {
            take = (bool)stream.ReceiveNext();
            is_kinematic = (bool)stream.ReceiveNext();
        }
    }
    //! -------

    private void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Any player leaving clears a take flag received from the stream unless this owner holds
        // the prop itself, so a prop marked as held by another client becomes available again.
        if (photonView.isMine && !local_take && take)
        {
            take = false;
        }
    }

    public void ChangeOwner()
    {
        if (!photonView.isMine)
        {
            // Ownership is requested only when this client isn't already the owner.
            photonView.RequestOwnership();
        }
    }

    [PunRPC]
    public void Remove()
    {
        // However many clients receive this, only the owner performs the network destroy.
        if (photonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        // One client decrements per object: the owner in Building_Free, the master client in other
        // modes. This runs on any disable, not only on destruction.
        if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
        {
            if (photonView.isMine)
            {
                if (type == PropType.Vehicle)
                {
                    RoomProperties.AddVehiclesCount(-1);
                }
                else
                {
                    RoomProperties.AddPropsCount(-1);
                }
            }
        }
        else if (PhotonNetwork.isMasterClient)
        {
            if (type == PropType.Vehicle)
            {
                RoomProperties.AddVehiclesCount(-1);
            }
            else
            {
                RoomProperties.AddPropsCount(-1);
            }
        }
    }
    
    [System.Serializable]
    public class ExplodeSetup
    {
        public bool chain_reaction;

        /// <summary>
        /// Set once the explosion starts; TakeDamageProp, chaining in ExplodeDamage and Rocket all
        /// check it to avoid repeat explosions.
        /// </summary>
        public bool explode;

        public float damage;
        public float radius;
        public float repulsion_force_player = 10f;

        public ParticleSystem explosion_particle;
    }

    public enum PropType
    {
        Default,
        Vehicle,
        Explode,
        Mine
    }
}
