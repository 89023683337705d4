/*
 * Holds the helicopter controller that Vehicle seats and unseats the driver through.
 */
using UnityEngine;

[System.Serializable]
public class HelicopterSetup
{
    public HelicopterController helicopter_controller;
}
