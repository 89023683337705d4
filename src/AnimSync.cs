using UnityEngine;

/// <summary>
/// The owner's animation state, sent to the other clients and set on the animator of the
/// remote copies.
/// </summary>
public class AnimSync : Photon.MonoBehaviour
{
    [HideInInspector]
    public bool move, grounded, death;

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(move);
            stream.SendNext(grounded);
            stream.SendNext(death);
        }
        else
        {
            move = (bool)stream.ReceiveNext();
            grounded = (bool)stream.ReceiveNext();
            death = (bool)stream.ReceiveNext();
            animator.SetBool("Move", move);
            animator.SetBool("Grounded", grounded);
            animator.SetBool("Death", death);
        }
    }
}
