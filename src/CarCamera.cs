/*
 * Aims every virtual camera in the container at the car's cameraFocus child, then each frame
 * scrubs a timeline according to the car's forward speed. Start runs Initialize, which finds the
 * car if no target is set and caches its Car, CarInput and Rigidbody. LateUpdate reads those
 * cached parts, so Initialize must come first. When the start timeline reaches its end while
 * playing, the car is marked ready and the speed-driven timeline starts from its midpoint.
 */
using UnityEngine.SceneManagement;
using Cinemachine;
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarCamera : MonoBehaviour
{
    [SerializeField]
    private Vector3 followOffset = new Vector3(0.0f, 3.0f, -10.0f);
    [SerializeField]
    private Vector3 followOffsetAddition = new Vector3(0.0f, 5.0f, 0f);
    [SerializeField]
    private Vector3 followOffsetReverse = new Vector3(0.0f, 0.0f, -10.0f);

    public float height = 1f;
    public float positionDamping = 3f;
    public float velocityDamping = 3f;
    public float distance = 4f;
    public LayerMask ignoreLayers = -1;
    Vector3 prevVelocity = Vector3.zero;

    [SerializeField]
    PlayableDirector playingDirector, startDirector;
    [SerializeField]
    CinemachineVirtualCamera cineCam;

    public Transform target;

    Rigidbody carRB;
    Car car;
    CarInput input;
    LayerMask raycastLayers = -1;
    Vector3 currentVelocity = Vector3.zero;
    [SerializeField]
    CarUI carUI;

    [SerializeField]
    GameObject VirtualCameraContainer;

    float speedFactor;

    void GetCar()
    {
        target = FindObjectOfType<Car>().transform;

    }
    void Start()
    {
        Initialize();
    }
    void Initialize()
    {
        if (target == null)
        {
            GetCar();
        }

        // Input doubles as the initialized flag, so a repeat call keeps the cached components and
        // camera targets.
        if (input != null)
            return;

        input = target.GetComponent<CarInput>();
        car = target.GetComponent<Car>();
        carRB = target.GetComponent<Rigidbody>();
        // Inverting the mask keeps every layer not ignored; with the default of -1 (all bits set)
        // the result is 0.
        raycastLayers = ~(int)ignoreLayers;

        Camera mycam = GetComponent<Camera>();

        mycam.targetDisplay = 0;

        Transform t = target.Find("cameraFocus");
        CinemachineVirtualCameraBase[] cms = VirtualCameraContainer.GetComponentsInChildren<CinemachineVirtualCameraBase>();
        foreach (CinemachineVirtualCameraBase cm in cms)
        {
            cm.Follow = t;
            cm.LookAt = t;
        }


    }

    [Header("Camera Offset change speeds")]
    [SerializeField] float easeInAccelerateSpeed = 1f;
    [SerializeField] float easeOutAccelerateSpeed = .2f;
    [SerializeField] float easeInReverseSpeed = 1f;
    [SerializeField] float easeOutReverseSpeed = .4f;
    float lastDir = 1;

    void UpdateCameraState()
    {
        // Converting velocity to the car's local space makes z the speed along its nose, which is
        // negative while reversing.
        var forwardSpeed = car.transform.InverseTransformVector(carRB.velocity).z;

        float maxDirTime = 3;
        // This runs once a frame, so the step follows the frame time: a full sweep takes 3 s times
        // the duration at any frame rate.
        float timeChange = Time.deltaTime / maxDirTime;

        // The playing timeline is only started once the start timeline ends, so scrubbing waits
        // until then.
        if (playingDirector.state == PlayState.Playing)
        {
            if (forwardSpeed < 0)
            {
                playingDirector.time = Mathf.Clamp((float)playingDirector.time - timeChange, 0, (float)playingDirector.duration);
            }
            else if (forwardSpeed > car.TopSpeed / 2)
            {
                playingDirector.time = Mathf.Clamp((float)playingDirector.time + timeChange, 0, (float)playingDirector.duration);
            }
            else if (playingDirector.time != playingDirector.duration / 2)
            {
                var dir = playingDirector.time < playingDirector.duration / 2 ? 1 : -1;
                playingDirector.time += timeChange * dir;
                // The clamp stops at the midpoint instead of overshooting: with a duration of 2
                // and a time of 1.5, dir is -1 and the time is held within 1 to 2.
                playingDirector.time = Mathf.Clamp((float)playingDirector.time, dir > 0 ? 0 : (float)playingDirector.duration / 2, dir > 0 ? (float)playingDirector.duration / 2 : (float)playingDirector.duration);
            }
        }



    }

    void LateUpdate()
    {
        if (target == null)
            return;

        UpdateCameraState();

        // Time must equal duration exactly, which holds when the timeline rests on its last frame.
        if (startDirector.time == startDirector.duration && startDirector.state == PlayState.Playing)
        {
            startDirector.Stop();
            input.UpdateReadyStatus(true);
            carUI.StartCoroutine("StartTextCoroutine");
            startDirector.time = startDirector.duration * .1f;
            playingDirector.Play();
            // The midpoint is the neutral pose that the scrubbing above drifts back to.
            playingDirector.time = playingDirector.duration / 2;

        }
    }
}
