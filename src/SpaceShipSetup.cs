/*
 * Holds the space ship controller that Vehicle seats and unseats the driver through.
 */
using UnityEngine;

[System.Serializable]
public class SpaceShipSetup
{
    public SpaceShipController space_ship_controller;
}
