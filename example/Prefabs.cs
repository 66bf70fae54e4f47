// The prefab assets that the game loads with Resources.Load/LoadAll: the maps with their tracks and
// checkpoints, the cars and their display models, and the time-trial markers.
using System;
using UnityEngine;
using UnityEngine.UI;

static class Prefabs
{
    public static void Register()
    {
        // Names follow Resources/GameData/gameData.json (mapID, trackID, trackName, carName).
        Map("Desert", "RESERVOIR RALLY", "APEX", "OVERPASS", "PLANT");
        Map("Harbour", "LAKEBED", "ROCKY MOUNTAIN", "OASIS");
        Map("Canyon", "TWISTER", "YOYO", "RADICAL RIDGE");

        Car("Rally", 1000f, 30f, 1500f);
        Car("Muscle", 1100f, 34f, 1800f);
        Car("Truck", 1400f, 28f, 2200f);

        TrackingSystem();
    }

    // A map holds one TrackMap per track. Each track is a closed loop of marker holders (a blank
    // mesh each) around the middle of the ground, each holding its Checkpoint. Two checkpoints give
    // 5 s each in each direction.
    static void Map(string mapID, params string[] trackNames)
    {
        GameObject map = EngineHost.CreatePrefab(mapID);
        for (int t = 0; t < trackNames.Length; t++)
        {
            GameObject track = Ui.Node(trackNames[t], map.transform);
            TrackMap trackMap = track.AddComponent<TrackMap>();
            Ui.Set(trackMap, "trackNum", t + 1);
            Ui.Set(trackMap, "looped", true);

            int count = 6 + t % 3;
            float radius = 60f + 5f * t;
            for (int i = 0; i < count; i++)
            {
                double a = 2 * Math.PI * i / count;
                Vector3 pos = new Vector3(radius * (float)Math.Sin(a), 0.5f, -radius * (float)Math.Cos(a));
                GameObject holder = Ui.Node("Marker " + i, track.transform, pos);
                holder.AddComponent<MeshFilter>();
                holder.AddComponent<MeshRenderer>();

                Checkpoint checkpoint = Ui.Node("Checkpoint", holder.transform).AddComponent<Checkpoint>();
                // Forward the 2nd and 4th checkpoints give time; mirrored the same places along
                // the reversed order (count-2, count-4).
                if (i == 2 || i == 4)
                    Ui.Set(checkpoint, "timeToAdd", 5f);
                if (i == count - 2 || i == count - 4)
                    Ui.Set(checkpoint, "timeToAddFlipped", 5f);
            }
        }
        EngineHost.RegisterAsset("Prefabs/Maps/" + mapID, map);
    }

    // The car: body, controller, input, assists and progress on the root; the camera focus, the
    // assist probes and the wheels (front-left, front-right, rear-left, rear-right) below it.
    static void Car(string carName, float mass, float topSpeed, float motorTorque)
    {
        GameObject car = EngineHost.CreatePrefab(carName);
        car.layer = LayerMask.NameToLayer("Car");
        Rigidbody rb = car.AddComponent<Rigidbody>();
        rb.mass = mass;
        BoxCollider box = car.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 0.4f, 0f);
        box.size = new Vector3(1.8f, 0.8f, 4f);

        Car controller = car.AddComponent<Car>();
        Ui.Set(controller, "topSpeed", topSpeed);
        Ui.Set(controller, "motorTorque", motorTorque);
        Ui.Set(controller, "brakeTorque", motorTorque * 2f);

        CarInput input = car.AddComponent<CarInput>();
        Ui.Set(input, "car", controller);

        Ui.Node("cameraFocus", car.transform, new Vector3(0f, 1.2f, 0.5f));
        Transform bonnet = Ui.Node("bonnet", car.transform, new Vector3(0f, 0.5f, 1.8f)).transform;
        Transform leftCheck = Ui.Node("leftCheck", car.transform, new Vector3(-1.1f, 0.4f, 0f)).transform;
        Transform rightCheck = Ui.Node("rightCheck", car.transform, new Vector3(1.1f, 0.4f, 0f)).transform;
        Ui.Node("body", car.transform, new Vector3(0f, 0.4f, 0f)).AddComponent<MeshRenderer>();

