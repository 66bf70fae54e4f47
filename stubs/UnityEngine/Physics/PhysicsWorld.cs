// Part of the stand-in for Unity's physics module: the plain simulation run after every FixedUpdate step.
// Not a real physics engine: bodies integrate forces and gravity, wheels hold the body on Ground-layer
// boxes and push, brake, grip and steer it, boxes are pushed out of other boxes with collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Layer 8 of the project's fixed layer table.
        internal const int GroundLayer = 8;

        /// <summary>
        /// Gravity is fixed here at 9.81 straight down, unlike Unity, where Physics.gravity sets it
        /// and scripts can change it.
        /// </summary>
        private const float Gravity = 9.81f;
        // Unity's default Rigidbody.maxAngularVelocity.
        private const float MaxAngularVelocity = 7f;
        // Extra angular damping per second on top of angularDrag, keeps free bodies stable.
        private const float ExtraAngularDamping = 0.5f;
        // Deceleration of a grounded body along its heading, units per second squared.
        private const float RollingResistance = 0.3f;
        // Part of the sideways velocity the grounded wheels cancel per step at stiffness 1.
        private const float LateralGrip = 0.9f;
        // Part of the tilt away from the ground normal removed per step while on wheels.
        private const float UprightRate = 0.25f;
        private const float DefaultWheelBase = 2.5f;
        // Sliding friction of a box lying on ground, as a part of gravity.
        private const float BoxFriction = 0.5f;
        // Boxes this close count as touching (Unity's default contact offset), so a body resting
        // against a wall keeps getting OnCollisionStay.
        private const float ContactOffset = 0.01f;

        private struct PairKey : IEquatable<PairKey>
        {
            public readonly Collider a, b;

            public PairKey(Collider a, Collider b)
            {
                this.a = a;
                this.b = b;
            }

            public bool Equals(PairKey other)
            {
                return ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b);
            }

            public override bool Equals(object obj)
            {
                return obj is PairKey && Equals((PairKey)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) * 397 ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        private struct ContactEvent
        {
            public Collider self, other;
            public Rigidbody selfBody, otherBody;
            public Vector3 normal;      // from other toward self
            public Vector3 point;
            public Vector3 relativeVelocity;
            public float depth;
        }

        private static HashSet<PairKey> s_Touching = new HashSet<PairKey>();

        internal static void Step(float dt)
        {
            if (dt <= 0f) return;

            List<BoxCollider> boxes = ActiveBoxes();
            Dictionary<Rigidbody, List<WheelCollider>> wheelsOf = new Dictionary<Rigidbody, List<WheelCollider>>(ReferenceEqualityComparer.Instance);
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb == null || !rb.gameObject.activeInHierarchy) continue;
                bodies.Add(rb);
                wheelsOf[rb] = new List<WheelCollider>();
            }
            foreach (WheelCollider wheel in Object.FindObjectsOfType<WheelCollider>())
            {
                if (wheel == null) continue;
                Rigidbody rb = wheel.attachedRigidbody;
                List<WheelCollider> list;
                if (rb != null && wheelsOf.TryGetValue(rb, out list))
                    list.Add(wheel);
                else
                    UpdateWheelContact(wheel, rb, boxes);
            }

            List<ContactEvent> events = new List<ContactEvent>();
            HashSet<PairKey> handled = new HashSet<PairKey>();
            foreach (Rigidbody rb in bodies)
            {
                if (rb == null) continue;
                StepBody(rb, wheelsOf[rb], boxes, dt, events, handled);
            }

            Dispatch(events);
        }

        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, Rigidbody ignore)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, ignore, ActiveBoxes());
        }

        private static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, Rigidbody ignore, List<BoxCollider> boxes)
        {
            hitInfo = new RaycastHit();
            float len = direction.magnitude;
            if (len < 1e-9f || maxDistance < 0f || float.IsNaN(maxDistance)) return false;
            Vector3 dir = direction / len;
            bool found = false;
            float best = maxDistance;
            // Only box colliders are tested in this stub, so a ray passes through every other
            // collider type, unlike Unity, where a ray can hit any collider on a layer in the
            // mask.
            foreach (BoxCollider box in boxes)
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (ignore != null && ReferenceEquals(box.attachedRigidbody, ignore)) continue;
                float d;
                Vector3 n;
                if (PhysicsMath.RayBox(origin, dir, box.GetWorldBox(), best, out d, out n))
                {
                    found = true;
                    best = d;
                    hitInfo.m_Collider = box;
                    hitInfo.m_Distance = d;
                    hitInfo.m_Point = origin + dir * d;
                    hitInfo.m_Normal = n;
                }
            }
            return found;
        }

        private static List<BoxCollider> ActiveBoxes()
        {
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (box != null && box.IsActive) boxes.Add(box);
            }
            return boxes;
        }

        // Casts the wheel's ray down the body's -up from a radius above its mount point and records
        // the Ground-layer contact within suspensionDistance + radius.
        private static void UpdateWheelContact(WheelCollider wheel, Rigidbody body, List<BoxCollider> boxes)
        {
            wheel.m_Grounded = false;
            if (!wheel.IsActive) return;
            Transform bt = body != null ? body.transform : wheel.transform;
            Vector3 up = bt.rotation * PhysicsMath.Up;
            float r = Math.Abs(wheel.radius);
            float reach = Math.Max(0f, wheel.suspensionDistance) + r;
            Vector3 origin = wheel.transform.position + up * r;
            RaycastHit hit;
            // The wheel ray here only finds boxes on the Ground layer, unlike Unity, whose wheels
            // rest on colliders of any layer that the layer collision matrix lets them touch.
            if (Raycast(origin, -up, out hit, reach + r, 1 << GroundLayer, body, boxes))
            {
                wheel.m_Grounded = true;
                wheel.m_HitDistance = hit.distance - r;
                WheelHit wh = new WheelHit();
                wh.collider = hit.collider;
                wh.point = hit.point;
                wh.normal = hit.normal;
                wh.force = wheel.m_Hit.force;
                wheel.m_Hit = wh;
            }
        }

        /// <summary>
        /// Inertia here comes only from a BoxCollider on the body's own GameObject, or from a 1 by
        /// 1 by 1 box when there is none, unlike Unity, which derives the inertia tensor from all
        /// of the body's colliders.
        /// </summary>
        private static Vector3 InverseInertia(Rigidbody rb)
        {
            float m = rb.mass;
            BoxCollider box = rb.GetComponent<BoxCollider>();
            Vector3 s = box != null ? PhysicsMath.Scale(box.size, PhysicsMath.LossyScale(box.transform)) : new Vector3(1f, 1f, 1f);
            float x2 = s.x * s.x, y2 = s.y * s.y, z2 = s.z * s.z;
            return new Vector3(
                12f / (m * Math.Max(y2 + z2, 1e-3f)),
                12f / (m * Math.Max(x2 + z2, 1e-3f)),
                12f / (m * Math.Max(x2 + y2, 1e-3f)));
        }

        private static Vector3 ApplyInverseInertia(Quaternion rot, Vector3 invInertia, Vector3 worldTorque)
        {
            Vector3 local = PhysicsMath.Inverse(rot) * worldTorque;
            return rot * PhysicsMath.Scale(local, invInertia);
        }

        private static Vector3 Flatten(Vector3 v, Vector3 normal)
        {
            return v - normal * Vector3.Dot(v, normal);
        }

        // The wheel's rolling direction: body rotation × steer angle × forward, along the ground.
        private static Vector3 WheelHeading(WheelCollider wheel, Quaternion bodyRotation, Vector3 groundNormal)
        {
            Vector3 heading = bodyRotation * (PhysicsMath.AngleAxis(wheel.steerAngle, PhysicsMath.Up) * PhysicsMath.Forward);
            return PhysicsMath.SafeNormalize(Flatten(heading, groundNormal));
        }

        private static void StepBody(Rigidbody rb, List<WheelCollider> wheels, List<BoxCollider> boxes, float dt, List<ContactEvent> events, HashSet<PairKey> handled)
        {
            Transform t = rb.transform;
            if (rb.isKinematic)
            {
                rb.ClearQueued();
                foreach (WheelCollider wheel in wheels) UpdateWheelContact(wheel, rb, boxes);
                // A kinematic body still records contacts against static and kinematic boxes, so
                // those pairs get collision messages in this stub, unlike Unity, which sends
                // collision messages only when one of the two has a non-kinematic rigidbody.
                Collide(rb, boxes, dt, events, handled);
                return;
            }

            float mass = rb.mass;
            Quaternion rot = PhysicsMath.Normalize(t.rotation);
            Vector3 v = rb.velocity;
            Vector3 w = rb.angularVelocity;

            // Queued forces and gravity.
            Vector3 invInertia = InverseInertia(rb);
            v = v + rb.m_Acceleration * dt + rb.m_VelocityChange;
            if (rb.useGravity) v = v + new Vector3(0f, -Gravity * dt, 0f);
            w = w + (ApplyInverseInertia(rot, invInertia, rb.m_Torque) + rb.m_AngularAcceleration) * dt
                + ApplyInverseInertia(rot, invInertia, rb.m_TorqueImpulse) + rb.m_AngularVelocityChange;
            rb.ClearQueued();

            v = v * Mathf.Clamp01(1f - rb.drag * dt);
            w = w * Mathf.Clamp01(1f - (rb.angularDrag + ExtraAngularDamping) * dt);

            // Wheels on the ground: motor, brake, sideways grip, steering.
            foreach (WheelCollider wheel in wheels) UpdateWheelContact(wheel, rb, boxes);
            int grounded = 0;
            Vector3 groundNormal = new Vector3(0f, 0f, 0f);
            foreach (WheelCollider wheel in wheels)
            {
                if (!wheel.m_Grounded) continue;
                grounded++;
                groundNormal = groundNormal + wheel.m_Hit.normal;
            }

            if (grounded > 0)
            {
                groundNormal = PhysicsMath.SafeNormalize(groundNormal);
                Vector3 bodyForward = PhysicsMath.SafeNormalize(Flatten(rot * PhysicsMath.Forward, groundNormal));
                Quaternion invRot = PhysicsMath.Inverse(rot);
                Vector3 steerSum = new Vector3(0f, 0f, 0f), fixedSum = new Vector3(0f, 0f, 0f);
                int steered = 0, fixedCount = 0;
                float steerAngles = 0f;

                foreach (WheelCollider wheel in wheels)
                {
                    Vector3 local = invRot * (wheel.transform.position - t.position);
                    bool steers = Math.Abs(wheel.steerAngle) > 1e-3f;
                    if (!steers)
                    {
                        fixedSum = fixedSum + local;
                        fixedCount++;
                    }
                    if (!wheel.m_Grounded) continue;
                    if (steers)
                    {
                        steerSum = steerSum + local;
                        steered++;
                        steerAngles += wheel.steerAngle;
                    }

                    Vector3 n = wheel.m_Hit.normal;
                    Vector3 heading = WheelHeading(wheel, rot, n);
                    if (heading.sqrMagnitude < 0.5f) continue;
                    float r = Math.Max(Math.Abs(wheel.radius), 0.01f);

                    v = v + heading * (wheel.motorTorque / r / mass * dt);

                    float along = Vector3.Dot(v, heading);
                    float brake = Math.Abs(wheel.brakeTorque) / r / mass * dt;
                    if (brake > 0f)
                        v = v - heading * (Math.Sign(along) * Math.Min(Math.Abs(along), brake));
                }

                // Rolling resistance.
                float forwardSpeed = Vector3.Dot(v, bodyForward);
                v = v - bodyForward * (Math.Sign(forwardSpeed) * Math.Min(Math.Abs(forwardSpeed), RollingResistance * dt));
                forwardSpeed = Vector3.Dot(v, bodyForward);

                // Yaw from the steered wheels (bicycle model); no pitch or roll spin while on wheels.
                float yawRate = 0f;
                if (steered > 0)
                {
                    float wheelBase = DefaultWheelBase;
                    if (fixedCount > 0)
                    {
                        float b = Math.Abs(steerSum.z / steered - fixedSum.z / fixedCount);
                        if (b > 0.1f) wheelBase = b;
                    }
                    float angle = steerAngles / steered * (float)(Math.PI / 180.0);
                    yawRate = forwardSpeed * (float)Math.Tan(angle) / wheelBase;
                }
                w = groundNormal * yawRate;

                // Sideways grip: each grounded wheel cancels most of the sideways velocity of its
                // contact point (body velocity plus the yaw turning), so the body follows the wheels.
                foreach (WheelCollider wheel in wheels)
                {
                    if (!wheel.m_Grounded) continue;
                    Vector3 n = wheel.m_Hit.normal;
                    Vector3 heading = WheelHeading(wheel, rot, n);
                    if (heading.sqrMagnitude < 0.5f) continue;
                    Vector3 side = PhysicsMath.SafeNormalize(Vector3.Cross(n, heading));
                    // Only the stiffness of the sideways friction curve is used, and
                    // forwardFriction is not read at all, unlike Unity, where both slip curves
                    // shape the tyre forces.
                    float grip = Mathf.Clamp01(LateralGrip * wheel.sidewaysFriction.stiffness);
                    float part = 1f - (float)Math.Pow(1f - grip, 1.0 / grounded);
                    Vector3 pointVelocity = v + Vector3.Cross(w, wheel.transform.position - t.position);
                    v = v - side * (Vector3.Dot(pointVelocity, side) * part);

                    float r = Math.Max(Math.Abs(wheel.radius), 0.01f);
                    wheel.m_SpinAngle = (wheel.m_SpinAngle + Vector3.Dot(v, heading) / r * dt * (float)(180.0 / Math.PI)) % 360f;
                }
            }

            if (w.magnitude > MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;

            // Integrate.
            Vector3 position = t.position + v * dt;
            float turn = w.magnitude * dt;
            if (turn > 1e-7f) rot = PhysicsMath.Normalize(PhysicsMath.AngleAxisRad(turn, w) * rot);
            if (grounded > 0)
            {
                Quaternion tilt = PhysicsMath.FromTo(rot * PhysicsMath.Up, groundNormal);
                rot = PhysicsMath.Normalize(PhysicsMath.Partial(tilt, UprightRate * grounded / wheels.Count) * rot);
            }
            t.position = position;
            t.rotation = rot;

            // Suspension: hold the body up on its grounded wheels.
            if (wheels.Count > 0)
            {
                foreach (WheelCollider wheel in wheels) UpdateWheelContact(wheel, rb, boxes);
                float lowest = float.PositiveInfinity, overCompressed = float.NegativeInfinity;
                Vector3 normalSum = new Vector3(0f, 0f, 0f);
                int count = 0;
                foreach (WheelCollider wheel in wheels)
                {
                    // While a wheel hangs in the air the body settles further, only a fully
                    // compressed wheel stops it.
                    if (!wheel.m_Grounded)
                    {
                        lowest = float.NegativeInfinity;
                        continue;
                    }
                    count++;
                    normalSum = normalSum + wheel.m_Hit.normal;
                    float r = Math.Abs(wheel.radius);
                    float susp = Math.Max(0f, wheel.suspensionDistance);
                    // Only targetPosition of the spring is read here. The body is moved straight
                    // to the rest height instead of being pushed by a spring force, so spring and
                    // damper have no effect, unlike Unity.
                    float rest = susp * Mathf.Clamp01(wheel.suspensionSpring.targetPosition) + r;
                    lowest = Math.Min(lowest, rest - wheel.m_HitDistance);
                    overCompressed = Math.Max(overCompressed, r - wheel.m_HitDistance);
                }
                if (count > 0)
                {
                    Vector3 n = PhysicsMath.SafeNormalize(normalSum);
                    float correction = Math.Max(lowest, overCompressed);
                    float support = 0f;
                    if (correction > 0f)
                    {
                        t.position = t.position + (rot * PhysicsMath.Up) * correction;
                        float into = Vector3.Dot(v, n);
                        if (into < 0f)
                        {
                            v = v - n * into;
                            support = -into * mass / dt;
                        }
                        foreach (WheelCollider wheel in wheels)
                        {
                            if (wheel.m_Grounded) wheel.m_HitDistance += correction;
                        }
                    }
                    foreach (WheelCollider wheel in wheels)
                    {
                        if (!wheel.m_Grounded) continue;
                        WheelHit wh = wheel.m_Hit;
                        wh.force = support / count;
                        wheel.m_Hit = wh;
                    }
                }
            }

            rb.velocity = v;
            rb.angularVelocity = w;

            Collide(rb, boxes, dt, events, handled);
        }

        // Pushes the body's boxes out of every other box and records the contacts.
        private static void Collide(Rigidbody rb, List<BoxCollider> boxes, float dt, List<ContactEvent> events, HashSet<PairKey> handled)
        {
            Transform t = rb.transform;
            foreach (BoxCollider self in boxes)
            {
                if (!ReferenceEquals(self.attachedRigidbody, rb)) continue;
                foreach (BoxCollider other in boxes)
                {
                    if (ReferenceEquals(self, other)) continue;
                    Rigidbody otherBody = other.attachedRigidbody;
                    if (ReferenceEquals(otherBody, rb)) continue;
                    if (handled.Contains(new PairKey(other, self))) continue;

                    PhysicsBox a = self.GetWorldBox();
                    PhysicsBox b = other.GetWorldBox();
                    Vector3 n;
                    float depth;
                    if (!PhysicsMath.BoxBox(a, b, ContactOffset, out n, out depth)) continue;
                    handled.Add(new PairKey(self, other));

                    bool selfMoves = !rb.isKinematic;
                    bool otherMoves = otherBody != null && !otherBody.isKinematic;
                    Vector3 v = rb.velocity;
                    Vector3 otherV = otherBody != null ? otherBody.velocity : new Vector3(0f, 0f, 0f);

                    // Contact point: the box corner deepest into the other box, on its surface.
                    Vector3 deepest = a.Corner(0);
                    for (int i = 1; i < 8; i++)
                    {
                        Vector3 c = a.Corner(i);
                        if (Vector3.Dot(c, n) < Vector3.Dot(deepest, n)) deepest = c;
                    }

                    ContactEvent e = new ContactEvent();
                    e.self = self;
                    e.other = other;
                    e.selfBody = rb;
                    e.otherBody = otherBody;
                    e.normal = n;
                    // Each touching pair reports a single contact point here, unlike Unity, which
                    // can report several points for one pair, such as the corners of a box lying
                    // flat.
                    e.point = b.ClosestPoint(deepest);
                    e.relativeVelocity = v - otherV;
                    e.depth = depth;
                    events.Add(e);

                    if (!selfMoves && !otherMoves || depth <= 0f) continue;
                    float selfShare = selfMoves ? (otherMoves ? 0.5f : 1f) : 0f;
                    float otherShare = 1f - selfShare;

                    float closing = Vector3.Dot(v - otherV, n);
                    if (selfMoves)
                    {
                        t.position = t.position + n * (depth * selfShare);
                        if (closing < 0f) v = v - n * (closing * selfShare);
                        // A box lying on ground: sliding friction and no tumbling.
                        if (other.gameObject.layer == GroundLayer && n.y > 0.7f)
                        {
                            Vector3 slide = Flatten(v, n);
                            float slideSpeed = slide.magnitude;
                            if (slideSpeed > 1e-6f)
                                v = v - slide * (Math.Min(slideSpeed, BoxFriction * Gravity * dt) / slideSpeed);
                            rb.angularVelocity = n * Vector3.Dot(rb.angularVelocity, n);
                            Quaternion tilt = PhysicsMath.FromTo(t.rotation * PhysicsMath.Up, n);
                            if (Vector3.Dot(t.rotation * PhysicsMath.Up, n) > 0f)
                                t.rotation = PhysicsMath.Normalize(PhysicsMath.Partial(tilt, UprightRate) * t.rotation);
                        }
                        rb.velocity = v;
                    }
                    if (otherMoves)
                    {
                        otherBody.transform.position = otherBody.transform.position - n * (depth * otherShare);
                        if (closing < 0f) otherBody.velocity = otherV + n * (closing * otherShare);
                    }
                }
            }
        }

        private static Collision MakeCollision(Collider other, Rigidbody otherBody, Collider self, Vector3 point, Vector3 normal, Vector3 relativeVelocity, float depth)
        {
            Collision c = new Collision();
            c.m_Collider = other;
            c.m_Rigidbody = otherBody;
            c.m_RelativeVelocity = relativeVelocity;
            ContactPoint p = new ContactPoint();
            p.m_Point = point;
            p.m_Normal = normal;
            p.m_ThisCollider = self;
            p.m_OtherCollider = other;
            p.m_Separation = -depth;
            c.m_Contacts = new ContactPoint[] { p };
            return c;
        }

        private static GameObject Receiver(Collider collider, Rigidbody body)
        {
            if (body != null) return body.gameObject;
            return collider != null ? collider.gameObject : null;
        }

        private static void Dispatch(List<ContactEvent> events)
        {
            HashSet<PairKey> touching = new HashSet<PairKey>();
            foreach (ContactEvent e in events)
            {
                PairKey key = new PairKey(e.self, e.other);
                touching.Add(key);
                string message = s_Touching.Contains(key) ? "OnCollisionStay" : "OnCollisionEnter";

                Collision forSelf = MakeCollision(e.other, e.otherBody, e.self, e.point, e.normal, e.relativeVelocity, e.depth);
                Collision forOther = MakeCollision(e.self, e.selfBody, e.other, e.point, -e.normal, e.relativeVelocity, e.depth);

                GameObject selfReceiver = Receiver(e.self, e.selfBody);
                GameObject otherReceiver = Receiver(e.other, e.otherBody);
                if (selfReceiver != null) selfReceiver.SendMessage(message, forSelf);
                if (otherReceiver != null) otherReceiver.SendMessage(message, forOther);
            }
            // A pair that stops touching is just left out of the new set. No OnCollisionExit is
            // sent in this stub, unlike Unity, which sends it when the contact ends.
            s_Touching = touching;
        }
    }
}
