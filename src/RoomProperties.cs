/*
 * Static accessors for the room's custom properties, keyed by PropiertiesKeys. Each setter sends a
 * one-entry Hashtable, which changes only that key. The getters unbox the stored value directly,
 * so they need the key already set with a value of the matching type.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class RoomProperties : MonoBehaviour 
{
    public enum GameMode
    {
        Building_Free,
        Building_Private
    }

    public static void SetMaxProps(int count)
    {
        Hashtable props = new Hashtable() { { PropiertiesKeys.MaxPropsKey, count } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static int GetMaxProps()
    {
        return (int)PhotonNetwork.room.customProperties[PropiertiesKeys.MaxPropsKey];
    }

    public static void SetPropsCount(int count)
    {
        Hashtable props = new Hashtable() { { PropiertiesKeys.PropsCountKey, count } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static void AddPropsCount(int count)
    {
        // Read-modify-write from the local copy of the room properties: a count of 5 with
        // AddPropsCount(-1) is sent as 4.
        int temp_count = GetPropsCount() + count;
        Hashtable props = new Hashtable() { { PropiertiesKeys.PropsCountKey, temp_count } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static int GetPropsCount()
    {
        return (int)PhotonNetwork.room.customProperties[PropiertiesKeys.PropsCountKey];
    }

    public static void SetMaxVehicles(int count)
    {
        Hashtable props = new Hashtable() { { PropiertiesKeys.MaxVehiclesKey, count } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static int GetMaxVehicles()
    {
        return (int)PhotonNetwork.room.customProperties[PropiertiesKeys.MaxVehiclesKey];
    }

    public static void SetVehiclesCount(int count)
    {
        Hashtable props = new Hashtable() { { PropiertiesKeys.VehiclesCountKey, count } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static void AddVehiclesCount(int count)
    {
        int temp_count = GetVehiclesCount() + count;
        Hashtable props = new Hashtable() { { PropiertiesKeys.VehiclesCountKey, temp_count } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static int GetVehiclesCount()
    {
        return (int)PhotonNetwork.room.customProperties[PropiertiesKeys.VehiclesCountKey];
    }

    public static GameMode GetGameMode()
    {
        // The mode is stored as an int and cast back through int; with this enum, Building_Free is
        // 0 and Building_Private is 1.
        return (GameMode)(int)PhotonNetwork.room.customProperties[PropiertiesKeys.GameMode];
    }

    public static int GameModeToInt(GameMode mode)
    {
        // Gives the int form that GetGameMode expects to find in the room properties.
        return (int)mode;
    }

    public static void SetPvP(bool value)
    {
        Hashtable props = new Hashtable() { { PropiertiesKeys.PvPKey, value } };
        PhotonNetwork.room.SetCustomProperties(props);
    }

    public static bool GetPvP()
    {
        // Rocket checks this before applying explosion damage to players.
        return (bool)PhotonNetwork.room.customProperties[PropiertiesKeys.PvPKey];
    }
}
