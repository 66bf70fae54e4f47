using UnityEngine;

//This script helps improve car handling, keeps it on the track, and does nothing (sadly) for helping it traverse terrain
public class CarAssists : MonoBehaviour
{
    //car and controller being hooked up to and its rigidbody
    private Car car;
    private CarInput carInput;
    private WheelsContainer wheelsContainer;
    private TrackProgressPlayer playerProgress;
    private Rigidbody rb;

    [Header("Required info for assistance")]
    [SerializeField] private LayerMask groundLayer;

    //left and right wall checks
    [SerializeField] private Transform leftCheck, rightCheck;

    //bonnet is the area we apply our slow down force to
    [SerializeField] private Transform bonnet;

    //how long the player's steering has been locked to maximum power
    private float preventLeanTime = 0;
    [SerializeField] private float driftTimeBonus, steerTime, maxGroundDistance, minDot;
    [SerializeField] private Vector3 rotationCorrection;

    //speed of the car during the previous physics step
    private float lastFrameMag;

    //world up axis, which we base many of our calculations on
    private Vector3 worldUp = new Vector3(0, 1, 0);
    //self-explanatory
    [Header("Modifiable Values")]
    [SerializeField] private float antiRoll = 5000.0f;
    //downforce encourages us to stay on the road
    [SerializeField] private float downforce = 200.0f;
    //maximum speed we fall when slowing down (as a percentage)
    [Range(0, 100)]
    [SerializeField] private float speedReductionPercentage = 5.0f;
    //topspeed multiplier downhill
    [SerializeField] private float downHillMultiplier = 1.2f;
    //how quickly wenormalize our car movement (left-right) while driving in the air
    [SerializeField] private float straightChangeRate = 0.2f;

    private float TopSpeed => car.TopSpeed;

    //checks whether the tires are touching the ground
    private bool grounded => wheelsContainer.grounded;
    private bool allWheelsOnGround => wheelsContainer.allWheelsOnGround;

    //catch components on start
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        car = GetComponent<Car>();
        carInput = GetComponent<CarInput>();
        wheelsContainer = GetComponentInChildren<WheelsContainer>();
        playerProgress = GetComponent<TrackProgressPlayer>();

        lastFrameMag = rb.velocity.magnitude;
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        DriftBoost();

        AntiRoll();
        ApplySlowDownForce();

        StraightenInAir();

