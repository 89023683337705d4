/*
 * Toggles a mechanism's Open animation state across a Photon room. In free-building mode any
 * player can trigger it, and non-owners do so by RPC. In other modes only the owner may trigger
 * it, and other players get a warning. The owner's state reaches the other copies through view
 * serialization.
 */
using UnityEngine;

public class Mechanism : Photon.MonoBehaviour
{

    private Animator animator;
    private bool active;
	// Use this for initialization
	private void Awake ()
	{
	    animator = GetComponent<Animator>();
	}

    public void DoAction()
    {
        if (RoomProperties.GetGameMode() == RoomProperties.GameMode.Building_Free)
        {
            if (photonView.isMine)
            {
                DoActionOwner();
            }
            else
            {
                // Goes to every other client, so the owner runs the toggle. Any other copy that
                // also toggles gets the owner's value on the next serialized update.
                photonView.RPC("DoActionOwner",PhotonTargets.Others);
            }
        }
        else
        {
            if (photonView.isMine)
            {
                DoActionOwner();
            }
            else
            {
                ChatManager.Instance.PostWarning(Localization.Instance.GetWord("ObjectNotMy")); 
            }
        }
    }

    [PunRPC]
    private void DoActionOwner()
    {
        active = !active;
        animator.SetBool("Open",active);
    }
    
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(active);
        }
        else
        {
			// Remote copies take the owner's value and drive their Animator so the animation
			// matches.
			active = (bool)stream.ReceiveNext();
            animator.SetBool("Open", active);
        }
    }
}
