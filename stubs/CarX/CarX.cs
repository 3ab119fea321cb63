// Stand-in for the CarX vehicle physics SDK (namespace CarX; global CARXCar, CARXWheelAccessor). No physics engine is
// rebuilt: a Car holds the state the game sets and reads (description, pedals, gear, rpm, speed,
// wheels), and the Simulator's fixed tick moves that state along with a plain model: engine torque curve through the
// gear to the wheels, minus brakes and drag, added to the car body's speed along its heading; each side's wheels find
// the road for themselves; on the road the tyres hold the body up, rolled as the road slopes across (with one side
// down it rolls on), and against sliding sideways, and the front wheels turn its heading, a locked or spinning rear
// letting go (a drift).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CarX
{
    public enum GearType { RWD, FWD, AWD, None, Classic, Auto, Rear = RWD, Front = FWD }
    public enum GearShiftType { Auto, Manual }
    public enum WheelIndex { FL, FR, RL, RR, WheelFB = FL, WheelFR = FR, WheelRB = RL, WheelRR = RR }
    public enum TyreType { None, DOT, MOR }
    public enum SurfaceType { Asphalt, Grass, Sand, Snow, Ice, Earth, asphalt = Asphalt, grass = Grass, sand = Sand, snow = Snow, ice = Ice, earth = Earth }

    /// <summary>Road surface material, matched to a PhysicMaterial by the race setup.</summary>
    public interface IMaterial { }

    /// <summary>Finds the road under the car; the game supplies it (carx_layer).</summary>
    public interface IRayTracer
    {
        /// <summary>Casts a ray; true and the hit point when it meets the road within length.</summary>
        bool Trace(Vector3 origin, Vector3 direction, float length, out Vector3 hitPoint);
    }

    public interface IWheel
    {
        /// <summary>Angular velocity, rad/s.</summary>
        float w { get; }
        /// <summary>Angular velocity the wheel would have rolling freely at the car's speed.</summary>
        float w0 { get; }
        float radius { get; }
        float width { get; }
        /// <summary>Roll angle, radians.</summary>
        float rollAngle { get; }
        float frictionMultiplier { get; set; }
        bool GetSmoke();
    }

    [Serializable]
    public class CarDesc
    {
        [Serializable]
        public struct TorqueCurveSample
        {
            public float rpm;
            public float torque;
        }

        [Serializable]
        public class Engine
        {
            internal Engine Clone() => (Engine)MemberwiseClone();
            public float idleRPM = 900f;
            public float revLimiter = 7000f;
            public float maxTorque = 300f;
            public float maxTorqueRPM = 4500f;
            public bool turboCharged;
            public float turboPressure = 0.5f;
            public TorqueCurveSample[] torqueCurveSamples = new TorqueCurveSample[0];
        }

        [Serializable]
        public class GearBox
        {
            internal GearBox Clone() => (GearBox)MemberwiseClone();
            /// <summary>Index 0 is neutral; forward gears follow.</summary>
            public float[] gearRatios = { 0f, 3.3f, 2.1f, 1.5f, 1.15f, 0.95f, 0.8f };
            public float finalDrive = 3.7f;
            public float gearShiftingDelay = 0.25f;
        }

        [Serializable]
        public class Transmission
        {
            internal Transmission Clone() => (Transmission)MemberwiseClone();
            public GearType gearType = GearType.RWD;
        }

        [Serializable]
        public class Tyre
        {
            internal Tyre Clone() => (Tyre)MemberwiseClone();
            public float width = 225f;
            public float profile = 45f;
            public float discDiam = 17f;
            public TyreType tyreType = TyreType.None;
            public float frictionMultiplier = 1f;
            /// <summary>Rolling radius in metres: rim plus sidewall.</summary>
            public float Radius => discDiam * 0.0254f * 0.5f + width * 0.001f * profile * 0.01f;
        }

        [Serializable]
        public class Weight
        {
            internal Weight Clone() => (Weight)MemberwiseClone();
            public float mass = 1300f;
            public float frontPercent = 50f;
            public float upPercent = 50f;
            public float rightPercent = 50f;
        }

        [Serializable]
        public class Aero
        {
            internal Aero Clone() => (Aero)MemberwiseClone();
            public float frontDownforce;
            public float rearDownforce;
            public float dragCoefficient = 0.35f;
            public float frontalArea = 2f;
        }

        public Engine engine = new Engine();
        public GearBox gearBox = new GearBox();
        public Transmission transmission = new Transmission();
        public Tyre frontTyre = new Tyre();
        public Tyre rearTyre = new Tyre();
        public Weight weight = new Weight();
        public Aero aero = new Aero();

        public void CopyFrom(CarDesc other)
        {
            engine = other.engine.Clone();
            engine.torqueCurveSamples = (TorqueCurveSample[])other.engine.torqueCurveSamples.Clone();
            gearBox = other.gearBox.Clone();
            gearBox.gearRatios = (float[])other.gearBox.gearRatios.Clone();
            transmission = other.transmission.Clone();
            frontTyre = other.frontTyre.Clone();
            rearTyre = other.rearTyre.Clone();
            weight = other.weight.Clone();
            aero = other.aero.Clone();
        }

        internal CarDesc Copy()
        {
            var d = new CarDesc();
            d.CopyFrom(this);
            return d;
        }
    }

    /// <summary>Physics material component for a road surface.</summary>
    public class Material : MonoBehaviour, IMaterial
    {
        public SurfaceType surfaceType;
        public float friction = 1f;
        public float rollFriction = 0.015f;
    }

    /// <summary>Gives a wheel's visual object access to the car and CarX wheel it belongs to.</summary>
    public class WheelAccessor : MonoBehaviour
    {
        public WheelIndex wheelIndex;
        Car _car;

        public Car car => _car != null ? _car : (_car = GetComponentInParent<Car>());
        public IWheel wheel => car != null ? car.GetWheel(wheelIndex) : null;
    }

    public class Car : MonoBehaviour
    {
        class Wheel : IWheel
        {
            internal Car car;
            internal bool front, onRoad = true, slipping;
            public float w { get; internal set; }
            public float w0 => car.speedMPS / radius;
            public float radius => Mathf.Max(0.1f, (front ? car.desc.frontTyre : car.desc.rearTyre).Radius);
            public float width => (front ? car.desc.frontTyre : car.desc.rearTyre).width * 0.001f;
            public float rollAngle { get; internal set; }
            public float frictionMultiplier { get; set; } = 1f;
            public bool GetSmoke() => onRoad && slipping;
        }

        /// <summary>A platform the car stands on (a trailer, a ramp) that carries it along.</summary>
        public class MovingPlatformContainer
        {
            Transform source;
            Vector3 lastPosition;
            public bool isActive { get; private set; }
            public Vector3 velocity { get; private set; }
            public Vector3 desired { get; private set; }

            /// <summary>Takes the platform's speed from its parent's motion, or uses manualSpeed.</summary>
            public void Activate(bool getFromParent, Vector3 manualSpeed, Transform platform)
            {
                isActive = true;
                source = getFromParent && platform != null ? (platform.parent != null ? platform.parent : platform) : null;
                lastPosition = source != null ? source.position : Vector3.zero;
                velocity = desired = source != null ? Vector3.zero : manualSpeed;
            }

            public void Deactivate()
            {
                isActive = false;
                source = null;
                velocity = Vector3.zero;
            }

            internal void Track(float dt)
            {
                if (!isActive || source == null || dt <= 0f) return;
                velocity = desired = (source.position - lastPosition) / dt;
                lastPosition = source.position;
            }
        }

        [SerializeField] CarDesc desc = new CarDesc();
        readonly Wheel[] wheels = new Wheel[4];
        IRayTracer rayTracer;
        float steer, shiftTimer, speed, roadHeight, roadRoll;
        const float MaxSteerAngle = 30f * Mathf.Deg2Rad, WheelBase = 2.6f, HalfTrack = 0.8f;
        int _gear;
        CarDesc.TorqueCurveSample[] torqueCurve = new CarDesc.TorqueCurveSample[0];

        public float accelerate, brake, clutch, handbrake, starter;
        public bool autoClutch = true, useTC, useABS, driftMode, positionIntegration;
        public bool activeX = true;
        public GearType gearType = GearType.RWD;
        public GearShiftType gearShifting = GearShiftType.Auto;
        /// <summary>Share of brake force on the front axle, percent.</summary>
        public float brakeFrontBalance = 60f;
        public float rpm;
        public event Action<int> onGearChange;
        public MovingPlatformContainer movingPlatform { get; } = new MovingPlatformContainer();

        public int gear
        {
            get => _gear;
            set => _gear = Mathf.Clamp(value, 0, numGears - 1);
        }

        public int numGears => desc.gearBox.gearRatios.Length;
        public bool isShifting => shiftTimer > 0f;
        public bool isEngineWorks { get; private set; }
        public float engineRevLimiter => desc.engine.revLimiter;
        public float engineIdleRPM => desc.engine.idleRPM;
        public bool engineTurboCharged => desc.engine.turboCharged;
        public float engineTurboPressure => engineTurboCharged && isEngineWorks ? desc.engine.turboPressure * Mathf.Clamp01(accelerate) * Mathf.Clamp01(rpm / desc.engine.revLimiter) : 0f;
        public Vector3 velocity { get; private set; }
        public float longAccel { get; private set; }
        public float speedMPS => speed;
        public float speedKMH => speed * 3.6f;
        public float speedMPH => speed * 2.23694f;

        public Car()
        {
            for (int i = 0; i < 4; i++) wheels[i] = new Wheel { car = this, front = i < 2 };
        }

        void OnEnable() => Simulator.instance.cars.Add(this);
        void OnDisable() => Simulator.instance.cars.Remove(this);

        public IWheel GetWheel(WheelIndex index) => wheels[(int)index];

        public void GetCarDesc(out CarDesc carDesc) => carDesc = desc.Copy();

        /// <summary>The car's own description; changes to it count once ApplyCarDesc runs.</summary>
        public CarDesc GetCarDescRef() => desc;

        public void SetCarDesc(CarDesc carDesc, bool apply)
        {
            desc = carDesc.Copy();
            if (apply) ApplyCarDesc();
        }

        public void ApplyCarDesc()
        {
            gearType = desc.transmission.gearType;
            SetEngineTorqueCurveFinalize();
            gear = _gear;
        }

        /// <summary>Takes the engine's torque samples, sorted by rpm, as the curve the engine runs on.</summary>
        public void SetEngineTorqueCurveFinalize()
        {
            var samples = new List<CarDesc.TorqueCurveSample>(desc.engine.torqueCurveSamples ?? new CarDesc.TorqueCurveSample[0]);
            samples.Sort((a, b) => a.rpm.CompareTo(b.rpm));
            torqueCurve = samples.ToArray();
        }

        public void SetRayTracer(IRayTracer tracer) => rayTracer = tracer;

        public void SetSteer(float value, bool immediately = false) => steer = immediately ? Mathf.Clamp(value, -1f, 1f) : Mathf.Lerp(steer, Mathf.Clamp(value, -1f, 1f), 0.5f);
        public float GetSteer() => steer;

        public void GearUp() => Shift(+1);
        public void GearDown() => Shift(-1);

        void Shift(int change)
        {
            if (_gear + change < 0 || _gear + change >= numGears) return;
            onGearChange?.Invoke(change);
            _gear += change;
            shiftTimer = desc.gearBox.gearShiftingDelay;
        }

        public int WheelsOnRoad()
        {
            int n = 0;
            foreach (var w in wheels) if (w.onRoad) n++;
            return n;
        }

        float TorqueAt(float atRpm)
        {
            var c = torqueCurve;
            if (c.Length == 0)
            {
                // No samples: a plain curve peaking at maxTorqueRPM.
                var e = desc.engine;
                float x = (atRpm - e.maxTorqueRPM) / Mathf.Max(1f, e.revLimiter - e.idleRPM);
                return Mathf.Max(0f, e.maxTorque * (1f - x * x));
            }
            if (atRpm <= c[0].rpm) return c[0].torque;
            for (int i = 1; i < c.Length; i++)
                if (atRpm <= c[i].rpm)
                    return Mathf.Lerp(c[i - 1].torque, c[i].torque, (atRpm - c[i - 1].rpm) / Mathf.Max(1e-3f, c[i].rpm - c[i - 1].rpm));
            return c[c.Length - 1].torque;
        }

        /// <summary>Engine angular velocity (rad/s), torque (N·m) and power (W) at the given rpm.</summary>
        public void GetDynoGraphAtRPM(float atRpm, out float w, out float torque, out float power)
        {
            w = atRpm * 2f * Mathf.PI / 60f;
            torque = TorqueAt(atRpm) * (1f + (engineTurboCharged ? desc.engine.turboPressure : 0f));
            power = torque * w;
        }

        internal void UpdateWheels()
        {
            bool left = true, right = true;
            roadHeight = transform.position.y;
            if (rayTracer != null)
            {
                // Each side's wheels find the road under them; the body rests on the sides that reach it.
                Vector3 up = transform.up, side = transform.right * HalfTrack;
                float r = wheels[2].radius;
                left = rayTracer.Trace(transform.position - side + up * r, -up, r * 2f + 0.1f, out var l);
                right = rayTracer.Trace(transform.position + side + up * r, -up, r * 2f + 0.1f, out var rt);
                if (left && right) roadRoll = Mathf.Asin(Mathf.Clamp((rt.y - l.y) / (rt - l).magnitude, -1f, 1f));
                if (left || right) roadHeight = left && right ? (l.y + rt.y) * 0.5f : left ? l.y + side.y : rt.y - side.y;
            }
            wheels[0].onRoad = wheels[2].onRoad = left;
            wheels[1].onRoad = wheels[3].onRoad = right;
        }

        /// <summary>The car's own non-kinematic body, which the engine stand-in moves; null without one.</summary>
        Rigidbody Body { get { var b = GetComponent<Rigidbody>(); return b != null && !b.isKinematic ? b : null; } }

        internal void PreFixedTick(float dt) => movingPlatform.Track(dt);

        internal void FixedTick(float dt)
        {
            if (!activeX || dt <= 0f) return;
            var e = desc.engine;
            var body = Body;
            if (body != null) speed = Vector3.Dot(body.velocity - movingPlatform.velocity, transform.forward);
            if (shiftTimer > 0f) shiftTimer -= dt;

            float ratio = desc.gearBox.gearRatios[_gear] * desc.gearBox.finalDrive;
            float driveRadius = wheels[gearType == GearType.FWD ? 0 : 2].radius;
            float engaged = isShifting || ratio == 0f ? 0f : autoClutch ? 1f : 1f - Mathf.Clamp01(clutch);
            // The starter, or the wheels turning it through an engaged gear (a rolling start), gets the engine running.
            if (!isEngineWorks && (starter > 0f || engaged >= 1f && speed / driveRadius * ratio * 60f / (2f * Mathf.PI) >= e.idleRPM))
            {
                isEngineWorks = true;
                rpm = Mathf.Max(rpm, e.idleRPM);
            }
            float throttle = isEngineWorks && rpm < e.revLimiter ? Mathf.Clamp01(accelerate) : 0f;

            float torque, w, p;
            GetDynoGraphAtRPM(rpm, out w, out torque, out p);
            float drive = throttle * torque * ratio * engaged / driveRadius;
            int onRoad = WheelsOnRoad();
            float grip = desc.weight.mass * 9.81f * (desc.rearTyre.frictionMultiplier + desc.frontTyre.frictionMultiplier) * 0.5f * wheels[2].frictionMultiplier;
            bool slipping = onRoad > 0 && drive > grip;
            if (onRoad == 0) drive = 0f;
            else if (slipping && useTC) drive = grip;
            else if (slipping) drive = grip * 0.8f;

            float brakes = (Mathf.Clamp01(brake) + Mathf.Clamp01(handbrake) * 0.5f) * desc.weight.mass * 9.81f * (onRoad > 0 ? 1f : 0f);
            float drag = 0.5f * 1.2f * desc.aero.dragCoefficient * desc.aero.frontalArea * speed * speed;
            // Brakes and drag slow the car down to a stop, never past it.
            float v = Mathf.MoveTowards(speed + drive / desc.weight.mass * dt, 0f, (brakes + drag) / desc.weight.mass * dt);
            longAccel = (v - speed) / dt;
            if (body != null && onRoad > 0) Grip(body, v - speed, slipping && gearType != GearType.FWD, dt);
            speed = v;

            float wheelW = speed / driveRadius;
            if (!isEngineWorks) rpm = 0f;
            else if (engaged >= 1f && !slipping) rpm = Mathf.Clamp(wheelW * ratio * 60f / (2f * Mathf.PI), e.idleRPM, e.revLimiter);
            else rpm = Mathf.MoveTowards(rpm, e.idleRPM + throttle * (e.revLimiter - e.idleRPM), 6000f * dt);

            for (int i = 0; i < 4; i++)
            {
                var wh = wheels[i];
                bool driven = gearType == GearType.AWD || (i < 2) == (gearType == GearType.FWD), locked = i >= 2 && handbrake > 0.5f;
                wh.slipping = driven && slipping || locked;
                wh.w = locked ? 0f : wh.slipping && ratio != 0f ? rpm * 2f * Mathf.PI / 60f / ratio : speed / wh.radius;
                wh.rollAngle = Mathf.Repeat(wh.rollAngle + wh.w * dt, 2f * Mathf.PI);
            }
        }

        /// <summary>What the tyres do to the body on the road: add the drive's change of speed along the heading, hold the
        /// body up and level along its heading, rolled as the road slopes across (it rests on the road and lands on it),
        /// take away its sideways speed as far as their grip goes and turn its heading after the front wheels as far as
        /// the grip holds. A rear locked by the handbrake, or
        /// spinning, lets go: less grip sideways and the heading turns further, so the car slides at an angle to where
        /// it goes.</summary>
        void Grip(Rigidbody body, float change, bool rearSpinning, float dt)
        {
            // The wheels hold it level along its heading; it keeps its roll, which follows the road's sideways slope with
            // both sides down and goes on with one.
            float roll = Mathf.Asin(Mathf.Clamp(transform.right.y, -1f, 1f));
            transform.rotation = Quaternion.FromToRotation(transform.up, Vector3.up) * transform.rotation;
            transform.rotation = Quaternion.AngleAxis(roll * Mathf.Rad2Deg, transform.forward) * transform.rotation;
            Vector3 forward = transform.forward, right = transform.right, up = transform.up, at = transform.position;
            float g = 9.81f * (desc.frontTyre.frictionMultiplier + desc.rearTyre.frictionMultiplier) * 0.5f;
            float rearSlide = Mathf.Max(Mathf.Clamp01(handbrake), rearSpinning ? 0.5f : 0f);
            var v = body.velocity + forward * change;
            if (at.y < roadHeight) transform.position = new Vector3(at.x, roadHeight, at.z);
            float fall = body.useGravity ? -Physics.gravity.y * dt : 0f, sink = (roadHeight - Mathf.Max(at.y, roadHeight)) / dt;
            if (v.y - fall < sink) v.y = sink + fall;
            float side = Vector3.Dot(v - movingPlatform.velocity, right), hold = g * dt * (1f - 0.5f * rearSlide);
            body.velocity = v - right * Mathf.Clamp(side, -hold, hold);

            // A positive steer turns left (the game's controls: right arrow -1, left arrow +1).
            float turn = -speed * Mathf.Tan(steer * MaxSteerAngle) / WheelBase, most = g * (1f + 4f * rearSlide) / Mathf.Max(Mathf.Abs(speed), 1f);
            float yaw = Vector3.Dot(body.angularVelocity, up);
            float rolling = WheelsOnRoad() == 4 ? (roadRoll - roll) / dt : Vector3.Dot(body.angularVelocity, forward);
            body.angularVelocity = forward * rolling + up * Mathf.MoveTowards(yaw, Mathf.Clamp(turn, -most, most), 2f * g / WheelBase * dt);
        }

        internal void PostFixedTick(float dt)
        {
            // The body carries the car (the engine stand-in moves it); without one the car moves itself when asked to.
            var body = Body;
            velocity = body != null ? body.velocity : transform.forward * speed + movingPlatform.velocity;
            if (body == null && positionIntegration) transform.position += velocity * dt;
        }
    }

    /// <summary>Steps every enabled car; the game calls the tick phases itself, once per fixed update.</summary>
    public class Simulator
    {
        public static readonly Simulator instance = new Simulator();
        internal readonly List<Car> cars = new List<Car>();

        public void UpdateWheels() { foreach (var c in cars.ToArray()) c.UpdateWheels(); }
        public void PreFixedTickUpdate() { foreach (var c in cars.ToArray()) c.PreFixedTick(Time.fixedDeltaTime); }
        public void FixedTickUpdate() { foreach (var c in cars.ToArray()) c.FixedTick(Time.fixedDeltaTime); }
        public void PostFixedTickUpdate() { foreach (var c in cars.ToArray()) c.PostFixedTick(Time.fixedDeltaTime); }
    }
}

/// <summary>The CarX car component the game puts on its car objects.</summary>
public class CARXCar : CarX.Car
{
}

/// <summary>The CarX wheel accessor component the game puts on its wheel objects.</summary>
public class CARXWheelAccessor : CarX.WheelAccessor
{
}
