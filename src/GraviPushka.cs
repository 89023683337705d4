/*
 * Grabs a rigidbody hit by a ray along this transform's forward axis and holds it at a set
 * distance ahead, in one of two modes. In Gravity mode the body stays dynamic with gravity off,
 * and MoveObject sets its velocity each frame toward the aim point. In Bulding mode the body is
 * made kinematic and parented to a helper pivot that eases toward the aim point and can be turned
 * by RotateObject. GetObject fills the shared curObject, take, distance and hit offsets, Update
 * drives MoveObject every frame, and DropObject or FreezObject end the hold.
 */
using UnityEngine;
 
public class GraviPushka : MonoBehaviour {

    public Mode mode;
    public PlayerControllerRigidbody player_controller;
    /// <summary>
    /// True whenever nothing is being held, that is when take is cleared or curObject is null;
    /// every action method checks it before touching the body.
    /// </summary>
    public bool nullObject
    {
        get
        {
            return !(take && curObject != null);
        }
    }
    public enum Mode
    {
        Gravity,
        Bulding
    }
    Rigidbody curObject;
 
    bool take = false;
    public bool rotation = false;
 
    Vector3 hitPoint;
    Vector3 deltaPoint;
 
    public float gun_distance = 80f;     
 
    int mask;
    float distance;
    
    Transform PointTransform;
    Transform parent;
 
    void Start()
    {
        // Helper pivot created once per gun; in Bulding mode the held body becomes its child, so
        // moving or rotating the pivot carries the body with it.
        PointTransform = new GameObject().transform;
        PointTransform.name = "BuldingTranform";
        mask = LayerMask.GetMask("Object");
    }

    void OnDestroy()
    {
        // Destroys the helper pivot so it does not outlive the gun.
        if (PointTransform != null) Destroy(PointTransform.gameObject);
    }
 
    void Update()
    {
        MoveObject();
        if (rotation)
        {
        }
    }
 
    void ChangeMode()
    {
        // The mode only toggles while nothing is held, so a body is never left in the other mode's
        // kinematic or parented setup.
        if (nullObject)
        {
            mode = mode == Mode.Gravity ? Mode.Bulding : Mode.Gravity;
        }
    }
 
    public void GetObject()
    {
        Ray ray = new Ray(transform.position, transform.forward);
        // Any body still referenced is released first; DropObject itself does nothing if take was
        // already cleared.
        if (curObject != null)
        {
            DropObject();
        }
 
        RaycastHit hit;
        if (mode == Mode.Gravity)
        {
            // Gravity mode raycasts against every layer, while Bulding mode below limits the ray
            // to the "Object" layer mask.
            if (Physics.Raycast(ray, out hit, gun_distance))
            {
                if (hit.collider.tag == "WeldObject" || hit.collider.tag == "NotWeldObject")
                {
                    // When the collider sits on a child, the rigidbody is taken from its direct
                    // parent, one level up only.
                    if (hit.collider.transform.parent == null)
                    {
                        curObject = hit.collider.GetComponent<Rigidbody>();
                    }
 
                    else
                    {
                        curObject = hit.collider.transform.parent.GetComponent<Rigidbody>();
                    } 

                    take = true;
 
                    // Clearing isKinematic matters for a body frozen earlier, because velocity set
                    // by MoveObject has no effect on a kinematic body.
                    curObject.isKinematic = false;
                    curObject.useGravity = false;
                    curObject.interpolation = RigidbodyInterpolation.Interpolate;
                    distance = hit.distance;
                    hitPoint = hit.point;
 
                    // deltaPoint is the offset from the grabbed point to the hit transform's
                    // origin, so MoveObject steers the grabbed point, not the origin, onto the aim
                    // line.
                    deltaPoint = hit.transform.position - hitPoint;
                }
            }
 
        }
        else if (mode == Mode.Bulding)
        {
            if (Physics.Raycast(ray, out hit, gun_distance, mask))
            {
                if (hit.transform.tag == "WeldObject" || hit.transform.tag == "NotWeldObject" || hit.transform.tag == "RagdollPart")
                {
                    // The pivot is placed at the hit point with the gun's rotation, so parenting
                    // keeps the body's pose and later rotation turns it around the grabbed point.
                    PointTransform.position = hit.point;
                    PointTransform.rotation = transform.rotation;
                    curObject = hit.transform.GetComponent<Rigidbody>();
                    curObject.isKinematic = true;
                    curObject.transform.parent = PointTransform.transform;
                    take = true;
                    distance = hit.distance;
                    hitPoint = hit.point;
                }
            }
        }
    }
 
