/*
 * Turns to face the main camera each frame and scales by a tenth of the distance, clamped to
 * 1–1.9.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {
	
	Transform m_Transform;
	
	void Awake(){
		
		m_Transform = transform;
	}

	void Update(){
        // Exceptions, such as there being no main camera, are swallowed and that frame is skipped.
        try
        {
            var MainCam = Camera.main.transform;
            m_Transform.LookAt(MainCam);
            transform.localScale = Vector3.one * Mathf.Clamp(Vector3.Distance(transform.position, MainCam.transform.position) / 10, 1f, 1.9f);
        }
        catch { }
	}
}
