/*
 * Flies a networked ship. The driving client sets velocity along the ship's forward axis from a
 * throttle speed and turns the transform from the axes and roll buttons. FixedUpdate does nothing
 * unless isDriver is set. The owner derives an engine pitch from CurrentSpeed and sends it through
 * OnPhotonSerializeView; other clients smooth toward the received pitch and start or stop the
 * sound from it. Sit deals damage equal to current health outside the Space scene, and Exit zeroes
 * speed and sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

[AddComponentMenu("Space Ship/Space Ship Controller")]
[RequireComponent(typeof(Rigidbody))]
public class SpaceShipController : Photon.MonoBehaviour
{
    public Vector3 currentVelocity;
    // Engine options
    public float Thrust = 0.0f;
    public float CurrentSpeed = 0.0f;
    public float TurnSpeed = 0.0f;
    public float RollSpeed = 0.0f;
    public float MaxSpeed = 0.0f;
    public float MinSpeed = 0.0f;
    public Rigidbody rb;

    // Mouse control variables
    public Vector3 mousePos;
    public float DeadZone;
    public float MouseCenterOffset;

    // Camera control variables
    public Transform ShipCamera;
    public float CameraFollowDamping;
    public float CameraRotationDamping;

    // UI options
    public RectTransform Speedometer;
    public float SpeedometerModifier;
    public bool scaleWidth;
    public Text SpeedText;

    // Effects
    public ParticleSystem[] EngineParticles;

    public bool isDriver;

    // Engine sound stuff
    public AudioSource SpaceShipSound;
    private float sound_force, sound_force_network;

    private bool m_StartedSound;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (photonView.isMine)
        {
            // Maps speed to a pitch between 0.4 and 3. At half of MaxSpeed this gives 0.5 * 3 +
            // 0.4 = 1.9.
            sound_force = ((CurrentSpeed * 100f / MaxSpeed) / 100f) * 3f + 0.4f;
            sound_force = Mathf.Clamp(sound_force, 0.4f, 3f);

            SpaceShipSound.pitch = sound_force;

            // Pitch rises above the 0.4 floor only at positive speed, so the engine plays only
            // while the ship moves forward.
            if (sound_force > 0.4f)
            {
                if (!SpaceShipSound.isPlaying)
                    SpaceShipSound.Play();
            }
            else
            {
                if (SpaceShipSound.isPlaying)
                    SpaceShipSound.Stop();
            }
        }
        else
        {
            // Remote copies ease toward the latest received pitch instead of jumping to each
            // packet's value.
            sound_force = Mathf.Lerp(sound_force, sound_force_network, Time.deltaTime * 9f);
            SpaceShipSound.pitch = sound_force;
        }
    }

    public void Exit()
    {
        CurrentSpeed = 0f;
        sound_force = 0;
        SpaceShipSound.Stop();
    }

    public void Sit()
    {
        if(Application.loadedLevelName != "Space")
        {
            ChatManager.Instance.PostWarning("Surprise mazafaka =D");
            Vehicle v = GetComponent<Vehicle>();
            v.TakeDamage(v.current_hp);
        }
    }

    void FixedUpdate()
    {
        if (isDriver == false) return;

        // Speed is clamped before use, so this step's throttle input only takes effect on the next
        // step.
        if (CurrentSpeed > MaxSpeed)
        {
            CurrentSpeed = MaxSpeed;
        }
        if (CurrentSpeed < MinSpeed)
        {
            CurrentSpeed = MinSpeed;
        }

        // Velocity is set outright on every step, so pushes from collisions don't last. It is also
        // scaled by the step time: speed 500 with a 0.02 s step gives 10 units per second.
        rb.velocity = transform.forward * CurrentSpeed * Time.deltaTime;
        currentVelocity = rb.velocity;

        if (CrossPlatformInputManager.GetButton("s_Up"))
        {
            CurrentSpeed += (1.0f * Thrust) * Time.deltaTime;
        }
        else if (CrossPlatformInputManager.GetButton("s_Down"))
        {
            CurrentSpeed -= (1.0f * Thrust) * Time.deltaTime;
        }

        float h = CrossPlatformInputManager.GetAxis("m_Horizontal");
        float v = CrossPlatformInputManager.GetAxis("m_Vertical");
        // TurnSpeed is applied here and again in the rotations below, so turn rate grows with its
        // square. With h at 1 and TurnSpeed 2: 2000 / 100 * 2 gives 40 degrees per second.
        mousePos = (new Vector3(h, v, 0f)) * 1000.0f * TurnSpeed;

        // Steering and roll work only while the ship moves and is not kinematic.
        if (!rb.isKinematic && rb.velocity != Vector3.zero)
        {

            if (h != 0f)
            {
                transform.Rotate(Vector3.up * (mousePos.x / 100f * TurnSpeed) * Time.deltaTime);
                // Angular velocity is cleared so physics spin does not add to the direct rotation.
                rb.angularVelocity = Vector3.zero;
            }
            if (v != 0f)
            {
                transform.Rotate(-Vector3.right * (mousePos.y / 100f * TurnSpeed) * Time.deltaTime);
                rb.angularVelocity = Vector3.zero;
            }

            float tiltAroundZ = 0.5f;

            if (CrossPlatformInputManager.GetButton("s_Left"))
            {
                // Left and right roll in opposite directions at 0.5 * RollSpeed degrees per
                // second.
                transform.Rotate(Vector3.back * -tiltAroundZ * RollSpeed * Time.deltaTime);
                rb.angularVelocity = Vector3.zero;
            }
            else if (CrossPlatformInputManager.GetButton("s_Right"))
            {
                transform.Rotate(Vector3.back * tiltAroundZ * RollSpeed * Time.deltaTime);
                rb.angularVelocity = Vector3.zero;
            }
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Only the engine pitch is written and read here.
        if (stream.isWriting)
        {
            stream.SendNext(sound_force);
        }
        else
        {
            sound_force_network = (float)stream.ReceiveNext();

            // m_StartedSound makes Play and Stop happen only when the value crosses 0.4, not on
            // every packet.
            if (!m_StartedSound)
            {
                if (sound_force_network > 0.4f)
                {
                    SpaceShipSound.Play();
                    m_StartedSound = true;
                }
            }
            else
            {
                if (sound_force_network <= 0.4f)
                {
                    SpaceShipSound.Stop();
                    m_StartedSound = false;
                }
            }
        }
    }
}
