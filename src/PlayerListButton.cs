/*
 * One row in the player list. It shows a name and marks the host in blue with a [Host] prefix. The
 * master client, or anyone when ChatManager.Instance.smuh is set, can kick or promote non-host
 * players through the list object given to Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerListButton : MonoBehaviour
{
    public Text player_name;

    public GameObject kick_button;
    public GameObject host_button;

    private SpisokPidorov spisok_pidorov;
    public string cur_name;
    
    private bool host = false;

    public void Setup(string name, bool is_host, SpisokPidorov p)
    {
        cur_name = name;
        player_name.text = is_host ? ("[Host] "+name) : name;
        // The kick and host buttons appear only on non-host rows, and only for these privileged
        // viewers.
        if (PhotonNetwork.isMasterClient || ChatManager.Instance.smuh)
        {
            if (!is_host)
            {
                kick_button.SetActive(true);
                host_button.SetActive(true);
            }
        }

        if (is_host)
        {
            player_name.color = Color.blue;
        }

        spisok_pidorov = p;
        host = is_host;
    }

    public void Vignat()
    {
        if (!ChatManager.Instance.smuh)
        {
            // Without smuh, non-master clients are refused, and so is any action on the host's own
            // row.
            if (!PhotonNetwork.isMasterClient || host) return;
        }

        spisok_pidorov.Vignat(cur_name);
        
        // The row is removed locally right after the request is passed on.
        Destroy(gameObject);
    }

    public void Host()
    {
        if (!ChatManager.Instance.smuh)
        {
            if (!PhotonNetwork.isMasterClient || host) return;
        }

        spisok_pidorov.HostChange(cur_name);
    }
}
