/*
 * Bundles the aeroplane's controller, input and audio, which Vehicle toggles as a driver enters or
 * leaves.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Aeroplane;

[System.Serializable]
public class AeroplaneSetup {
    public AeroplaneController aeroplane_controller;
    public AeroplaneUserControl2Axis aeroplane_user_control;
    public AeroplaneAudioNetwork aeroplane_audio;
}
