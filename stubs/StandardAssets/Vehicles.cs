// Stand-in for Standard Assets' car and aeroplane: small working controllers that drive the
// rigidbody, user controls that read the game's joystick axes, and engine sounds.
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        public float max_speed = 25f, turn_speed = 60f;

        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            var body = GetComponent<Rigidbody>();
            // Footbrake is ignored here, and a negative accel reverses directly. The Standard
            // Assets car clamps accel to 0..1 and brakes or reverses with footbrake.
            float speed = accel * max_speed * (1f - Mathf.Clamp01(handbrake));
            body.velocity = transform.forward * speed + Vector3.up * body.velocity.y;
            transform.Rotate(Vector3.up, steering * turn_speed * Time.deltaTime * Mathf.Clamp(speed / max_speed, -1f, 1f));
        }
    }

    public class CarUserControl : MonoBehaviour
    {
        void FixedUpdate()
        {
            float h = CrossPlatformInputManager.GetAxis("m_Horizontal"), v = CrossPlatformInputManager.GetAxis("m_Vertical");
            GetComponent<CarController>().Move(h, v, v, 0f);
        }
    }

    public class CarAudio : MonoBehaviour
    {
        public void StopSound() => GetComponent<AudioSource>().Stop();
    }
}

namespace UnityStandardAssets.Vehicles.Aeroplane
{
    public class AeroplaneController : MonoBehaviour
    {
        public float max_speed = 50f, turn_speed = 45f;
        float throttle;

        public void Move(float rollInput, float pitchInput, float yawInput, float throttleInput, bool airBrakes)
        {
            var body = GetComponent<Rigidbody>();
            throttle = Mathf.Clamp01(throttle + throttleInput * Time.deltaTime);
            // airBrakes is ignored here, while the Standard Assets aeroplane uses it to add drag.
            transform.Rotate(new Vector3(pitchInput, yawInput, -rollInput) * turn_speed * Time.deltaTime);
            body.velocity = transform.forward * throttle * max_speed + Vector3.up * Mathf.Min(body.velocity.y, 0f) * (1f - throttle);
        }

        public void ResetEngine() => throttle = 0f;
    }

    public class AeroplaneUserControl2Axis : MonoBehaviour
    {
        void FixedUpdate()
        {
            GetComponent<AeroplaneController>().Move(CrossPlatformInputManager.GetAxis("m_Horizontal"), CrossPlatformInputManager.GetAxis("m_Vertical"), 0f, 1f, false);
        }
    }

    public class AeroplaneAudioNetwork : MonoBehaviour
    {
        public void StartSound() => GetComponent<AudioSource>().Play();
        public void StopSound() => GetComponent<AudioSource>().Stop();
    }
}
