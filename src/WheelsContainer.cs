using System.Collections.Generic;
using UnityEngine;

//class for defining our wheel friction curve, which we can apply in different axles (although in unity's wheel physics it's worthless)
[System.Serializable]
public class friction
{
    public float extremumSlip = 1f;
    public float extremumValue = 6f;
    public float asymptoteSlip = 2f;
    public float asymptoteValue = 5f;
    public float stiffness = 1f;
}

//the axle info that we work with when managing wheels
[System.Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public bool motor; // is this wheel attached to motor?
    public bool steering; // does this wheel apply steer angle?
}

//script handling all our axles and wheel related functions
public class WheelsContainer : MonoBehaviour
{
    //Axle info for each driven wheel(we use two dimensional axles, one for the left one for the right)
    [Header("Different Wheel Collections")]
    [SerializeField] private AxleInfo[] axles;

    //friction curve for the wheels
    private WheelFrictionCurve wFrictionCurve;
    [SerializeField] private friction frictionSettings;

    //we work with different info inside this script, and this is used to store the radius when we create the wheel
    [SerializeField] private float wheelRadius;

    //the layer of the ground we drive on
    [SerializeField] private LayerMask groundLayer;

    //catch rigidbody component
    private Rigidbody rb;

    //slip threshold determines how much sideways slip is allowed, and a high(er) threshold causes us to apply less brake on tires and allows for more slip (1.0 being effectively maximum slip)
    [Header("Slip Threshold")]
    [Tooltip("higher allows for more tire slip and applies less brake upon each wheel")]
    [SerializeField] [Range(0, 1)] private float forwardSlipThreshold = 0.955f;

    //a bunch of variables that control the car's suspension
    [Header("initial wheel variables")]
    [SerializeField] private float suspensionDamper = 1000;
    [SerializeField] private float suspensionRangeFront = 0.3f;
    [SerializeField] private float suspensionRangeRear = 0.5f;
    [SerializeField] private float suspensionSpringFront = 9000;
    [SerializeField] private float suspensionSpringRear = 11000;
    [SerializeField] [Range(0, 1)] private float suspensionRestPoint = 0.7f;

    //list of wheels to work from
    private List<Wheel> wheels = new List<Wheel>();

    [Header("Turning angles")]
    [SerializeField] private float maximumTurn = 17;
    [SerializeField] private float minimumTurn = 10;



    //access to axle info, for whatever reason
    public AxleInfo[] Axles { get => axles; }

    //get count of wheels
    [SerializeField] public int wheelCount { get => wheels.Count; }

    //get list of actual wheels (as opposed to list of axles)
    public List<Wheel> Wheels { get => wheels; }

    //get wheel radius
    public float WheelRadius { get => wheelRadius; }

    public float maxTurn { get => maximumTurn; }
    public float minTurn { get => minimumTurn; }

    //check if all wheels are on ground
    public bool allWheelsOnGround {
        get {
            bool condition = true;

            foreach (Wheel wheel in wheels)
            {
                // The assignment stops at the first airborne wheel. An empty wheel list counts as
                // all grounded.
                if (!(condition = wheel.wheelCollider.isGrounded))
                    break;
            }

            return condition;
        }
    }

    //another method used to check if wheels are on ground
    public bool grounded
    {
        get
        {
            bool condition = false;

            foreach (Wheel wheel in wheels)
            {
                WheelHit hit;
                condition = wheel.wheelCollider.GetGroundHit(out hit);

                if (condition)
                {
                    // This only matches when groundLayer holds exactly this one layer; a mask with
                    // several layers never matches.
                    if (Mathf.Pow(2, hit.collider.gameObject.layer) == groundLayer.value)
                    {
                        break;
                    }
                    else
                    {
                        condition = false;
                    }
                }
            }

            // True once any wheel touches a ground-layer collider. False with no wheels.
            return condition;
        }
    }

    void Awake()
    {
        // The container must be a child of the object carrying the Rigidbody.
        rb = transform.parent.GetComponent<Rigidbody>();

        SetupWheelColliders();
    }

    void Start()
    {

    }

    void FixedUpdate()
    {
        //react to how steep we are
        for (int i = 0; i < axles.Length; i ++)
        {
            // Friction is reapplied every physics step, so inspector changes take effect while
            // playing.
            SetSideFriction(i);
        }

    }

    //wheel graphics and tilts and such is done in late update so we can take in the starting input from update and final position from fixedupdate instead of having to react to fixedupdate's report on itself
    void LateUpdate()
    {
        UpdateWheelGraphics();
    }

    public void UpdateWheelGraphics()
    {
        foreach (Wheel wheel in wheels)
        {
            //get the wheel's steer value, does nothing otherwise
            float steering = wheel.wheelCollider.steerAngle;
            Vector3 p;
            Quaternion q;
            //get the info on the unmodified wheelcollider transform
            wheel.wheelCollider.GetWorldPose(out p, out q);

            //change the rotation of a wheel graphic to the rotation of its collider
            wheel.wheelGraphic.rotation = q;
            //handle steering wheels drifting
            if (wheel.steerWheel)
            {
                Vector3 steerWheelModifiedEulers = wheel.wheelGraphic.localEulerAngles;

                steerWheelModifiedEulers.z = 0;
                // Doubles the visible steer angle and removes roll. A collider at 10° shows 20°,
                // and 350° becomes 700°, which wraps to -20°.
                steerWheelModifiedEulers.y *= 2;

                wheel.wheelGraphic.localEulerAngles = steerWheelModifiedEulers;
            }
        }
    }

