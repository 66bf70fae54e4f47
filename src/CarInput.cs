using UnityEngine;

//this scriot is incharge of taking our input and sending it to where it needs to be
public class CarInput : MonoBehaviour
{
    //protected variables of throttle and steering
    [SerializeField] protected float throttle, steer;

    //components catch
    [SerializeField] protected Car car;

    //variables related to how our car reverses
    protected float reversingTimer = 0;
    private bool ready = false;
    protected float reversingThreshold = 0.5f;

    public float Throttle { get => throttle; }
    public float Steer { get => steer; }
    public bool Ready => ready;

    //public function for toggling on and off our steering and throttle
    public void UpdateReadyStatus(bool _ready)
    {
        ready = _ready;
    }

    //catch our car component
    protected virtual void Start()
    {
        // Starting at the threshold means no forced reverse happens at spawn.
        reversingTimer = reversingThreshold;

        if (car == null)
        {
            car = GetComponent<Car>();
        }
    }

    //handle input inside update
    protected virtual void LateUpdate()
    {
        //zero out output if not ready
        if (car == null || !ready)
        {
            // Outputs are zeroed every frame while not ready, so the car coasts.
            throttle = 0;
            steer = 0;
            return;
        }

        if (ControlFreak2.CF2Input.GetButtonDown("Cancel"))
        {
            car.ResetProgress();
        }

        
        //check throttle background
        if ((ControlFreak2.CF2Input.GetButton("LeftBrake") && ControlFreak2.CF2Input.GetButton("RightBrake")) || ControlFreak2.CF2Input.GetAxis("Vertical") < 0)
        {
            throttle = -1;

            if (car.Speed < 0)
            {
                // Braking while already rolling backwards restarts the reversing window.
                reversingTimer = 0;
            }
        }
        else
        {
            // With no brake input, throttle is always full forward.
            throttle = 1;
        }

        // Inside the window (0.5 s by default), throttle is held at -1. Once speed is above -1 the
        // window closes, but this frame still brakes.
        if (reversingTimer < reversingThreshold)
        {
            //break once car is going slowly enough
            if (car.Speed > -1)
            {
                reversingTimer = reversingThreshold;
            }

            throttle = -1;
            reversingTimer += Time.deltaTime;
        }


        //update steering
        steer = ControlFreak2.CF2Input.GetAxis("Horizontal");
    }
}
