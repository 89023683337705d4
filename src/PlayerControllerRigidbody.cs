/*
 * Drives a networked first-person character through its Rigidbody. Only the owning client runs it.
 * On other clients Start makes the body kinematic and disables the component. Update handles
 * animation flags, camera look and the jump button every frame, while FixedUpdate turns the held
 * input into velocity changes and adds its own gravity force. Gravity is read from Physics.gravity
 * once at start, and a zero vector switches on space mode, where movement follows the camera and
 * jumping works without ground.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerControllerRigidbody : Photon.MonoBehaviour
{
    /// <summary>
    /// Remote copies keep this default. Owners replace it with Physics.gravity in Start, and its
    /// direction is also the direction of the ground-probe ray.
    /// </summary>
    private Vector3 Gravity = Vector3.down * 9.81f;
    

    /// <summary>
    /// Length of the ground-check ray, measured from the transform position along gravity.
    /// </summary>
    public float GroundHeight = 1.1f;
    public float GroundControl = 1.0f;
    public float AirControl = 0.2f;
    public float JumpVelocity = 5.0f;

    public MouseLook mouseLook = new MouseLook();
    public Transform camera;

    [HideInInspector]
    public bool grounded;

    private bool jump;
    private bool rotate;
    private bool fly;
    private bool space;

    public float playerSpeed;
    public float camSpeed;
    public float smooth_time;
    public float fly_speed;

    public GraviGun gravi_gun;

    [HideInInspector]
    public bool move;

    private CapsuleCollider collider;
    private Rigidbody m_rigidbody;
    private AnimSync animSync;

    private Vector3 rotation;

    void Start()
    {
        // Remote copies are moved by network updates, so physics must not push them and none of
        // the input code may run. m_rigidbody is assigned before enabled is cleared because
        // clearing it calls OnDisable, which uses the body.
        if (!photonView.isMine)
        {
            m_rigidbody = transform.gameObject.GetComponent<Rigidbody>();
            m_rigidbody.isKinematic = true;

            enabled = false;
            return;
        }

        Gravity = Physics.gravity;
        // Space mode is decided once here, so later changes to Physics.gravity are not picked up.
        if (Gravity == Vector3.zero) space = true;

        camera.gameObject.SetActive(true);

        mouseLook.Init(transform, camera);

        rotate = true;
        animSync = GetComponent<AnimSync>();

        collider = transform.gameObject.GetComponent<CapsuleCollider>();
        m_rigidbody = transform.gameObject.GetComponent<Rigidbody>();

        m_rigidbody.freezeRotation = true;
        // Built-in gravity is off because Move adds Gravity itself on every physics step.
        m_rigidbody.useGravity = false;
    }

    void Camera()
    {
        if (gravi_gun.rotation)
            return;

        mouseLook.LookRotation(transform, camera);
    }

    void Update()
    {
        AnimatorUpdate();
        Camera();

        // The press is only stored here because a button-down lasts one frame and FixedUpdate may
        // not run in that frame. Move consumes the flag.
        if (CrossPlatformInputManager.GetButtonDown("Jump"))
        {
            Jump();
        }
    }

    void FixedUpdate()
    {
        Move();
    }

    void Move()
    {
        grounded = Physics.Raycast(transform.position, Gravity.normalized, GroundHeight);
        animSync.grounded = grounded;

        Vector2 input = new Vector2(CrossPlatformInputManager.GetAxisRaw("m_Horizontal"), CrossPlatformInputManager.GetAxisRaw("m_Vertical")).normalized;
        // In space mode the direction comes from the camera and is normalized before scaling.
        // Otherwise it comes from the body's facing. When fly is set, the next line replaces it
        // with a unit camera-relative direction that has no playerSpeed factor.
        Vector3 desiredMove = (space ? camera.TransformDirection(new Vector3(input.x, 0, input.y)).normalized : transform.TransformDirection(new Vector3(input.x, 0, input.y))) * playerSpeed;
        desiredMove = (fly) ? camera.TransformDirection(new Vector3(input.x, 0, input.y)).normalized : desiredMove;

        Vector3 localVelocity = transform.InverseTransformDirection(m_rigidbody.velocity);
        // The gap between the target velocity and the current velocity, in local space, is the
        // velocity change this step asks for.
        Vector3 localMove = transform.InverseTransformDirection(desiredMove) - localVelocity;

        // Limits the change per step. With GroundControl 1 and AirControl 0.2, a body at rest
        // asked for speed 5 gains 1 per step on the ground but only 0.2 in the air.
        localMove = Vector3.ClampMagnitude(localMove, (grounded == true ? GroundControl : AirControl));

        if (space == false)
        {
            // Outside space the vertical change is zeroed, so only gravity governs falling. A
            // grounded jump cancels the current vertical speed and sets it to JumpVelocity. For
            // example, falling at -0.3 gives a change of 5.3.
            localMove.y = ((jump == true) && grounded == true) ? -localVelocity.y + JumpVelocity : 0;
        }
        else
        {
            // In space the clamped local y is kept, and a jump works without ground contact.
            localMove.y = (jump == true) ? -localVelocity.y + JumpVelocity : localMove.y;
        }
        localMove = transform.TransformDirection(localMove);

        m_rigidbody.AddForce(localMove, ForceMode.VelocityChange);

        // Under the default Force mode, multiplying by mass yields an acceleration equal to
        // Gravity whatever the body's mass.
        m_rigidbody.AddForce(Gravity * m_rigidbody.mass);

        // Cleared after one physics step so that one press gives one jump.
        jump = false;
    }

    void AnimatorUpdate()
    {
        // Any nonzero raw axis counts as moving, both for the animation sync and for the public
        // move flag.
        Vector2 axis = new Vector2(CrossPlatformInputManager.GetAxisRaw("m_Horizontal"), CrossPlatformInputManager.GetAxisRaw("m_Vertical"));

        if ((axis.x != 0f) || (axis.y != 0f))
        {
            animSync.move = true;
            move = true;
        }
        else
        {
            animSync.move = false;
            move = false;
        }
    }

    public void Jump()
    {
        jump = true;
    }

    void OnDisable()
    {
        // Hands falling back to built-in physics and stops the body once this controller no longer
        // drives it.
        m_rigidbody.useGravity = true;
        m_rigidbody.velocity = Vector3.zero;
    }
}
