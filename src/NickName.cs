/*
 * Loads or creates the player's nickname, stored under NameTest in PlayerPrefs, and applies it to
 * Photon and the input field.
 */
using UnityEngine;
using UnityEngine.UI;

public class NickName : MonoBehaviour
{
    public InputField nick_name;

    // Use this for initialization
    private void Start ()
    {
        if (PlayerPrefs.HasKey("NameTest"))
        {
            string name = PlayerPrefs.GetString("NameTest");
            PhotonNetwork.playerName = name;
            nick_name.text = name;
        }
        else
        {
            // Integer Random.Range excludes its upper bound, so names run from Player0 to
            // Player9999.
            string randomName = "Player"+ Random.Range(0, 10000);
            PlayerPrefs.SetString("NameTest", randomName);
            PhotonNetwork.playerName = randomName;
            nick_name.text = randomName;
        }
    }

    public void SetName(string name)
    {
        PlayerPrefs.SetString("NameTest",name);
        PhotonNetwork.playerName = name;
    }
}
