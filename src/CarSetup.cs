/*
 * Holds a car's controller, input and audio for Vehicle to toggle.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

[System.Serializable]
public class CarSetup {
    public CarController car_controller;
    public CarUserControl car_user_control;
    public CarAudio car_audio;
}
