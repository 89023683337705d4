/*
 * Switches menu panels around the Photon connection. Connect starts connecting and hides the main
 * menu. Once in the lobby, either at once or through the OnJoinedLobby callback, the multiplayer
 * panel opens, after an interstitial ad when Reklama has one loaded. A disconnect restores the
 * main menu and hides the other panels.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour {
    public GameObject main_menu;
    public GameObject multiplayer_panel;
    public GameObject connect;
    public GameObject shop;
    bool connecting_process = false;
    Reklama reklama;

    void Awake()
    {
        reklama = GetComponent<Reklama>();
    }

    public void Connect()
    {
        PhotonNetwork.logLevel = PhotonLogLevel.Informational;
        // Application.version is passed as the Photon game version, so only clients with the same
        // version share rooms.
        PhotonNetwork.ConnectUsingSettings(Application.version);
        connecting_process = true;
        main_menu.SetActive(false);
        // When already in the lobby, OnJoinedLobby will not fire again, so the panel is opened
        // here; otherwise the connect panel stays up until the callback.
        if (PhotonNetwork.insideLobby)
        {
            if (reklama.InterstitialIsLoaded())
            {
                // The coroutine is started by name so it can be stopped by name, keeping only one
                // ad-then-panel sequence running.
                StopCoroutine("ActiveMenuWithReklam");
                StartCoroutine("ActiveMenuWithReklam");
            }
            else
            {
                multiplayer_panel.SetActive(true);
            }                
        }
        else
        {
            connect.SetActive(true);
        }
    }

    void OnDisconnectedFromPhoton()
    {
        multiplayer_panel.SetActive(false);
        connect.SetActive(false);
        main_menu.SetActive(true);
        shop.SetActive(false);

    }

    public void ActiveShop(bool active)
    {
        main_menu.SetActive(!active);
        shop.SetActive(active);
    }

    IEnumerator ActiveMenuWithReklam()
    {
        reklama.ShowInterstitial();
        // Half-second pause after the ad is shown before the panel appears.
        yield return new WaitForSeconds(0.5f);
        multiplayer_panel.SetActive(true);
    }
   
    void OnJoinedLobby()
    {
        // Ignores lobby joins that Connect did not start.
        if (connecting_process)
        {
            if (reklama.InterstitialIsLoaded())
            {
                StopCoroutine("ActiveMenuWithReklam");
                StartCoroutine("ActiveMenuWithReklam");
            }
            else
            {
                multiplayer_panel.SetActive(true);
            }
            connect.SetActive(false);
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void OpenVk()
    {
        Application.OpenURL("http://vk.com/demo_group");
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("https://developer.example/privacy-policy/");
    }

    public void ShowToastMessage(string message)
    {
        GlobalCommand.ShowMessageToast(message);
    }
}
