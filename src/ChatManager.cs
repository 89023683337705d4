using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat of the room: players' messages go to everyone through an RPC, warnings and green
/// messages stay on this client. Each line is a coloured Text under the GUI's chat.
/// </summary>
public class ChatManager : Photon.MonoBehaviour
{
    #region Field's

    public static ChatManager Instance { get; private set; }

    [HideInInspector]
    public GUIManager gui_manager;
    public bool smuh;
    public Color message_color = Color.white;
    public Color warning_color = Color.red;
    public Color green_color = Color.green;

    #endregion
    #region Unity messages

    void Awake()
    {
        Instance = this;
    }

    #endregion
    #region Messages

    public void SendMessagePlayer(string message)
    {
        photonView.RPC("PostMessagePlayer", PhotonTargets.All, PhotonNetwork.playerName, message);
    }

    [PunRPC]
    private void PostMessagePlayer(string player_name, string message)
    {
        PostLine(player_name + ": " + message, message_color);
    }

    public void PostWarning(string message)
    {
        PostLine(message, warning_color);
    }

    public void PostGreenMessage(string message)
    {
        PostLine(message, green_color);
    }

    public void PostMessagePrivateProp(string owner)
    {
        PostWarning(Localization.Instance.GetWord("PrivatProp") + " " + owner);
    }

    private void PostLine(string line, Color color)
    {
        Text text = new GameObject("Message").AddComponent<Text>();
        text.text = line;
        text.color = color;
        text.transform.SetParent(gui_manager.chat);
    }

    #endregion
}