        // Recorded after every assist has run, so the next step's speed cap compares against the
        // already capped speed.
        lastFrameMag = rb.velocity.magnitude;
    }

    /// <summary>
    /// Adds up time spent at full steering lock. On release, a hold of at least driftTimeBonus
    /// seconds gives a forward push scaled by mass, seconds held and current speed. For example,
    /// mass 1000, 2 s held and speed 20 give 40000 for that one physics step.
    /// </summary>
    private void DriftBoost()
    {
        // Exact equality means only a full-lock value counts; an analog reading just under 1 never
        // builds up time.
        if (Mathf.Abs(carInput.Steer) == 1)
        {
            steerTime += Time.fixedDeltaTime;
        }

        if (Mathf.Abs(carInput.Steer) < 1 && (steerTime > 0))
        {
            float appliedAmount = steerTime;
            // Cleared before the threshold check, so a hold that is too short is thrown away
            // rather than carried into the next hold.
            steerTime = 0;
            if (appliedAmount < driftTimeBonus)
            {
                return;
            }
            else
            {
                rb.AddForce(transform.forward * rb.mass * appliedAmount * rb.velocity.magnitude, ForceMode.Force);
            }
        }
    }


    private void AntiRoll()
    {
        foreach (AxleInfo axleInfo in wheelsContainer.Axles)
        {
            WheelCollider leftWheel = axleInfo.leftWheel;
            WheelCollider rightWheel = axleInfo.rightWheel;

            WheelHit hit;

            // A wheel off the ground counts as fully extended (1.0).
            float leftWheelTravel = 1.0f, rightWheelTravel = 1.0f;

            bool bLeftGround = axleInfo.leftWheel.GetGroundHit(out hit);
            bool bRightGround = axleInfo.rightWheel.GetGroundHit(out hit);

            if (bLeftGround == bRightGround)
                continue;

            if (bLeftGround)
            {
                leftWheel.GetGroundHit(out hit);
                leftWheelTravel = (-leftWheel.transform.InverseTransformPoint(hit.point).y - leftWheel.radius) / (leftWheel.suspensionDistance);
            }

            if(bRightGround)
            {
                rightWheelTravel = (-rightWheel.transform.InverseTransformPoint(hit.point).y - rightWheel.radius) / (rightWheel.suspensionDistance);
            }

            // The force grows with the difference in travel. For example, travel 1.0 against 0.4
            // with antiRoll 5000 gives 3000.
            float antiRollAmount = (leftWheelTravel - rightWheelTravel) * antiRoll;

            if (!bLeftGround)
            {
                // The force goes only on the wheel that is off the ground, pushing it back down
                // toward the road.
                rb.AddForceAtPosition(leftWheel.transform.up * -antiRollAmount, leftWheel.transform.position);
            }

            if (!bRightGround)
            {
                rb.AddForceAtPosition(rightWheel.transform.up * antiRollAmount, rightWheel.transform.position);
            }
        }
    }

    //redirects us along the track when we hit a wall head on
    private void OnCollisionEnter(Collision collision)
    {
        if (playerProgress == null)
            return;

        // The wall check matches the layer by its name, so the wall layer must be called exactly
        // "Wall".
        if (LayerMask.LayerToName(collision.collider.gameObject.layer) != "Wall")
            return;

        Vector3 wallNormal = new Vector3();
        foreach (ContactPoint contact in collision.contacts)
        {
            wallNormal += contact.normal;
        }
        wallNormal /= collision.contacts.Length;

        // A positive value means the car's nose points into the wall.
        float headOnDot = Vector3.Dot(-transform.forward, wallNormal);

        //ignore surfaces that are more floor than wall
        if (Vector3.Dot(transform.up, wallNormal) > 0.3f)
            return;

        if (headOnDot > 0)
        {
            // Once the car is past halfway to the next checkpoint, it aims at the one after that
            // so it is not steered backwards.
            int guidingCheckPoint = playerProgress.GetRatioFromNextPoint() < 0.5f ? 1 : 2;
            Transform nextCheckPoint = playerProgress.GetCheckPointAt(playerProgress.LatestCheckPoint + guidingCheckPoint);
            Vector3 moveVector = (nextCheckPoint.position - transform.position).normalized;

            // Keeps the impact speed but points it along the wall plane toward the chosen
            // checkpoint.
            rb.velocity = collision.relativeVelocity.magnitude * Vector3.ProjectOnPlane(moveVector, wallNormal);
            // Also pushes the car away from the wall, scaled by mass and impact speed.
            rb.AddForce(wallNormal * rb.mass * collision.relativeVelocity.magnitude);
        }
    }

    //applies downforce
    private void ApplySlowDownForce()
    {
        RaycastHit hit;
        Vector3 normalFromGround = new Vector3(0, 1, 0);
        // Downforce rises linearly with speed relative to top speed. For example, speed 15, top
        // speed 30, downforce 200 and mass 1000 give 100000, or 2000 after the 0.02 s step factor.
        float downForceAmount = rb.velocity.magnitude / (TopSpeed) * downforce * rb.mass;
        
        //adds downforce accordingly
        if (grounded)
            rb.AddForceAtPosition(-transform.up * downForceAmount * Time.fixedDeltaTime, bonnet.position, ForceMode.Force);
        //calculate how far we can be to the track and add the force accordingly, especially when going upside down.
        else if (!grounded && Physics.Raycast(transform.position, -transform.up, out hit, 20, groundLayer))
        {
            // In the air above ground within 20 units, the pull follows the surface normal and
            // grows with the distance to it.
            rb.AddForce(-hit.normal * downForceAmount * Time.fixedDeltaTime * hit.distance, ForceMode.Force);
        }
        else
        {
            // With no ground below, the pull is straight down in world space.
            rb.AddForce(-normalFromGround * downForceAmount * Time.fixedDeltaTime, ForceMode.Force);
        }
        
        //slow us down if we go too fast
        float topSper = Mathf.Pow(TopSpeed, 2);
        // Squared values avoid a square root. The cap only applies while a wheel is on a
        // ground-layer surface.
        if(rb.velocity.sqrMagnitude > topSper && grounded)
        {
            if(rb.velocity.y > -4)
            {
                if(rb.velocity.magnitude > lastFrameMag)
                {
                    // Above top speed on level ground or uphill, the car may hold or lose speed
                    // but never gain more than it had last step.
                    rb.velocity = rb.velocity.normalized * lastFrameMag;
                }                
            }
            else
            {
                // Falling faster than 4 units per second allows up to TopSpeed times
                // downHillMultiplier, for example 30 × 1.2 = 36.
                if(rb.velocity.sqrMagnitude > Mathf.Pow(TopSpeed * downHillMultiplier, 2))
                {
                    rb.velocity = rb.velocity.normalized * TopSpeed * downHillMultiplier;
                }
            }
        }
    }

    //function to straighten us up in the air so we don't just spin around and look ridiculous. It's pretty well done honestly even if the code is horrible
    private void StraightenInAir()
    {
        if (!grounded)
        {
            Vector3 upAxis = new Vector3(0, 1, 0);
            Vector3 rightAxis = new Vector3(1, 0, 0);
            Vector3 forwardAxis = new Vector3(0, 0, 1);

            float dotForward = Vector3.Dot(transform.forward, forwardAxis);
            float dotRight = Vector3.Dot(transform.right, rightAxis);
            float dotUp = Vector3.Dot(transform.up, upAxis);

            
            // A value of zero or less turns off surface alignment, so the car always rights itself
            // against the world axes.
            if (maxGroundDistance > 0)
            {
                RaycastHit hit;
                //by directing the raycast source towards the direction the car is traveling, we mean we can better encapsulate the situations where we're
                //turning in the air close to the ground but traveling in the opposite direction
                if (Physics.Raycast(transform.position, (-upAxis + rb.velocity).normalized, out hit, maxGroundDistance, groundLayer))
                {
                    //there's only a certain range at which we raycast off the ground, preferred this to raw Physics.raycastall
                    if (Vector3.Dot(hit.normal, upAxis) >= minDot)
                    {
                        // Near a surface flat enough to pass minDot, the car lines up with that
                        // surface instead of world up.
                        dotForward = Vector3.Dot(transform.forward, hit.normal);
                        dotRight = Vector3.Dot(transform.right, hit.normal);
                        dotUp = Vector3.Dot(transform.up, hit.normal);
                    }
                }
            }
                               
            // The yaw target follows the direction of travel.
            Quaternion targetRotation = Quaternion.LookRotation(upAxis, rb.velocity);

            //stabilization force
            Vector3 localAngularVelocity = transform.InverseTransformDirection(rb.angularVelocity);
            // Each axis gets a correction term minus damping of its local spin, and the damping is
            // scaled by dotUp squared. Yaw is only corrected above a speed of about 3.16
            // (sqrMagnitude 10). Acceleration mode ignores mass.
            rb.AddRelativeTorque(new Vector3(dotForward * (1 - Mathf.Abs(dotRight)) * rotationCorrection.x - localAngularVelocity.x * Mathf.Pow(dotUp, 2) * 10,
                rb.velocity.sqrMagnitude > 10 
                ? Vector3.Dot(transform.forward, targetRotation*Vector3.right) * Mathf.Abs(dotUp) * rotationCorrection.y - localAngularVelocity.y * Mathf.Pow(dotUp, 2) * 10 : 0,
                -dotRight * (1 - Mathf.Abs(dotForward)) * rotationCorrection.z - localAngularVelocity.z * Mathf.Pow(dotUp, 2) * 10), ForceMode.Acceleration);
        }
    }
}
