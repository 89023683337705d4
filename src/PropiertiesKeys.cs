/*
 * String keys for the room's custom properties; RoomProperties reads and writes the count, limit,
 * game-mode and PvP entries through them.
 */
using UnityEngine;

public class PropiertiesKeys
{
    public const string MapKey = "Map";
    public const string GameMode = "GameMode";

    public const string Password = "Password";

    public const string MaxPropsKey = "MaxProps";
    public const string PropsCountKey = "PropsCount";

    public const string MaxVehiclesKey = "MaxVehicles";
    public const string VehiclesCountKey = "VehiclesCount";

    public const string PvPKey = "PvP";
}
