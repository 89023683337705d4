using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The driver's helicopter: it hovers while driven, climbs and sinks on the up and down
/// buttons, turns and flies forward on the joystick, and falls again on exit.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class HelicopterController : MonoBehaviour
{
    public float LiftSpeed = 6f;
    public float ForwardSpeed = 20f;
    public float TurnSpeed = 60f;
    public Rigidbody rb;

    public bool isDriver;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    public void Sit()
    {
        rb.useGravity = false;
    }

    public void Exit()
    {
        rb.useGravity = true;
        rb.velocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        if (isDriver == false) return;

        float lift = 0f;
        if (CrossPlatformInputManager.GetButton("h_Up"))
        {
            lift = 1f;
        }
        else if (CrossPlatformInputManager.GetButton("h_Down"))
        {
            lift = -1f;
        }

        transform.Rotate(Vector3.up * CrossPlatformInputManager.GetAxis("m_Horizontal") * TurnSpeed * Time.deltaTime);
        rb.velocity = transform.forward * CrossPlatformInputManager.GetAxis("m_Vertical") * ForwardSpeed + Vector3.up * lift * LiftSpeed;
    }
}