        CarAssists assists = car.AddComponent<CarAssists>();
        Ui.Set(assists, "groundLayer", Ui.Layer("Ground"));
        Ui.Set(assists, "bonnet", bonnet);
        Ui.Set(assists, "leftCheck", leftCheck);
        Ui.Set(assists, "rightCheck", rightCheck);
        Ui.Set(assists, "driftTimeBonus", 1f);
        Ui.Set(assists, "maxGroundDistance", 3f);
        Ui.Set(assists, "minDot", 0.7f);
        Ui.Set(assists, "rotationCorrection", new Vector3(4f, 4f, 4f));

        car.AddComponent<TrackProgressPlayer>();

        GameObject wheels = Ui.Node("WheelsContainer", car.transform);
        WheelsContainer container = wheels.AddComponent<WheelsContainer>();
        Ui.Set(container, "groundLayer", Ui.Layer("Ground"));
        friction grip = new friction();
        grip.extremumSlip = 1f;
        grip.extremumValue = 6f;
        grip.asymptoteSlip = 2f;
        grip.asymptoteValue = 5f;
        grip.stiffness = 1f;
        Ui.Set(container, "frictionSettings", grip);
        Ui.Set(container, "wheelRadius", 0.4f);
        foreach (WheelPlace w in WheelPlaces)
        {
            GameObject wheel = Ui.Node(w.name, wheels.transform, w.position);
            Ui.Node("Collider", wheel.transform).AddComponent<WheelCollider>();
            Ui.Node("Graphic", wheel.transform).AddComponent<MeshRenderer>();
        }

        EngineHost.RegisterAsset("Prefabs/Car/Cars/" + carName, car);

        // The garage's display model: the same shape, no behaviour.
        GameObject model = EngineHost.CreatePrefab(carName);
        Ui.Node("body", model.transform, new Vector3(0f, 0.4f, 0f)).AddComponent<MeshRenderer>();
        foreach (WheelPlace w in WheelPlaces)
            Ui.Node(w.name, model.transform, w.position).AddComponent<MeshRenderer>();
        EngineHost.RegisterAsset("Prefabs/Car/CarModels/" + carName, model);
    }

    struct WheelPlace
    {
        public string name;
        public Vector3 position;
        public WheelPlace(string n, float x, float z) { name = n; position = new Vector3(x, 0f, z); }
    }

    static readonly WheelPlace[] WheelPlaces =
    {
        new WheelPlace("FrontLeft", -0.85f, 1.3f),
        new WheelPlace("FrontRight", 0.85f, 1.3f),
        new WheelPlace("RearLeft", -0.85f, -1.3f),
        new WheelPlace("RearRight", 0.85f, -1.3f),
    };

    // The bonus checkpoint's marker, its bobbing time icon, and the floating "+ time" text.
    static void TrackingSystem()
    {
        GameObject timePoint = EngineHost.CreatePrefab("TimePoint");
        timePoint.AddComponent<MeshFilter>();
        timePoint.AddComponent<MeshRenderer>();
        EngineHost.RegisterAsset("Prefabs/Tracking System/TimePoint", timePoint);

        GameObject timeIcon = EngineHost.CreatePrefab("TimeIcon");
        timeIcon.transform.localPosition = new Vector3(0f, 3f, 0f);
        timeIcon.AddComponent<MeshRenderer>();
        timeIcon.AddComponent<TimeSpriteBob>();
        EngineHost.RegisterAsset("Prefabs/Tracking System/TimeIcon", timeIcon);

        GameObject timeText = EngineHost.CreatePrefab("TimeToAddText");
        Ui.Text(timeText.transform, "TimeToAddLabel");
        timeText.AddComponent<TimeToAddText>();
        EngineHost.RegisterAsset("Prefabs/Tracking System/TimeToAddText", timeText);
    }
}
