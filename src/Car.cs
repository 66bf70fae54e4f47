using UnityEngine;

/// <summary>
/// The car controller on the car prefab. It turns CarInput's throttle and steering into wheel
/// torque and steer angles on the axles of its WheelsContainer, and puts the car back on the track.
/// </summary>
public class Car : MonoBehaviour
{
    [SerializeField] float topSpeed = 30f, motorTorque = 1500f, brakeTorque = 3000f;
    /// <summary>
    /// Below this forward speed a brake press drives backwards instead of braking.
    /// </summary>
    [SerializeField] float reverseBelowSpeed = 0.5f;

    CarInput carInput;
    WheelsContainer wheelsContainer;
    Rigidbody rb;
    Transform cameraFocus;
    TrackProgressPlayer progressPlayer;
    TrackProgressManager trackProgress;

    public CarInput input { get { return carInput; } }

    public float TopSpeed { get { return topSpeed; } }

    /// <summary>
    /// The child the race cameras follow and look at.
    /// </summary>
    public Transform CameraFocus { get { return cameraFocus; } }

    /// <summary>
    /// Speed along the car's nose: negative while rolling backwards.
    /// </summary>
    public float Speed
    {
        get
        {
            if (rb == null)
            {
                return 0f;
            }
            return transform.InverseTransformDirection(rb.velocity).z;
        }
    }

    /// <summary>
    /// True while the car faces against the track, from its latest checkpoint to the next.
    /// </summary>
    public bool wrongway
    {
        get
        {
            if (progressPlayer == null)
            {
                return false;
            }
            Vector3 trackDirection = progressPlayer.GetDirectionToNextPoint(progressPlayer.LatestCheckPoint);
            if (trackDirection.sqrMagnitude < 0.0001f)
            {
                return false;
            }
            return Vector3.Dot(transform.forward, trackDirection) < 0f;
        }
    }

    private void Awake()
    {
        FindComponents();
    }

    /// <summary>
    /// Safe to run again: ResetProgress can be called before this car's first frame.
    /// </summary>
    private void FindComponents()
    {
        if (rb == null)
            rb = GetComponent<Rigidbody>();
        if (carInput == null)
            carInput = GetComponent<CarInput>();
        if (wheelsContainer == null)
            wheelsContainer = GetComponentInChildren<WheelsContainer>();
        if (progressPlayer == null)
            progressPlayer = GetComponent<TrackProgressPlayer>();
        if (cameraFocus == null)
            cameraFocus = transform.Find("cameraFocus");
    }

    private void FixedUpdate()
    {
        if (carInput == null || wheelsContainer == null || wheelsContainer.Axles == null)
        {
            return;
        }

        float speed = Speed;
        float throttle = carInput.Throttle;

        // Full lock at rest, narrowing to minTurn at top speed.
        float speedFraction = Mathf.Clamp01(Mathf.Abs(speed) / topSpeed);
        float turnAngle = wheelsContainer.maxTurn + (wheelsContainer.minTurn - wheelsContainer.maxTurn) * speedFraction;

        // Negative throttle brakes while the car still rolls forward, and reverses once it has
        // (almost) stopped.
        bool braking = throttle < 0f && speed > reverseBelowSpeed;

        foreach (AxleInfo axle in wheelsContainer.Axles)
        {
            if (axle.steering)
            {
                float steerAngle = carInput.Steer * turnAngle;
                axle.leftWheel.steerAngle = steerAngle;
                axle.rightWheel.steerAngle = steerAngle;
            }

            if (axle.motor)
            {
                float torque = braking ? 0f : throttle * motorTorque;
                axle.leftWheel.motorTorque = torque;
                axle.rightWheel.motorTorque = torque;
            }

            float brake = braking ? brakeTorque : 0f;
            axle.leftWheel.brakeTorque = brake;
            axle.rightWheel.brakeTorque = brake;
        }
    }

    /// <summary>
    /// Puts the car on its latest checkpoint facing the next one, at rest. The race start and the
    /// Cancel button both use it; the lap clock and checkpoint progress are left as they are.
    /// </summary>
    public void ResetProgress()
    {
        FindComponents();
        if (trackProgress == null)
            trackProgress = FindObjectOfType<TrackProgressManager>();

        if (trackProgress != null && trackProgress.checkpointCount > 0)
        {
            int checkPoint = progressPlayer != null ? progressPlayer.LatestCheckPoint : 0;
            trackProgress.SetTransformToCheckPoint(transform, checkPoint);
        }

        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }
}
