/*
 * Shares where a networked player is looking. The owner sends its camera's local pitch. Remote
 * copies ease their camera toward that pitch and turn the head toward look_point using animator
 * IK.
 */
using UnityEngine;

public class PlayerLook : Photon.MonoBehaviour
{
	
    public Transform camera;
    public Transform look_point;

    public float look_at_weight = 0.3f;
    
    private Animator animator;
    private Vector3 look_vector;
    
	// Use this for initialization
	private void Awake ()
	{
	    animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	private void Update ()
	{
		
	    if (!photonView.isMine)
	    {
	        // A factor of deltaTime*10 closes about a sixth of the gap per frame at 60 fps, which
	        // smooths the intermittent network updates.
	        camera.localRotation = Quaternion.Lerp(camera.localRotation, Quaternion.Euler(look_vector), Time.deltaTime * 10);
	    }
	}

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(camera.localEulerAngles.x);
        }
        else
        {
            // Only x is received, so y and z of look_vector stay zero.
            look_vector.x = (float) stream.ReceiveNext();
        }
    }

    private void OnAnimatorIK(int layerIndex)
    {
        if (photonView.isMine) return;
        
        animator.SetLookAtPosition(look_point.position);
        animator.SetLookAtWeight(look_at_weight,1);
    }
}