    private void SetSideFriction(int axleIndex)
    {
        if (axleIndex < 0 || axleIndex >= axles.Length)
        {
            return;
        }

        WheelFrictionCurve fLeft = axles[axleIndex].leftWheel.sidewaysFriction;
        fLeft.extremumSlip = frictionSettings.extremumSlip;

        fLeft.extremumValue = frictionSettings.extremumValue;
        // The last axle gets less grip so it lets go first. Defaults 6 and 1 become 5 and 0.9.
        if (axleIndex == axles.Length - 1)
        {
            fLeft.extremumValue *= 5f / 6f;
            fLeft.extremumSlip *= 0.9f;
        }

        fLeft.asymptoteSlip = frictionSettings.asymptoteSlip;
        fLeft.asymptoteValue = frictionSettings.asymptoteValue;
        fLeft.stiffness = frictionSettings.stiffness;
        axles[axleIndex].leftWheel.sidewaysFriction = fLeft;
        // Both wheels on an axle share one curve.
        axles[axleIndex].rightWheel.sidewaysFriction = fLeft;
    }

    void SetupWheelColliders()
    {
        SetupWheelFrictionCurve();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform trans = transform.GetChild(i);
            // Every child except the last two is a front wheel. Children must be ordered left,
            // right per axle, front first; with four children, 0 and 1 are front and 2 and 3 are
            // rear.
            bool frontWheel = i < transform.childCount - 2 ? true : false;
            wheels.Add(SetupWheel(trans, frontWheel));
        }

        // With an odd count, axles keeps its serialized value and the error is logged.
        if (wheels.Count % 2 == 0)
        {
            axles = new AxleInfo[wheels.Count / 2];

            for (int i = 0; i < axles.Length; i++)
            {
                axles[i] = new AxleInfo();
                axles[i].leftWheel = wheels[i * 2].wheelCollider;
                axles[i].rightWheel = wheels[i * 2 + 1].wheelCollider;
                axles[i].steering = wheels[i * 2].steerWheel;
                axles[i].motor = wheels[i * 2].driveWheel;

                SetSideFriction(i);
            }
        }
        else
        {
            Debug.LogError("uneven wheel count!");
        }
    }

    private void SetupWheelFrictionCurve()
    {
        wFrictionCurve = new WheelFrictionCurve();
        wFrictionCurve.extremumSlip = frictionSettings.extremumSlip;
        wFrictionCurve.extremumValue = frictionSettings.extremumValue;
        wFrictionCurve.asymptoteSlip = frictionSettings.asymptoteSlip;
        wFrictionCurve.asymptoteValue = frictionSettings.asymptoteValue;
        wFrictionCurve.stiffness = frictionSettings.stiffness;
    }

    /// <summary>
    /// Returns the first child without a WheelCollider, or null when every child has one.
    /// </summary>
    private Transform GetWheelGraphic(Transform p)
    {
        for (int i = 0; i < p.childCount; i++)
        {
            if (p.GetChild(i).GetComponent<WheelCollider>() == null)
            {
                return p.GetChild(i);
            }
        }

        return null;
    }

    private Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel)
    {
        //set up each wheel
        Wheel wheelInfo = new Wheel();
        wheelInfo.wheelCollider = wheelTransform.GetComponentInChildren<WheelCollider>();
        wheelInfo.wheelGraphic = GetWheelGraphic(wheelTransform);
        wheelInfo.extensionPoint = wheelInfo.wheelGraphic.localPosition;
        // The radius is measured once from the first wheel's renderer and shared by all wheels. A
        // positive inspector value skips the measurement.
        if(wheelRadius <= 0)
            wheelRadius = wheelInfo.wheelGraphic.GetComponentInChildren<Renderer>().bounds.size.y / wheelInfo.wheelGraphic.localScale.magnitude * 2.2f;

        //set our distance as specified previously, just to have some wiggle room
        if (isFrontWheel)
        {
            wheelInfo.wheelCollider.suspensionDistance = suspensionRangeFront;
        }
        else
        {
            wheelInfo.wheelCollider.suspensionDistance = suspensionRangeRear;
        }

        //establish springs on each wheel
        JointSpring sus = wheelInfo.wheelCollider.suspensionSpring;
        if (isFrontWheel)
        {
            sus.spring = suspensionSpringFront;
        }
        else
        {
            sus.spring = suspensionSpringRear;
        }

        //apply settings to springs
        sus.damper = suspensionDamper;
        // The rest point is a fraction of suspensionDistance; 0.7 rests the wheel at 70% of its
        // travel.
        sus.targetPosition = suspensionRestPoint;
        wheelInfo.wheelCollider.suspensionSpring = sus;
        wheelInfo.wheelCollider.radius = wheelRadius;

        //driving wheels on this vehicle are rear
        if (isFrontWheel)
        {
            // Front wheels steer and rear wheels drive; axle steering and motor flags are copied
            // from these.
            wheelInfo.steerWheel = true;
        }
        else
        {
            wheelInfo.driveWheel = true;
        }

        //return the info of this one wheel on this axle
        return wheelInfo;
    }
}