    public void MoveObject()
    {
        if (!nullObject)
        {
            if (mode == Mode.Gravity)
            {
                // Velocity is three times the gap between the aim point and the grabbed point:
                // with the gun at the origin facing +z, distance 5 and the grabbed point at z=2,
                // the target is z=5 and the velocity is (0,0,9), shrinking as the body closes in.
                curObject.velocity = ((transform.position + transform.forward * distance) - (curObject.position - deltaPoint)) * (3);
            }
 
            else if (mode == Mode.Bulding)
            {
               // The lerp factor Time.deltaTime*8 closes about 13% of the gap per frame at 60 fps,
               // so the pivot trails the aim point smoothly.
               PointTransform.position = Vector3.Lerp(PointTransform.position,transform.position + transform.forward * distance, Time.deltaTime *8);
               if (!rotation)
               {
                }
            }
        }
    }
 
    public void DropObject()
    {
        if (!nullObject)
        {
            if (mode == Mode.Gravity)
            {
                take = false;
 
                curObject.freezeRotation = false;
                curObject.useGravity = true;
 
                curObject.interpolation = RigidbodyInterpolation.None;
            }
 
            else if (mode == Mode.Bulding)
            {
                take = false;
                // Unparenting before physics is switched back on returns the body to the scene
                // root; the pivot's rotation is then reset for the next grab.
                curObject.transform.parent = null;
                curObject.isKinematic = false;
                curObject.useGravity = true;
                rotation = false;
                PointTransform.rotation = Quaternion.identity;
            }
 
            // Clearing the reference after either mode makes nullObject true.
            curObject = null;
        }       
    }
 
    public void FreezObject()
    {
        if (!nullObject)
        {
            if (mode == Mode.Gravity)
            {
                // Only take is cleared here, so nullObject turns true and the body stays kinematic
                // in place while curObject still refers to it until the next GetObject.
                take = false;
 
                curObject.isKinematic = true;
            }
            else if (mode == Mode.Bulding)
            {              
                take = false;
                curObject.transform.parent = null;
                curObject.isKinematic = true;
            }
        }     
    }
 
    public void RotateObject(Vector2 rot)
    {
        // Input is scaled by the player controller's camSpeed divided by 100 before any other
        // check.
        rot *= player_controller.camSpeed * 0.01f;
        if (!nullObject)
        {
            if (mode == Mode.Gravity)
            {
            }
 
            else if (mode == Mode.Bulding)
            {
 
                // Rotate works in the pivot's local space, so the gun's right and up axes are
                // converted into that space first; axis_y is computed after the first rotation
                // because that rotation changes the pivot's local frame.
                var axis_z = PointTransform.InverseTransformDirection(transform.TransformDirection(Vector3.right)).normalized;
                PointTransform.Rotate(axis_z, -rot.y);
                var axis_y = PointTransform.InverseTransformDirection(transform.TransformDirection(Vector3.up)).normalized;
                PointTransform.Rotate(axis_y, -rot.x);
            }
        }  
    }
 
    public void StopRotation()
    {
        if (!nullObject)
        {
            if (mode == Mode.Gravity)
            {
            }
 
            else if (mode == Mode.Bulding)
            {
                rotation = false;      
            }
        }
    }
 
    public void DistancePlus(float d)
    {
        distance += d;
        // Keeps the hold distance within 0..gun_distance, so for example 78 plus 5 gives 80.
        distance = Mathf.Clamp(distance, 0f,gun_distance);
    }
 
    Transform GetParent(Transform gam)
    {
        // Recurses up the parent chain and returns the topmost ancestor, or gam itself when it has
        // no parent.
        return (gam.parent ? GetParent(gam.parent) : gam);
    }
}
