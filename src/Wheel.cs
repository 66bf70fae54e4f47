using UnityEngine;

/// <summary>
/// One wheel of the car as WheelsContainer sets it up: its collider, the graphic that follows it,
/// the graphic's resting local position, and whether it steers or drives.
/// </summary>
[System.Serializable]
public class Wheel
{
    public WheelCollider wheelCollider;
    public Transform wheelGraphic;
    public Vector3 extensionPoint;
    public bool steerWheel;
    public bool driveWheel;
}
