/*
 * A physics gun for the networked player. Fire casts from the camera, takes Photon ownership of a
 * hit Prop, and parents its rigidbody to a separate "point" transform, which is eased each frame
 * toward a spot distance units ahead of the camera. While an object is held, Plus and Minus change
 * distance, and the mouse either yaws the object or, in rotation mode, turns it on two axes.
 * Dropping unparents it and leaves physics on, while freezing makes the prop kinematic. The take,
 * rotation and take_process flags decide which of these steps run each frame.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.CrossPlatformInput;

public class GraviGun : Photon.MonoBehaviour {
    
    public bool take;
    /// <summary>
    /// Set from the GUI through SetRotation and reset by dropping or freezing.
    /// </summary>
    public bool rotation { get; private set; }
    public Transform camera;
    public float max_distance;
    private float distance;

    /// <summary>
    /// A standalone GameObject created in Start rather than a child, which is why OnDestroy removes
    /// it explicitly.
    /// </summary>
    private Transform point;
    private Rigidbody current_rigidbody;
    private Prop current_prop;
    private AudioSource audio_source;
    public Light light;

    private PlayerControllerRigidbody player_controller;
    private GUIManager gui_manager;

    /// <summary>
    /// True while an ownership transfer is pending, so a repeated Fire cannot start a second
    /// coroutine.
    /// </summary>
    private bool take_process;

    void Awake()
    {
        player_controller = GetComponentInParent<PlayerControllerRigidbody>();
        gui_manager = GetComponentInParent<PlayerManager>().gui_manager;
        audio_source = GetComponent<AudioSource>();
    }

	void Start () {
        take = false;
        point = new GameObject().transform;
        point.name = "GraviGunPoint";
	}



    void UpdateVisualHalo()
    {
        if (take)
        {
            // PingPong(t * 0.04, 0.03) runs from 0 to 0.03 and back, so the range swings between
            // 0.35 and 0.38, and a full cycle takes 0.06 / 0.04 = 1.5 s.
            light.range = Mathf.PingPong(Time.time * 0.04f, 0.03f) + 0.35f;
        }
    }

    void Update ()
    {
        UpdateVisualHalo();
        UpdateInput();
        MoveObject();
	}

    private void UpdateInput()
    {
        if (CrossPlatformInputManager.GetButtonDown("Fire"))
        {
            if (!take) GetObject();
            else
                DropObject();
        }

        if (rotation)
        {
            RotateObject(new Vector2(CrossPlatformInputManager.GetAxis("m_Mouse X"), CrossPlatformInputManager.GetAxis("m_Mouse Y")));
        }

        // Changes distance by 0.1 per frame while held, so the rate depends on frame rate.
        if (CrossPlatformInputManager.GetButton("Plus")) DistancePlus(0.1f);
        else if (CrossPlatformInputManager.GetButton("Minus")) DistancePlus(-0.1f);
    }

    /// <summary>
    /// In Building_Free mode the prop decides through CanGet, and in other modes only the caller's
    /// own props qualify, while others post a chat message naming the owner.
    /// </summary>
    private void GetObject()
    {
        if (take_process) return;
        Ray ray = new Ray(camera.transform.position, camera.transform.forward);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, max_distance))
        {
            if (hit.transform.tag == "Prop" || hit.transform.tag == "Vehicle" || hit.transform.tag == "Mechanism")
            {
                current_prop = hit.transform.gameObject.GetComponent<Prop>();
                if (current_prop == null) return;
                if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
                {
                    if (!current_prop.CanGet()) return;
                }
                else
                {
                    if (!current_prop.photonView.isMine)
                    {
                        ChatManager.Instance.PostMessagePrivateProp(current_prop.photonView.owner.NickName);
                        return;
                    }
                }

                StartCoroutine(GetObjectCoroutine(hit));
            }
        }
    }

    /// <summary>
    /// Ownership is requested, and the loop waits until timer passes 1 second for isMine. If
    /// ownership never arrives the coroutine quietly gives up and clears take_process.
    /// </summary>
    private IEnumerator GetObjectCoroutine(RaycastHit hit)
    {

        take_process = true;
        current_prop.ChangeOwner();
        float timer = 0f;
        while (!current_prop.photonView.isMine && timer <= 1f)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        if (!current_prop.photonView.isMine)
        {
            take_process = false;
            yield break;
        }

        gui_manager.ActivePhysicGunButtons(true);
        light.gameObject.SetActive(true);

        take = true;

        current_prop.local_take = true;

        current_prop.SetKinematic(false);
        // The hold distance starts at the hit distance and point starts at the hit point, so the
        // object does not jump when grabbed.
        distance = hit.distance;
        point.position = hit.point;
        point.rotation = transform.rotation;

        
        current_rigidbody = hit.transform.GetComponent<Rigidbody>();
        // The rigidbody is made kinematic and parented under point, so it follows point without
        // being moved by physics.
        current_rigidbody.isKinematic = true;

        

        current_rigidbody.transform.parent = point.transform;

        take_process = false;
    }

    private void MoveObject()
    {
        if (!take) return;

        // If the held rigidbody was destroyed, ExtraDrop resets the flags and the GUI.
        if (!current_rigidbody)
        {
            ExtraDrop();
            return;
        }
        // The factor deltaTime * 8 at 60 fps closes about 0.13 of the remaining gap each frame,
        // which gives a smoothed follow.
        point.position = Vector3.Lerp(point.transform.position, camera.position + camera.forward * distance, Time.deltaTime * 8f);
        if (!rotation)
        {
            // Transform.Rotate works in local space by default, so world up is first expressed in
            // point's axes to yaw around the world vertical.
            Vector3 up = (point.transform.InverseTransformDirection(Vector3.up)).normalized;
            point.Rotate(up, CrossPlatformInputManager.GetAxis("m_Mouse X") * GlobalSettings.sensitivity);
        }
    }

    private void DropObject()
    {
        if (!take) return;
        if (!current_rigidbody)
        {
            ExtraDrop();
            return;
        }

        gui_manager.ActivePhysicGunButtons(false);

        rotation = false;
                
        take = false;
        // Once unparented the object stays where it is, with a non-kinematic prop, so physics
        // takes over.
        current_rigidbody.transform.parent = null;

        current_prop.SetKinematic(false);
        current_prop.local_take = false;
        light.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the GUI, flags and light without touching the rigidbody or prop that no longer
    /// exists.
    /// </summary>
    private void ExtraDrop()
    {
        gui_manager.ActivePhysicGunButtons(false);

        rotation = false;
        take = false;
        light.gameObject.SetActive(false);
    }

    /// <summary>
    /// Works like DropObject but makes the prop kinematic, so the object stays where it was
    /// released.
    /// </summary>
    public void FreezeObject()
    {
        if (!take) return;
        if (!current_rigidbody)
        {
            ExtraDrop();
            return;
        }
        rotation = false;
        take = false;
        current_rigidbody.transform.parent = null;
        current_prop.local_take = false;
        current_prop.SetKinematic(true);
        light.gameObject.SetActive(false);
        gui_manager.ActivePhysicGunButtons(false);
    }

    private void RotateObject(Vector2 rot)
    {
        if (!take) return;
        // Sensitivity is halved here. The gun's right and up axes are converted into point's local
        // space, vertical mouse movement pitches the object and horizontal movement yaws it in the
        // opposite sign.
        rot *= GlobalSettings.sensitivity / 2;
        Vector3 right = (point.InverseTransformDirection(transform.TransformDirection(Vector3.right))).normalized;
        point.Rotate(right, rot.y);
        Vector3 up = (point.InverseTransformDirection(transform.TransformDirection(Vector3.up))).normalized;
        point.Rotate(up, -rot.x);
    }


    public void SetRotation(bool active)
    {
        rotation = active;
    }

    private void DistancePlus(float d)
    {
        distance += d;
        // With max_distance 10, a distance of 9.95 plus 0.1 becomes 10, and the distance never
        // goes below 0.
        distance = Mathf.Clamp(distance, 0, max_distance);
    }

    /// <summary>
    /// Disabling the gun drops any held object so that it does not stay parented to point.
    /// </summary>
    void OnDisable()
    {
        DropObject();
    }

    void OnDestroy()
    {
        if (point != null) Destroy(point.gameObject);
    }
}
