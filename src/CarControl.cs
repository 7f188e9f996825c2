/*
 * Runs a car on top of a Powertrain and per-wheel WheelPhysics components. Start wraps each entry
 * of Wheels in a Wheel, builds axles, arms, left/right wheel pairs and exhaust emitters. Update
 * turns ActualThrottle into Throttle, ThrottleSign and Brake, then refreshes graphics, particles
 * and FMOD sounds. FixedUpdate eases the steering ratio, pushes throttle and brake into the
 * powertrain and wheels, and applies drag, steering, fly and arcade helper forces. Collision
 * callbacks only record flags (force, collide, Grounded, collide_sensor), which UpdateSounds and
 * LateUpdate later consume or clear. allWheels is indexed as 0/1 front and 2/3 rear, so Wheels
 * needs at least four entries.
 */
using System;
using System.Collections.Generic;

using FMOD.Studio;
using FMODUnity;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Main control for a car.
/// </summary>
[AddComponentMenu("Scripts/Car/CarControl")]
[RequireComponent(typeof(Powertrain))]
public class CarControl : MonoBehaviour
{
    /// <summary>
    /// Signature for CollisionEnter, CollisionStay and CollisionExit. These are raised from the
    /// Unity collision callbacks before the car does its own processing.
    /// </summary>
    public delegate void CollisionEvent(Collision c);
    private bool isBreak;
    /// <summary>
    /// Pool sizes for the crash and impact event arrays, which are sized from these at field
    /// initialisation. currentImpactSound wraps modulo imactSoundCount, so with a count of 1 every
    /// impact reuses slot 0.
    /// </summary>
    private static int crashSoundCount  = 1;
    private static int imactSoundCount = 1;

    /// <summary>
    /// Snapshot of one particle system: its renderer material, its base emission rate and its
    /// parent's local position, all captured once at construction. UpdateParticleRates scales
    /// emission from base_rate rather than from the current rate, so slip changes never compound.
    /// </summary>
    public struct sParticleSystem
    {
        public ParticleSystem system;
        public Vector3 base_pos;
        public float base_rate;
        public Material material;

        public sParticleSystem(ParticleSystem s)
        {
            system = s;
            material = system.GetComponent<Renderer>().material;
            base_rate = s.emissionRate;
            // Reads the parent's local position, so the particle system must have a parent
            // transform.
            base_pos = s.transform.parent.localPosition;
        }
    }

    /// <summary>
    /// Couples a wheel's graphic and tire transforms with its WheelPhysics. Also owns two particle
    /// sets, ground and water, and each frame switches and drives emission between them from the
    /// wheel's contact state.
    /// </summary>
    public class Wheel
    {
        public Transform WheelGraphic;
        public Transform TireGraphic;
        public WheelPhysics Collider;
        /// <summary>
        /// Written each frame in UpdateWheelGraphics as (1 - compression) * suspensionTravel. The
        /// axle graphics are lowered by this amount.
        /// </summary>
        public float SpringFactor;

        float angvel_smooth;
        float angvel_goal;
        /// <summary>
        /// longslip_smooth trails Collider.longslip through the easing in UpdateParticleRates,
        /// which keeps emission from jumping with momentary slip spikes.
        /// </summary>
        float longslip_smooth;
        float longslip_goal;
        int idLightShadowTex;
        int idLightShadowTexUV;

        public List<sParticleSystem> particleSystems = new List<sParticleSystem>();
        public List<sParticleSystem> waterSystems = new List<sParticleSystem>();

        float angvel_smoot_speed = 1;
        float longslip_smoot_speed = 1;

        public Wheel()
        {
            // Shader property IDs are looked up once per wheel, so the per-frame SetVector calls
            // avoid string lookups.
            idLightShadowTex = Shader.PropertyToID("_LightShadowTex");
            idLightShadowTexUV = Shader.PropertyToID("_LightShadowTexUV");
        }

        public void AddParticleSystem(ParticleSystem sys)
        {
            // The terrain lightmap goes on the shared material, so every particle using that
            // material samples it. The per-wheel UV is later set on the material captured in
            // sParticleSystem. Needs TerrainManager.Instance.
            sys.GetComponent<Renderer>().sharedMaterial.SetTexture(idLightShadowTex, TerrainManager.Instance.LightmapTexture);
            particleSystems.Add(new sParticleSystem(sys));
        }

        public void AddWaterParticleSystem(ParticleSystem sys)
        {
            sys.GetComponent<Renderer>().sharedMaterial.SetTexture(idLightShadowTex, TerrainManager.Instance.LightmapTexture);
            waterSystems.Add(new sParticleSystem(sys));
        }

        /// <summary>
        /// ground picks the dirt set (true) or the water set (false); the other set has emission
        /// switched off. In preview mode both sets are silenced and nothing else is updated.
        /// </summary>
        public void UpdateParticleRates(bool ground, bool previewMode)
        {
            List<sParticleSystem> active = ground ? particleSystems : waterSystems;
            List<sParticleSystem> inactive = ground ? waterSystems : particleSystems;

            if (previewMode)
            {
                for (int i = 0; i < inactive.Count; i++)
                {
                    active[i].system.enableEmission = false;
                    inactive[i].system.enableEmission = false;
                }

                return;
            }

            for (int i = 0; i < inactive.Count; i++)
            {
                inactive[i].system.enableEmission = false;
            }

            longslip_goal = Collider.longslip;

            float diff = longslip_goal - longslip_smooth;

            // Snaps to the goal when the gap is smaller than one frame's step; otherwise it moves
            // a fraction of the gap. Example: goal 0.5, smooth 0, speed 1, dt 0.02 gives a
            // threshold of 0.02, so smooth becomes 0.01.
            if (Mathf.Abs(diff) < longslip_smoot_speed * Time.deltaTime)
            {
                longslip_smooth = longslip_goal;
            }
            else
            {
                longslip_smooth += diff * longslip_smoot_speed * Time.deltaTime;
            }

            Transform body = Collider.body.transform;
            Vector3 up = Collider.transform.up;
            Vector3 forward = Collider.transform.forward;
            Texture2D lightmap = TerrainManager.Instance.LightmapTexture;
            // The lightmap UV is sampled at the wheel's ground hit point in world x/z, so
            // particles pick up the terrain shading under the tire.
            Vector2 lightmapUV = TerrainManager.Instance.GetLightMapuv(Collider.HitPoint.point.x, Collider.HitPoint.point.z);

            for (int i = 0; i < active.Count; i++)
            {
                active[i].system.enableEmission = true;

                if (!Collider.onGround)
                {
                    active[i].system.emissionRate = 0;
                }
                else
                {
                    // Emission falls as smoothed longitudinal slip rises. Example: base_rate 20
                    // and longslip_smooth 0.25 give 15 particles per second.
                    active[i].system.emissionRate = active[i].base_rate * (1f - longslip_smooth);

                    Vector3 velocity = Collider.body.GetPointVelocity(Collider.transform.position);

                    if (lightmap)
                    {
                        active[i].material.SetVector(idLightShadowTexUV, lightmapUV);
                    }

                    // Compares squared speed to 1, so the 1 m/s threshold needs no square root.
                    // Below it the emitter is silenced.
                    float speed = velocity.sqrMagnitude;

                    if (speed >= 1)
                    {
                        // Velocity is reversed so the particles are thrown opposite to the wheel's
                        // motion.
                        velocity = -velocity;
                        speed = Mathf.Sqrt(speed);

                        // The pitch sign flips when the reversed velocity points along the body's
                        // forward axis, as happens when reversing.
                        float sign = Mathf.Sign(Vector3.Dot(velocity, body.forward));
                        // Yaw is the unsigned angle between the reversed velocity and world
                        // forward, given a sign from its x direction, which turns it into a
                        // heading in degrees.
                        float yaw = Vector3.Angle(velocity, Vector3.forward) * Mathf.Sign(Vector3.Dot(velocity, Vector3.right));
                        // Pitch boost grows linearly up to 30 m/s. Example: at 15 m/s speedFactor
                        // is 0.5, so pitch is body pitch + 17.5 + 10 degrees.
                        float speedFactor = Mathf.Min(1, velocity.magnitude / 30);

                        active[i].system.transform.rotation = Quaternion.Euler((body.rotation.eulerAngles.x + speedFactor * 35 + 10) * sign, yaw, 0);
                        // Places the emitter one radius ahead along its own new forward and one
                        // radius below the wheel centre, which is roughly the tire's contact
                        // patch.
                        active[i].system.transform.position = WheelGraphic.transform.position + active[i].system.transform.forward * Collider.radius - up * Collider.radius;
                    }
                    else
                    {
                        active[i].system.emissionRate = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs the two wheels of one axle. Left and Right hold the wheel graphic positions in the
    /// axle's parent space as rest positions, which UpdateWheelGraphics lowers by SpringFactor.
    /// </summary>
    private class Axle
    {
        public Vector3 CenterInCarSpace;
        public Transform transform;
        public Wheel[] Wheels;
        public Vector3 Left;
        public Vector3 Right;

        public Axle(Transform car, Transform axle, Wheel leftWheel, Wheel rightWheel)
        {
            transform = axle;
            Wheels = new Wheel[] { leftWheel, rightWheel };

            // The axle graphic is optional. Left and Right are only filled when it exists, and
            // UpdateWheelGraphics checks transform for null before reading them.
            if (axle != null)
            {
                Left = transform.parent.InverseTransformPoint(leftWheel.WheelGraphic.position);
                Right = transform.parent.InverseTransformPoint(rightWheel.WheelGraphic.position);
            }

            Vector3 left = car.InverseTransformPoint(leftWheel.Collider.transform.position);
            Vector3 right = car.InverseTransformPoint(rightWheel.Collider.transform.position);

            // Midpoint of the two wheel colliders, expressed in car space.
            CenterInCarSpace = (left + right) / 2;
        }
    }

    /// <summary>
    /// Drives a suspension-arm animation from one wheel's compression through the AnimationControl
    /// on the arm's graphics.
    /// </summary>
    private class Arm
    {
        public AnimationControl ac;
        public Wheel wheel;

        /// <summary>
        /// Starting at float.MaxValue means the first UpdateSpring never rate-limits, so the arm
        /// jumps straight to its initial pose.
        /// </summary>
        float lastState = float.MaxValue;
        float springOutSpeed = 5;

        public Arm(Transform graphics, Wheel w)
        {
            ac = graphics.GetComponent<AnimationControl>();
            wheel = w;
        }

        public void UpdateSpring()
        {
            // AnimState is 1 - compression. Compressing (state falling) applies at once, but
            // extending is limited to springOutSpeed per second. Example: last 0.2, target 0.8, dt
            // 0.02 gives 0.3.
            float state = 1f - wheel.Collider.compression;

            if (state > lastState)
            {
                state = lastState + Mathf.Min(state - lastState, Time.deltaTime * springOutSpeed);
            }

            ac.AnimState = state;
            lastState = state;
        }
    }

    /// <summary>
    /// Prefab instantiated once per ExhaustPivots entry in Start; its ParticleSystem component
    /// becomes an exhaust emitter.
    /// </summary>
    public UnityEngine.Object Exhaust;

    public Transform[] ExhaustPivots;

    ParticleSystem[] exhaustEmitters;

    /// <summary>
    /// When empty, InitSounds creates no motor, RPM, speed or slide events for this car.
    /// </summary>
    public string FMOD_event = string.Empty;
    public float FMOD_minRPM;
    /// <summary>
    /// InitSounds sets FMOD_mul to FMOD_maxRPM / 8000. motorRPM volume is rpm_sound_now divided by
    /// FMOD_maxRPM.
    /// </summary>
    public float FMOD_maxRPM = 8000;
    public float FMOD_mul = 1;
    public float FMOD_crashType = 0.5f;

    public bool FMOD_AirBrake;
    /// <summary>
    /// Values written to the Impact parameter for the light, middle and hard impact tiers chosen in
    /// UpdateSounds.
    /// </summary>
    public float FMOD_impactLight = 0.25f;
    public float FMOD_impactMiddle = 1.25f;
    public float FMOD_impactHard = 2.25f;

    EventInstance MotorSound;
    EventInstance motorRPM;
    ParameterInstance motorThrottle;
    ParameterInstance motorGearShift;
    ParameterInstance motorExhaust;
    ParameterInstance motorAirbrake;
    EventInstance GroundSound;
    EventInstance groundSpeed;
    EventInstance groundSlide;
    EventInstance groundWater;
    ParameterInstance groundType;
    /// <summary>
    /// InitSounds overwrites these public thresholds with the private values below, so the private
    /// values are the ones compared against MaxDeltaSpring.
    /// </summary>
    public float ImpactLightLimit = 0.05f;
    public float ImpactMiddleLimit = 0.25f;
    public float ImpactHardLimit = 0.55f;
    float impactLightLimit = 0.09f;
    float impactMiddleLimit = 0.15f;
    float impactHardLimit = 0.2f;

    public bool FMOD_Exhaust = true;

    /// <summary>
    /// Arrays are sized from the static pool counts when the component is constructed. CrashSound
    /// entries are created in InitSounds but only started when a collision happens.
    /// </summary>
    EventInstance[] CrashSound = new EventInstance[crashSoundCount];
    ParameterInstance[] crashCrashes = new ParameterInstance[crashSoundCount];
    ParameterInstance[] crashCarType = new ParameterInstance[crashSoundCount];
    int currentCrashSound;
    EventInstance[] ImpactSound = new EventInstance[imactSoundCount];
    ParameterInstance[] impact = new ParameterInstance[imactSoundCount];
    int currentImpactSound;
    Vector3 impactv;
    float impact_y;
    bool collide;
    float force;
    float rpm_sound_now;
    float water_sound_now;
    float ground_sound_now;
    /// <summary>
    /// Recomputed from the current gap on every UpdateSounds, so motor and ground levels ease
    /// exponentially instead of moving at a fixed speed.
    /// </summary>
    float sound_fade_speed = 8000;
    /// <summary>
    /// Ramped in Update toward PlayerProfile's SFX volume, and applied to crash and impact events
    /// when they start.
    /// </summary>
    float volume = 1f;

    public float MAX_SPEED = 21.66f;

    /// <summary>
    /// Each event is fetched only when its handle is not already valid, so calling this again
    /// reuses the existing instances. Without GameLogic.Instance no event is created here.
    /// </summary>
    private void InitSounds()
    {
        ImpactHardLimit = impactHardLimit;
        ImpactMiddleLimit = impactMiddleLimit;
        ImpactLightLimit = impactLightLimit;

        // Ground and impact sounds are created only for the player's vehicle. Crash sounds are
        // created for every car while GameLogic exists.
        bool isPlayer = GameLogic.Instance != null && GameLogic.Instance.PlayerVehicle.transform == transform;

        if (GameLogic.Instance != null)
        {
            if (FMOD_event != string.Empty)
            {
                if (!MotorSound.isValid())
                {
                    MotorSound = SoundManager.Instance.GetEvent(FMOD_event);
                }

                if (!motorRPM.isValid())
                {
                    motorRPM = SoundManager.Instance.GetEvent("event:/RPM");
                }

                if (motorRPM.isValid())
                {
                    motorRPM.start();
                }

                if (!groundSpeed.isValid())
                {
                    groundSpeed = SoundManager.Instance.GetEvent("event:/Speed");
                }

                if (groundSpeed.isValid())
                {
                    groundSpeed.start();
                }

                if (!groundSlide.isValid())
                {
                    groundSlide = SoundManager.Instance.GetEvent("event:/Slide");
                }

                if (groundSlide.isValid())
                {
                    groundSlide.start();
                }

                if (MotorSound.isValid())
                {
                    MotorSound.start();

                    MotorSound.getParameter("GearShift", out motorGearShift);

                    MotorSound.getParameter("Load", out motorThrottle);

                    MotorSound.getParameter("Exhaust", out motorExhaust);
                    
                    if (FMOD_AirBrake)
                    {
                        MotorSound.getParameter("Airbrake", out motorAirbrake);
                    }

                    // Scales engine rpm into the sound's fixed 8000-rpm range. Example:
                    // FMOD_maxRPM 6000 gives 0.75, so 4000 rpm is sent as 3000.
                    FMOD_mul = FMOD_maxRPM / 8000;
                }
            }
        }

        if (isPlayer && GameLogic.Instance != null && !GroundSound.isValid())
        {
            GroundSound = SoundManager.Instance.GetEvent(GameLogic.Instance.GroundSoundEvent);
        }

        if (GroundSound.isValid())
        {
            GroundSound.start();
            GroundSound.getParameter("GroundType", out groundType);

            if (groundType.isValid())
            {
                // The ground type is set once at start from GameLogic and is not updated
                // afterwards here.
                groundType.setValue(GameLogic.Instance.GroundSoundType);
            }
        }

        if (GameLogic.Instance != null && !CrashSound[0].isValid())
        {
            for (int i = 0; i < crashSoundCount; i++)
            {
                CrashSound[i] = SoundManager.Instance.GetEvent("event:/Crashes");
                // Crash events are created with their Crashes parameter cached but are not
                // started; UpdateSounds starts one per collision.
                CrashSound[i].getParameter("Crashes", out crashCrashes[i]);
            }
        }

        if (isPlayer && GameLogic.Instance != null && !ImpactSound[0].isValid())
        {
            for (int i = 0; i < imactSoundCount; i++)
            {
                ImpactSound[i] = SoundManager.Instance.GetEvent("event:/CarSounds/Impacts");
            }
        }

        // Impact events start immediately, and UpdateSounds restarts the current one whenever it
        // has stopped and a hit is strong enough.
        if (ImpactSound[0].isValid())
        {
            for (int i = 0; i < imactSoundCount; i++)
            {
                ImpactSound[i].start();
                ImpactSound[i].getParameter("Impact", out impact[i]);
            }
        }
    }

    /// <summary>
    /// Gathers every event handle, including both pools, and stops and releases each valid one
    /// immediately. Called from OnDestroy.
    /// </summary>
    private void DestroySounds()
    {
        impactv = transform.up;
        List<EventInstance> sounds = new List<EventInstance> { MotorSound, motorRPM, GroundSound, groundSpeed, groundSlide, groundWater };
        sounds.AddRange(CrashSound);
        sounds.AddRange(ImpactSound);
        foreach (EventInstance sound in sounds)
        {
            if (sound.isValid())
            {
                sound.stop(STOP_MODE.IMMEDIATE);
                sound.release();
            }
        }
    }

    private void UpdateSounds()
    {
        if (MotorSound.isValid() && GameLogic.Instance != null)
        {
            float rpm = powertrain.rpm * FMOD_mul;
            // The heard rpm chases the real rpm at twice the gap per second. Example: a gap of
            // 1000 with dt 0.02 adds 40 this frame.
            float diff = rpm - rpm_sound_now;

            sound_fade_speed = Mathf.Abs(diff) * 2;
            rpm_sound_now += Mathf.Sign(diff) * sound_fade_speed * Time.deltaTime;

            if (motorRPM.isValid())
            {
                FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(gameObject, null);

                motorRPM.set3DAttributes(attributes);
                motorRPM.setVolume(rpm_sound_now / FMOD_maxRPM);
            }

            if (motorGearShift.isValid())
            {
                // GearShift is 1 while the powertrain is clutching and 0 otherwise.
                motorGearShift.setValue(powertrain.Clutching == false ? 0 : 1);
            }

            if (motorThrottle.isValid())
            {
                // Negative throttle (reverse uses -1) is clamped to 0 for the Load parameter.
                motorThrottle.setValue(Mathf.Max(0, Throttle));
            }

            // Airbrake is only written while Brake exceeds 0.5, so between brakings the parameter
            // keeps its last value.
            if (FMOD_AirBrake && Brake > 0.5f && motorAirbrake.isValid())
            {
                motorAirbrake.setValue(Brake);
            }

            if (motorExhaust.isValid())
            {
                // A target more than 1000 rpm below the heard rpm, as when lifting off or shifting
                // up, writes 0.75 to Exhaust.
                if (diff < -1000)
                {
                    if (motorExhaust.isValid())
                    {
                        motorExhaust.setValue(0.75f);
                    }
                }
            }
        }

        if (GameLogic.Instance != null)
        {
            if (WheelOnGround())
            {
                // Squared speed is capped at 900, i.e. 30 m/s, and normalised to 0..1. Example: 15
                // m/s gives 225/900 = 0.25.
                float drag = Mathf.Min(900, GetComponent<Rigidbody>().velocity.sqrMagnitude) / 900;
                float slip = Mathf.Abs(maxSlip);

                // Small non-zero values are lifted to 0.3. Example: 5 m/s gives 25/900 ≈ 0.028,
                // which becomes 0.3, so slow rolling is still heard.
                if (drag > 0.001f && drag <= 0.2f)
                {
                    drag = 0.3f;
                }

                // Target ground level is the mean of drag and slip, eased at four times the gap
                // per second.
                float diff = (drag + slip) * 0.5f - ground_sound_now;

                sound_fade_speed = Mathf.Abs(diff) * 4;
                ground_sound_now += Mathf.Sign(diff) * sound_fade_speed * Time.deltaTime;

                if (groundSpeed.isValid())
                {
                    FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(gameObject, null);

                    groundSpeed.set3DAttributes(attributes);
                    groundSpeed.setVolume(ground_sound_now);
                }

                if (groundSlide.isValid())
                {
                    FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(gameObject, null);

                    groundSlide.set3DAttributes(attributes);
                    groundSlide.setVolume(slip);
                }

                if (groundWater.isValid())
                {
                    FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(gameObject, null);

                    groundWater.set3DAttributes(attributes);
                    // Water is the sum over all wheels, not an average.
                    groundWater.setVolume(Water);
                }
            }
            else
            {
                if (groundSpeed.isValid())
                {
                    groundSpeed.setVolume(0);
                }

                if (groundWater.isValid())
                {
                    groundWater.setVolume(0);
                }

                if (groundSlide.isValid())
                {
                    groundSlide.setVolume(0);
                }
            }
        }

        // Plays one crash per collide flag set by OnCollisionEnter, with force as the Crashes
        // parameter. Clearing both afterwards stops the same hit from replaying.
        if (collide && CrashSound[currentCrashSound].isValid() && GameLogic.Instance != null)
        {
            crashCrashes[currentCrashSound].setValue(force);
            CrashSound[currentCrashSound].start();
            CrashSound[currentCrashSound].setVolume(volume);

            FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes( this.gameObject, null );

            CrashSound[currentCrashSound].set3DAttributes(attributes);

            force = 0;
            collide = false;
        }

        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;

        if (ImpactSound[currentImpactSound].isValid())
        {
            ImpactSound[currentImpactSound].getPlaybackState(out state);
        }

        ImpactSound[currentImpactSound].getPlaybackState(out state);

        // A new impact waits until the current pool slot has stopped playing. With one slot,
        // impacts never overlap.
        if (state == PLAYBACK_STATE.STOPPED && ImpactSound[currentImpactSound].isValid() && GameLogic.Instance != null)
        {
            // Strongest per-wheel compression change this frame, sorted into tiers. Example: 0.18
            // against the private limits 0.09/0.15/0.2 exceeds 0.15 but not 0.2, so
            // FMOD_impactMiddle is used.
            float f = MaxDeltaSpring;

            if (f > ImpactLightLimit)
            {
                if (f > ImpactHardLimit)
                {
                    impact[currentImpactSound].setValue(FMOD_impactHard);
                }
                else if (f > ImpactMiddleLimit)
                {
                    impact[currentImpactSound].setValue(FMOD_impactMiddle);
                }
                else if (f > ImpactLightLimit)
                {
                    impact[currentImpactSound].setValue(FMOD_impactLight);
                }

                ImpactSound[currentImpactSound].start();

                FMOD.ATTRIBUTES_3D attributes = UnityUtil.to3DAttributes(gameObject, null);

                ImpactSound[currentImpactSound].set3DAttributes(attributes);
                ImpactSound[currentImpactSound].setVolume(volume);

                // Advances round the impact pool, wrapping at imactSoundCount.
                ++currentImpactSound;
                currentImpactSound %= imactSoundCount;
            }
        }
    }

    public Transform frontAxleGrapics;
    public Transform rearAxleGrapics;
    public Transform kardanGrapics;
    public Transform kardanFixed;
    public Transform kardanGrapicsFront;
    public Transform kardanFixedFront;
    /// <summary>
    /// Arms are built in pairs: when a left arm graphic is set, the matching right one is
    /// constructed too, so both must be assigned together.
    /// </summary>
    public Transform armFLGraphics;
    public Transform armFRGraphics;
    public Transform armRLGraphics;
    public Transform armRRGraphics;
    /// <summary>
    /// Order matters: entries 0 and 1 form the front axle and front arms, entries 2 and 3 the rear.
    /// </summary>
    public Transform[] Wheels;
    /// <summary>
    /// Required in Start, which copies its local position into the Rigidbody's centre of mass and
    /// uses it in initTuning.
    /// </summary>
    public Transform centerOfMass;

    Axle frontAxle;
    Axle rearAxle;
    Arm armFL;
    Arm armFR;
    Arm armRL;
    Arm armRR;

    public Transform Top;

    public Collider[] chassisColliders;
    public Collider lokharito;

    SoundControl soundControl;

    public Collider gamelogicCollider;
    public GameObject flagSlot;

    float defaultWheelFriction;
    float defaultWheelBounciness;

    public float inertiaFactor = 1f;
    /// <summary>
    /// Steering angle in degrees at a steer ratio of ±1, before the slip reduction applied in
    /// UpdateSteering.
    /// </summary>
    public float MaximumSteerAngle = 60;
    float maxSteerMul = 1;

    [HideInInspector]
    public float SteerSpeed = 2.2f;

    public bool rescue_me;

    /// <summary>
    /// While set, Update calls StopingCar instead of DriveControll, so player throttle input is
    /// ignored.
    /// </summary>
    [HideInInspector]
    public bool force_stop;

    /// <summary>
    /// Null until Start runs. Most wheel queries and per-frame methods index it without a check.
    /// </summary>
    public Wheel[] allWheels { get; private set; }
    public Powertrain powertrain { get; set; }
    public bool Started { get; private set; }
    public int CarLayer { get; private set; }
    public int WheelLayer { get; private set; }

    /// <summary>
    /// Raw driver input. DriveControll turns it into Throttle, ThrottleSign and Brake.
    /// </summary>
    public float ActualThrottle { get; set; }
    public float Throttle { get; set; }
    public float ThrottleSign { get; set; }
    public float Brake { get; set; }
    public float Handbrake { get; set; }
    public float Steer { get; set; }
    public bool FlyControl { get; set; }

    /// <summary>
    /// Getter returns the angle computed in the last UpdateSteering. The setter writes the ratio
    /// field directly, bypassing the clamp. Example: max 60 and multiplier 1, setting 30 gives
    /// ratio 0.5.
    /// </summary>
    public float ActualSteerAngle
    {
        get { return actualSteerAngle; }
        set { actualSteerRatio = value / (MaximumSteerAngle * maxSteerMul); }
    }

    /// <summary>
    /// Target steer ratio clamped to -1..1. FixedUpdate moves ActualSteerRatio toward it.
    /// </summary>
    public float SteerRatioGoal
    {
        get { return steerRatioGoal; }
        set { steerRatioGoal = Mathf.Clamp(value, -1, 1); }
    }

    public float ActualSteerRatio
    {
        get { return actualSteerRatio; }
        set { actualSteerRatio = Mathf.Clamp(value, -1, 1); }
    }

    float actualSteerRatio;
    float steerRatioGoal;

    public void ShiftUp()
    {
        powertrain.ShiftUp();
    }

    public void ShiftDown()
    {
        powertrain.ShiftDown();
    }

    [HideInInspector]
    public bool checkWater = true;

    /// <summary>
    /// While true, DriveControll ends by applying full brake.
    /// </summary>
    bool car_stopped = true;

    /// <summary>
    /// Angular drag captured in Awake, before AntiRollbarOnFly changes it; restored whenever a
    /// wheel touches ground.
    /// </summary>
    float defaultAngularDrag;

    /// <summary>
    /// Set for cars that skip updateArcadeHelper in FixedUpdate.
    /// </summary>
    [HideInInspector]
    public bool NetCar;

    /// <summary>
    /// Resolves layers, moves every child collider still on layer 0 onto the Car layer, caches the
    /// Powertrain and the default angular drag, and, in preview, does the same disabling as
    /// MenuMode(true).
    /// </summary>
    private void Awake()
    {
        CarLayer = LayerMask.NameToLayer("Car");
        WheelLayer = LayerMask.NameToLayer("Wheel");

        Collider[] allColliders = transform.GetComponentsInChildren<Collider>();

        for (int i = 0; i < allColliders.Length; ++i)
        {
            // Only colliders on the default layer are moved, so colliders already on the Wheel or
            // other layers keep them.
            if (allColliders[i].gameObject.layer == 0)
            {
                allColliders[i].gameObject.layer = CarLayer;
            }
        }

        powertrain = GetComponent<Powertrain>();

        if (previewMode == true)
        {
            powertrain.enabled = false;
            WheelPhysics[] whPhScripts = transform.GetComponentsInChildren<WheelPhysics>();
            foreach (WheelPhysics whPhScript in whPhScripts)
            {
                whPhScript.enabled = false;
                // Pins each wheel at half compression, not moving and on ground, so arms and
                // particles show a resting pose while physics is off.
                whPhScript.compression = 0.5f;
                whPhScript.deltacompression = 0f;
                whPhScript.onGround = true;
            }

            CarParticleControl CPC = transform.GetComponent<CarParticleControl>();

            if (CPC != null)
            {
                CPC.enabled = false;
            }

            EngineSound eSound = transform.GetComponentInChildren<EngineSound>();

            if (eSound != null)
            {
                eSound.enabled = false;
            }

            SoundControl SCS = transform.GetComponentInChildren<SoundControl>();

            if (SCS != null)
            {
                SCS.enabled = false;
            }
        }

        defaultAngularDrag = GetComponent<Rigidbody>().angularDrag;
    }

    private bool previewMode = false;

    /// <summary>
    /// Enable menuMode for car menu preview.
    /// </summary>
    public void MenuMode(bool menuMode)
    {
        // true freezes the car for a menu preview by disabling the powertrain, wheel physics,
        // particle control and sound components. false re-enables them but does not reset the
        // pinned compression values.
        previewMode = menuMode;

        if (previewMode == true)
        {
            powertrain.enabled = false;
            WheelPhysics[] whPhScripts = transform.GetComponentsInChildren<WheelPhysics>();
            foreach (WheelPhysics whPhScript in whPhScripts)
            {
                whPhScript.enabled = false;
                whPhScript.compression = 0.5f;
                whPhScript.deltacompression = 0f;
                whPhScript.onGround = true;
            }

            CarParticleControl CPC = transform.GetComponent<CarParticleControl>();

            if (CPC != null)
            {
                CPC.enabled = false;
            }

            EngineSound eSound = transform.GetComponentInChildren<EngineSound>();
            if (eSound != null)
            {
                eSound.enabled = false;
            }

            SoundControl SCS = transform.GetComponentInChildren<SoundControl>();
            if (SCS != null)
            {
                SCS.enabled = false;
            }
        }
        else
        {
            powertrain.enabled = true;
            WheelPhysics[] whPhScripts = transform.GetComponentsInChildren<WheelPhysics>();
            foreach (WheelPhysics whPhScript in whPhScripts)
            {
                whPhScript.enabled = true;
            }

            CarParticleControl CPC = transform.GetComponent<CarParticleControl>();

            if (CPC != null)
            {
                CPC.enabled = true;
            }

            EngineSound eSound = transform.GetComponentInChildren<EngineSound>();

            if (eSound != null)
            {
                eSound.enabled = true;
            }

            SoundControl SCS = transform.GetComponentInChildren<SoundControl>();

            if (SCS != null)
            {
                SCS.enabled = true;
            }
        }
    }

    /// <summary>
    /// Instantiates the GameLogic ground and water particle prefabs under the given parent with
    /// zero local pose, and registers every contained ParticleSystem with the wheel in the matching
    /// list.
    /// </summary>
    private void AddGroundParticle(Transform _parent, Wheel wheel)
    {
        if (GameLogic.Instance != null && GameLogic.Instance.groundParticleSystem != null)
        {
            GameObject groundParticle = Instantiate(GameLogic.Instance.groundParticleSystem);

            groundParticle.transform.parent = _parent;
            groundParticle.transform.position = Vector3.zero;
            groundParticle.transform.rotation = Quaternion.Euler(0, 0, 0);
            groundParticle.transform.localPosition = Vector3.zero;
            groundParticle.transform.localRotation = Quaternion.Euler(0, 0, 0);
            ParticleSystem[] systems = groundParticle.transform.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < systems.Length; i++)
            {
                wheel.AddParticleSystem(systems[i]);
            }
        }

        if (GameLogic.Instance != null && GameLogic.Instance.waterParticleSystem != null)
        {
            GameObject waterParticles = Instantiate(GameLogic.Instance.waterParticleSystem);

            waterParticles.transform.parent = _parent;
            waterParticles.transform.position = Vector3.zero;
            waterParticles.transform.rotation = Quaternion.Euler(0, 0, 0);
            waterParticles.transform.localPosition = Vector3.zero;
            waterParticles.transform.localRotation = Quaternion.Euler(0, 0, 0);

            // The water particle object starts inactive.
            waterParticles.SetActive(false);

            ParticleSystem[] systems = waterParticles.transform.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < systems.Length; i++)
            {
                wheel.AddWaterParticleSystem(systems[i]);
            }
        }
    }

    private void Start()
    {
        // The listener makes FMOD's 3D attributes relative to this car. InitSounds runs before the
        // wheels exist, since it does not need them.
        gameObject.AddComponent<StudioListener>();
        InitSounds();

        GetComponent<Rigidbody>().centerOfMass = centerOfMass.localPosition;

        if (previewMode)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }

        // Scales the Rigidbody's inertia tensor; values above 1 make the car slower to rotate.
        GetComponent<Rigidbody>().inertiaTensor *= inertiaFactor;

        allWheels = new Wheel[Wheels.Length];
        List<WheelPhysics> poweredWheels = new List<WheelPhysics>();

        for (int i = 0; i < Wheels.Length; ++i)
        {
            Wheel newWheel = new Wheel();

            allWheels[i] = newWheel;

            newWheel.WheelGraphic = Wheels[i];
            // The WheelPhysics is found under the wheel graphic and then reparented to the car
            // below, so the graphic's steering rotation in UpdateWheelGraphics does not carry the
            // collider with it.
            newWheel.Collider = newWheel.WheelGraphic.GetComponentInChildren<WheelPhysics>();

            for (int w = 0; w < newWheel.WheelGraphic.childCount; ++w)
            {
                Transform t = newWheel.WheelGraphic.GetChild(w);

                // A child is taken as the tire when its tag or name is "Tire". If several match,
                // the last one wins.
                if (t.tag == "Tire" || t.name == "Tire")
                {
                    newWheel.TireGraphic = t;
                }
            }

            if (!previewMode)
            {
                // Must run before the collider is reparented, because it attaches particles to the
                // collider's original parent.
                AddGroundParticle(newWheel.Collider.transform.parent, newWheel);
            }

            if (newWheel.Collider.DriveWheel)
            {
                poweredWheels.Add(newWheel.Collider);
            }

            newWheel.Collider.transform.parent = transform;
        }

        // Wheels flagged DriveWheel receive engine torque from the powertrain.
        powertrain.SetPoweredWheels(poweredWheels.ToArray());

        // graphics of the left, right and kardan axles
        frontAxle = new Axle(this.transform, frontAxleGrapics, allWheels[0], allWheels[1]);

        // graphics of the front left & right arms
        if (armFLGraphics != null)
        {
            armFL = new Arm(armFLGraphics, allWheels[0]);
            armFR = new Arm(armFRGraphics, allWheels[1]);

            if (previewMode)
            {
                armFL.UpdateSpring();
                armFR.UpdateSpring();
            }
        }

        // Rear axle and arms use wheels 2 and 3. A preview arm is posed once here because Update's
        // arm pass happens later.
        rearAxle = new Axle(this.transform, rearAxleGrapics, allWheels[2], allWheels[3]);
        if (armRLGraphics != null)
        {
            armRL = new Arm(armRLGraphics, allWheels[2]);
            armRR = new Arm(armRRGraphics, allWheels[3]);

            if (previewMode)
            {
                armRL.UpdateSpring();
                armRR.UpdateSpring();
            }
        }

        foreach (var w in allWheels)
        {
            // A wheel whose local x is greater than 0 counts as right-hand; the steering, pairing
            // and anti-roll code use this.
            if (this.transform.InverseTransformPoint(w.Collider.transform.position).x > 0)
            {
                w.Collider.Right = true;
            }
            else
            {
                w.Collider.Right = false;
            }
        }

        // do initial pairing of the wheels.
        foreach (var w in allWheels)
        {
            // Pairs each unpaired wheel with an unpaired wheel on the opposite side that has the
            // same SteerWheel flag, and links both ways. With four wheels the front left pairs
            // with the front right and the rear left with the rear right.
            if (w.Collider.Pair == null)
                foreach (var w2 in allWheels)
                {
                    if (w2 != w && w2.Collider.Pair == null && w.Collider.Right != w2.Collider.Right && w.Collider.SteerWheel == w2.Collider.SteerWheel)
                    {
                        w.Collider.Pair = w2.Collider;
                        w2.Collider.Pair = w.Collider;
                    }
                }
        }

        // setup exhaust system
        if (ExhaustPivots != null && Exhaust != null)
        {
            // One emitter per pivot, each an instance of the Exhaust prefab at the pivot's origin.
            exhaustEmitters = new ParticleSystem[ExhaustPivots.Length];

            int e = 0;

            foreach (Transform p in ExhaustPivots)
            {
                GameObject exhaustGO = Instantiate(Exhaust) as GameObject;

                exhaustGO.transform.parent = p;
                exhaustGO.transform.localPosition = Vector3.zero;
                exhaustGO.transform.localRotation = Quaternion.Euler(Vector3.zero);
                exhaustEmitters[e] = exhaustGO.GetComponent<ParticleSystem>();

                exhaustEmitters[e].enableEmission = true;

                e++;
            }
        }

        // setup Car main particle systems.
        CarParticleControl CPC = GetComponent<CarParticleControl>();
        if (CPC != null)
        {
            CPC.Init();
        }

        soundControl = GetComponentInChildren<SoundControl>();

        // Runs after allWheels exists, since it reads wheel grip, damping and positions.
        initTuning();

        Started = true;
    }

    /// <summary>
    /// Builds a bump profile curve that rises from 0 to about 0.02 between 0.27 and 0.72 of its
    /// width and falls back to 0 at 1, clamped outside 0..1. Also creates four Bucka records whose
    /// first trigger comes after 1 to 3 units of travel.
    /// </summary>
    private void CreateBuckaCurve()
    {
        bucka = new AnimationCurve();
        bucka.AddKey(0, 0);
        bucka.AddKey(0.13f, 0.0032f);
        bucka.AddKey(0.27f, 0.0199f);
        bucka.AddKey(0.72f, 0.0195f);
        bucka.AddKey(0.83f, 0.0046f);
        bucka.AddKey(1, 0);
        bucka.preWrapMode = WrapMode.Clamp;
        bucka.postWrapMode = WrapMode.Clamp;

        buckas = new Bucka[]
        {
            new Bucka { nextBuckaDist = Random.Range(1, 3f)},
            new Bucka { nextBuckaDist = Random.Range(1, 3f)},
            new Bucka { nextBuckaDist = Random.Range(1, 3f)},
            new Bucka { nextBuckaDist = Random.Range(1, 3f)},
        };
    }

    private void Update()
    {
        if (GameLogic.Instance != null)
        {
            // While playing, volume rises at 0.5 per second of game time. When paused or ended it
            // falls at 0.5 per unscaled second, so the fade-out still runs with a zero time scale.
            // It is clamped to 0..SFXVolume.
            volume = Mathf.Clamp(GameLogic.Instance.GameState != GameState.Paused && GameLogic.Instance.GameState != GameState.Ended ? volume + Time.deltaTime / 2 : volume - Time.unscaledDeltaTime / 2,
                                 0,
                                 PlayerProfile.Instance.SFXVolume);
        }
        else
        {
            volume = PlayerProfile.Instance.SFXVolume;
        }

        var relativeVelocity = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);

        UpdateWheelGraphics(relativeVelocity);
        UpdateExhaust();

        // P toggles carTuning.
        if (Input.GetKeyUp(KeyCode.P))
        {
            carTuning = !carTuning;
        }

        if (force_stop == false)
        {
            DriveControll();
        }
        else
        {
            StopingCar();
        }

        UpdateSounds();

        for (int i = 0; i < allWheels.Length; ++i)
        {
            // A wheel with water 0 emits ground particles; any water switches it to the water set.
            allWheels[i].UpdateParticleRates(allWheels[i].Collider.water == 0, previewMode);
        }
    }

    /// <summary>
    /// With a gear engaged, cuts throttle and brakes lightly; in gear 0 it brakes fully. In both
    /// cases car_stopped is set.
    /// </summary>
    private void StopingCar()
    {
        if (powertrain.gear != 0)
        {
            Throttle = 0;
            ThrottleSign = -1;
            Brake = 0.25f;
            backward = 0;
            car_stopped = true;
        }
        else
        {
            Brake = 1;
            car_stopped = true;
        }
    }

    private void DriveControll()
    {
        // Forward input drives unless UpdateSteering has set brake_on_steer, which then replaces
        // throttle with that brake.
        if (ActualThrottle > 0)
        {
            if (brake_on_steer > 0)
            {
                Throttle = 0;
                ThrottleSign = -1;
                Brake = brake_on_steer;
            }
            else
            {
                Throttle = ActualThrottle;
                ThrottleSign = 1;
                Brake = 0;
            }

            car_stopped = false;
        }
        else if (ActualThrottle < 0)
        {
            // Reverse input while in a forward gear brakes first, at half the input's magnitude
            // (-1 gives 0.5), and resets the reverse timer.
            if (powertrain.gear > 0)
            {
                Throttle = 0;
                ThrottleSign = -1;
                Brake = ActualThrottle * -0.5f;
                backward = 0;
                car_stopped = true;
            }
            else if (backward < 0.1f)
            {
                backward += Time.deltaTime;
                car_stopped = true;
            }

            if (backward >= 0.1 && force_stop == false)
            {
                Throttle = -1;
                ThrottleSign = -1;
                Brake = brake_on_steer;
                car_stopped = false;
            }
        }
        else
        {
            // No input coasts. car_stopped keeps its previous value, so a stopped car stays
            // braked.
            Throttle = 0;
            ThrottleSign = 0;
            Brake = brake_on_steer;
        }

        // The final brake is decided by car_stopped alone, 1 or 0, replacing the values set above.
        if (car_stopped)
        {
            Brake = 1;
        }
        else
        {
            Brake = 0;
        }
    }

    private void FixedUpdate()
    {
        // Mathf.Sign returns 1 for zero, so when goal and actual are equal the ratio steps up and
        // is then snapped back by the overshoot check.
        float sign = Mathf.Sign(steerRatioGoal - actualSteerRatio);

        if (sign != 0)
        {
            // Moving toward zero or across it uses SteerCenteringSpeed; moving further out on the
            // same side uses SteeringSpeed. Example: actual 0.5, goal -0.5, dt 0.02, centering 5
            // gives 0.4.
            if (steerRatioGoal == 0 || Mathf.Sign(steerRatioGoal) != Mathf.Sign(actualSteerRatio))
            {
                ActualSteerRatio = actualSteerRatio + sign * Time.fixedDeltaTime * SteerCenteringSpeed;
            }
            else
            {
                ActualSteerRatio = actualSteerRatio + sign * Time.fixedDeltaTime * SteeringSpeed;
            }

            // When the step crosses the goal the sign of the gap flips, and the ratio is set
            // exactly to the goal.
            if (sign != Mathf.Sign(steerRatioGoal - actualSteerRatio))
            {
                ActualSteerRatio = steerRatioGoal;
            }
        }

        var relativeVelocity = transform.InverseTransformDirection(GetComponent<Rigidbody>().velocity);

        powertrain.Throttle = Throttle;
        powertrain.ThrottleInput = ThrottleSign;

        for (int i = 0; i < allWheels.Length; i++)
        {
            var w = allWheels[i].Collider;

            // Every wheel gets the same brake and handbrake. A brake raised later in this step by
            // UpdateSteering reaches the wheels on a later step.
            w.brake = Brake;
            w.handbrake = Handbrake;
        }

        updateRollOverCheck();

        UpdateDrag(relativeVelocity);
        UpdateSteering(relativeVelocity);

        ApplyFlyControl();

        AntiRollbarOnFly(relativeVelocity);

        updateAntiRollbar();

        if (!NetCar)
        {
            updateArcadeHelper(relativeVelocity);
        }

        updateFakeStop();

        // Set by reset and consumed once here, so velocities are cancelled in exactly one physics
        // step.
        if (stop_rigidbody)
        {
            StopRigidbody();
            stop_rigidbody = false;
        }
    }

    bool stop_rigidbody = false;

    /// <summary>
    /// Cancels linear motion in one step with force -v*m/dt. For rotation, A is the moment of
    /// inertia about the current spin axis, taken from the unit axis in local space and the
    /// diagonal inertia tensor, and torque -ω*A/dt cancels the spin in the same step.
    /// </summary>
    private void StopRigidbody()
    {
        GetComponent<Rigidbody>().AddForce(GetComponent<Rigidbody>().velocity * (-GetComponent<Rigidbody>().mass / Time.fixedDeltaTime));
        Vector3 av = GetComponent<Rigidbody>().angularVelocity.normalized;
        Vector3 B = transform.worldToLocalMatrix.MultiplyVector(av);
        float A = Vector3.Dot(new Vector3(B.x * GetComponent<Rigidbody>().inertiaTensor.x, B.y * GetComponent<Rigidbody>().inertiaTensor.y, B.z * GetComponent<Rigidbody>().inertiaTensor.z), B);
        GetComponent<Rigidbody>().AddTorque(GetComponent<Rigidbody>().angularVelocity * (-A / Time.fixedDeltaTime));
    }

    private void updateRollOverCheck()
    {
        // Rolled over means tilted more than 80 degrees from world up with no wheel touching
        // ground.
        bool b = Vector3.Angle(transform.up, Vector3.up) > 80 && !WheelOnGround();

        if (b != IsRolledOver)
        {
            IsRolledOver = b;
        }
    }

    float fakeStopTime;

    bool sleeping = false;

    private void updateFakeStop()
    {
        // Counts time spent below 0.1 m/s with no throttle input. After more than 5 s the car and
        // its wheels are put to sleep. Any motion or input resets the count and wakes them.
        if (GetComponent<Rigidbody>().velocity.magnitude < 0.1f && ThrottleSign == 0)
        {
            fakeStopTime += Time.deltaTime;
        }
        else
        {
            fakeStopTime = 0;

            WakeUpPhysics();
        }

        if (fakeStopTime > 5)
        {
            SleepPhysics();
        }
    }

    /// <summary>
    /// Sleep physics.
    /// </summary>
    public void SleepPhysics()
    {
        // The sleeping flag makes repeated calls do nothing. It also makes the anti-roll,
        // unsprung-weight, arcade and fly helpers return early.
        if (!sleeping)
        {
            for (int i = 0; i < allWheels.Length; ++i)
            {
                allWheels[i].Collider.SleepPhysics = true;
            }

            GetComponent<Rigidbody>().Sleep();
            sleeping = true;
        }
    }

    /// <summary>
    /// Wakes up physics.
    /// </summary>
    public void WakeUpPhysics()
    {
        // Clears the wheels' sleep flags and wakes the Rigidbody, only when currently sleeping.
        if (sleeping)
        {
            for (int i = 0; i < allWheels.Length; ++i)
            {
                allWheels[i].Collider.SleepPhysics = false;
            }

            GetComponent<Rigidbody>().WakeUp();
            sleeping = false;
        }
    }

    private void LateUpdate()
    {
        // Cleared after every frame. OnCollisionStay sets it again during physics whenever terrain
        // is touched, so it only reads true in the frame of such a contact.
        Grounded = false;
    }

    float collHelperTime;

    Vector3 collHelperPos = Vector3.zero;

    private float lastrpm;

    private void UpdateExhaust()
    {
        if (exhaustEmitters == null)
        {
            return;
        }

        // Below 10 m/s emission follows the rpm rise since the last frame times half the throttle,
        // with a minimum of 1. Example: 3000 to 3200 rpm at full throttle gives 100. At 10 m/s and
        // above it stays at 1.
        float velocity = GetComponent<Rigidbody>().velocity.magnitude;

        for (int i = 0; i < exhaustEmitters.Length; i++)
        {
            if (velocity < 10)
            {
                exhaustEmitters[i].emissionRate = Mathf.Max(1, (powertrain.rpm - lastrpm) * 0.5f * powertrain.Throttle);
            }
            else
            {
                exhaustEmitters[i].emissionRate = 1;
            }
        }

        lastrpm = powertrain.rpm;
    }

    float steer_slip = 0;

    float prev_steer_ratio = 0;

    private void UpdateWheelGraphics(Vector3 relativeVelocity)
    {
        for (int i = 0; i < allWheels.Length; i++)
        {
            var w = allWheels[i];

            // Computed before the axle pass below, which lowers each axle end by this amount.
            // Example: compression 0.5 and travel 0.2 give 0.1.
            w.SpringFactor = (1f - w.Collider.compression) * w.Collider.suspensionTravel;
        }

        // draw front axle
        if (frontAxle.transform != null)
        {
            // The axle graphic sits at the midpoint of its lowered ends. Its roll about z is the
            // pitch that ToYPR reports for the left-to-right vector, so uneven compression tilts
            // it.
            Vector3 left = frontAxle.Left + Vector3.up * -frontAxle.Wheels[0].SpringFactor;
            Vector3 right = frontAxle.Right + Vector3.up * -frontAxle.Wheels[1].SpringFactor;

            var lr = right - left;
            var _center = left + lr / 2;

            frontAxle.transform.localPosition = _center;

            Vector3 rot = ToYPR(lr);
            frontAxle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot.y));

            if (kardanGrapicsFront != null)
            {
                // kardanGrapicsFront takes its x from the fixed point, sits halfway between
                // kardanFixedFront and the axle centre, and is pitched along that direction.
                _center.x = kardanFixedFront.localPosition.x;

                Vector3 dir = kardanFixedFront.localPosition - _center;
                rot = ToYPR(dir);
                kardanGrapicsFront.transform.localRotation = Quaternion.Euler(new Vector3(rot.y + 90, 0, 0));
                kardanGrapicsFront.transform.localPosition = _center + dir * 0.5f;
            }
        }

        // draw front arms
        if (armFL != null)
        {
            armFL.UpdateSpring();
            armFR.UpdateSpring();
        }

        // draw rear axle
        if (rearAxle.transform != null)
        {
            Vector3 left = rearAxle.Left + Vector3.up * -rearAxle.Wheels[0].SpringFactor;
            Vector3 right = rearAxle.Right + Vector3.up * -rearAxle.Wheels[1].SpringFactor;

            var lr = right - left;
            var _center = left + lr / 2;

            rearAxle.transform.localPosition = _center;

            Vector3 rot = ToYPR(lr);
            rearAxle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot.y));

            if (kardanGrapics != null)
            {
                // Same placement as the front, with the pitch negated for the rear orientation.
                _center.x = kardanFixed.localPosition.x;

                Vector3 dir = kardanFixed.localPosition - _center;
                rot = ToYPR(dir);
                kardanGrapics.transform.localRotation = Quaternion.Euler(new Vector3(-rot.y + 90, 0, 0));
                kardanGrapics.transform.localPosition = _center + dir * 0.5f;
            }
        }

        // draw rear arms
        if (armRL != null)
        {
            armRL.UpdateSpring();
            armRR.UpdateSpring();
        }

        for (int i = 0; i < allWheels.Length; i++)
        {
            var w = allWheels[i];

            // steer wheel
            if (w.Collider.SteerWheel)
            {
                // Steering wheels turn their graphic about local up by the physics steering angle;
                // the collider is unaffected because it was reparented in Start.
                w.WheelGraphic.localRotation = Quaternion.AngleAxis(w.Collider.steeringAngle, Vector3.up);
            }

            if (!w.Collider.DriveWheel)
            {
                // Spins the tire by its angular velocity, converted from radians per second to
                // degrees for this frame.
                w.TireGraphic.Rotate(Mathf.Rad2Deg * w.Collider.angularVelocity * Time.deltaTime, 0, 0);
            }

            if (w.Collider.DriveWheel)
            {
                w.TireGraphic.Rotate(Mathf.Rad2Deg * w.Collider.angularVelocity * Time.deltaTime, 0, 0);
            }
        }
    }

    AnimationCurve bucka;

    float actualSteerAngle = 0;

    /// <summary>
    /// One bump record: height and width scale the curve, currDist is the distance travelled into
    /// the bump, nextBuckaDist is the distance left until the next one, and CurveHeight is the
    /// latest evaluated value.
    /// </summary>
    private class Bucka
    {
        public float height;
        public float width;
        public float currDist;
        public float nextBuckaDist;
        public float CurveHeight;
    }

    Bucka[] buckas;

    [Range(0, 2)]
    public float brakeOnSteer = 1f;

    /// <summary>
    /// Advances every bump by the distance travelled along local z this frame and stores
    /// curve(currDist/width)*height. When nextBuckaDist runs out, a new bump starts with height
    /// 1–4, width 4–8 and spacing 5–14.
    /// </summary>
    private void UpdateBucka(Vector3 relativeVelocity)
    {
        float absForwardVelocity = Mathf.Abs(relativeVelocity.z);

        float dist = absForwardVelocity * Time.deltaTime;
        float res = 0;

        foreach (var b in buckas)
        {
            b.currDist += dist;
            b.nextBuckaDist -= dist;

            if (b.width > 0)
            {
                res = bucka.Evaluate(b.currDist / b.width) * b.height;
            }

            b.CurveHeight = res;

            if (b.nextBuckaDist <= 0)
            {
                b.CurveHeight = 0;
                b.currDist = 0;
                b.height = Random.Range(1f, 4f);
                b.width = Random.Range(4f, 8f);
                b.nextBuckaDist = Random.Range(5f, 14f);
            }
        }
    }
    
    /// <summary>
    /// Per-axis drag coefficients in car space: x is sideways, y is vertical, z is forward.
    /// </summary>
    public Vector3 dragMultiplier = new Vector3(2, 5, 1);

    private void UpdateDrag(Vector3 relativeVelocity)
    {
        // Quadratic drag: each local velocity component becomes -v*|v|, then is scaled per axis,
        // turned into world space and multiplied by mass and dt. Example: 3 m/s sideways with x
        // coefficient 2 gives -18 * mass * dt.
        Vector3 localVel = new Vector3(-relativeVelocity.x * Mathf.Abs(relativeVelocity.x), -relativeVelocity.y * Mathf.Abs(relativeVelocity.y), -relativeVelocity.z * Mathf.Abs(relativeVelocity.z));
        Vector3 dragVec = Vector3.Scale(dragMultiplier, localVel);
        GetComponent<Rigidbody>().AddForce(transform.TransformDirection(dragVec) * GetComponent<Rigidbody>().mass * Time.deltaTime);
    }

    public float TankMultiplier = 1f;
    public float SteeringSpeed = 2.5f;
    /// <summary>
    /// Steer-ratio units per second used when returning toward or through centre.
    /// </summary>
    public float SteerCenteringSpeed = 5;

    float actualSlipAngle;

    float brake_on_steer = 0;
    private void UpdateSteering(Vector3 relativeVelocity)
    {
        // Front slip comes from wheels 0 and 1. steer_slip eases toward half of it at ten times
        // the gap per second.
        float lateralSlip = (allWheels[0].Collider.lateralslip + allWheels[1].Collider.lateralslip) / 2;
        steer_slip += ((lateralSlip / 2) - steer_slip) * Time.deltaTime * 10;

        float relForwardAbs = relativeVelocity.magnitude;

        // The steering angle shrinks as front slip grows. Example: ratio 0.5, max 60, steer_slip
        // 0.1 gives 27 degrees.
        actualSteerAngle = ActualSteerRatio * MaximumSteerAngle * (1 - steer_slip);

        float left_angle = actualSteerAngle;
        float right_angle = actualSteerAngle * 0.7f;

        for (int i = 0; i < allWheels.Length; i++)
        {
            var w = allWheels[i].Collider;
            if (w.SteerWheel)
            {
                // A positive angle gives the right wheel the full angle and the left 70%; a
                // negative angle does the reverse. Example: 27 degrees becomes 18.9 on the other
                // wheel.
                if ((actualSteerAngle < 0) != w.Right)
                {
                    w.steeringAngle = left_angle;
                }
                else
                {
                    w.steeringAngle = right_angle;
                }
            }
        }

        // Brake-on-steer engages only when steering past 0.4, front slip above 0.1, speed above 10
        // m/s and the steer ratio not shrinking. Grip rises too. Example: ratio 0.8 and
        // brakeOnSteer 1 give front grip 1.4 and rear grip 1.6.
        if (Mathf.Abs(ActualSteerRatio) > 0.4f && steer_slip > 0.1f && relForwardAbs > 10f && Mathf.Abs(prev_steer_ratio) <= Mathf.Abs(ActualSteerRatio))
        {
            brake_on_steer = steer_slip * brakeOnSteer;

            float sign = steer_slip;

            for (int i = 0; i < 2; i++)
                allWheels[i].Collider.grip = 1f + Mathf.Abs(ActualSteerRatio) * brakeOnSteer * 0.5f;
            for (int i = 2; i < 4; i++)
                allWheels[i].Collider.grip = 1f + Mathf.Abs(ActualSteerRatio) * brakeOnSteer * 0.75f;
        }
        else
        {
            for (int i = 0; i < 4; i++)
                allWheels[i].Collider.grip = 1f;

            brake_on_steer = 0;
        }

        prev_steer_ratio = actualSteerRatio;

        // Brake is only raised here, never lowered.
        Brake = brake_on_steer <= Brake ? Brake : brake_on_steer;
    }

    private void AntiRollbar(WheelPhysics wp1, WheelPhysics wp2)
    {
        // Opposite suspension inputs proportional to the compression difference. Example: 0.6 and
        // 0.4 give +4000 and -4000.
        float antiRollFactor = (wp1.compression - wp2.compression) * 20000;
        wp1.suspensionForceInput = antiRollFactor;
        wp2.suspensionForceInput = -antiRollFactor;
    }

    private void TorqueRate(WheelPhysics wp1, WheelPhysics wp2)
    {
        // Centering torque rates are split around 1 by twice the compression difference and
        // clamped to 0..2. Example: a difference of 0.2 gives 1.4 and 0.6.
        float antiRollFactor = (wp1.compression - wp2.compression) * 2;
        wp1.torqueRateForCentering = Mathf.Clamp(1f + antiRollFactor, 0f, 2f);
        wp2.torqueRateForCentering = Mathf.Clamp(1f - antiRollFactor, 0f, 2f);
    }

    private void updateAntiRollbar()
    {
    }

    private void AntiRollbar()
    {
        if (sleeping)
        {
            return;
        }

        int i = 0;
        int j = 0;

        // Counts airborne wheels per side: i for the right, j for the left.
        for (int k = 0; k < allWheels.Length; k++)
        {
            WheelPhysics w = allWheels[k].Collider;

            if (w.Right && !w.onGround)
            {
                i++;
            }
            else if (!w.Right && !w.onGround)
            {
                j++;
            }
        }

        // if all left or right wheels are in air add force to body down on this side.
        if ((i == 2 && j == 0) || (i == 0 && j == 2))
        {
            // Applies only when exactly two wheels of one side are airborne and none of the other
            // side. It then pushes 1000 units down at each airborne wheel's graphic position.
            for (int k = 0; k < allWheels.Length; k++)
            {
                Wheel w = allWheels[k];

                if ((i == 2 && w.Collider.Right) || (j == 2 && !w.Collider.Right))
                {
                    GetComponent<Rigidbody>().AddForceAtPosition(-transform.up * 1000, w.WheelGraphic.position);
                }
            }
        }
    }

    float backward = 0;

    private void UpdateUnsprungWeight()
    {
        // Skipped while sleeping or in stunt mode. Each airborne wheel adds 500 units of
        // world-down force at its collider.
        if (sleeping)
            return;

        if (stunt)
            return;

        /*
         Here we add additional down force on wheel collider when wheels are in a air
         it seems like we simulate unsprung weight in lazy way. But it works better than 
         increase the wheel mass and more simple to handle.
         */
        foreach (Wheel w in allWheels)
        {
            if (!w.Collider.onGround)
            {
                GetComponent<Rigidbody>().AddForceAtPosition(-Vector3.up * 500, w.Collider.transform.position, ForceMode.Force);
            }
        }
    }

    public bool DebugText;

    bool arcadeHelpOn = false;

    float helpTime;

    private void updateArcadeHelper(Vector3 relVel)
    {
        // arcadeHelpOn is reset each call and reports whether the slide-correction torque was
        // applied this step.
        arcadeHelpOn = false;

        if (sleeping)
            return;

        if (WheelOnGround())
        {
            Vector3 locAngVel = transform.InverseTransformDirection(GetComponent<Rigidbody>().angularVelocity);

            // Both x and z end up zero, so only the local yaw rate remains in locAngVel.
            locAngVel.z = 0;
            locAngVel.x = locAngVel.z;

            bool frontotg = true;
            bool backotg = true;

            // A yaw rate above 3 rad/s with all steering wheels grounded and some rear wheel
            // airborne removes that yaw instantly.
            if (locAngVel.y > 3)
            {
                for (int i = 0; i < allWheels.Length; i++)
                {
                    WheelPhysics component = allWheels[i].Collider;

                    if (component.SteerWheel)
                    {
                        frontotg &= component.onGround;
                    }
                    else
                    {
                        backotg &= component.onGround;
                    }
                }

                if (frontotg && !backotg)
                {
                    GetComponent<Rigidbody>().AddRelativeTorque(-locAngVel, ForceMode.VelocityChange);
                }
            }

            // Angle between forward and the horizontal local velocity. Example: x 2 and z 10 give
            // about 11.3 degrees.
            float slipSpeedAngle = Vector3.Angle(Vector3.forward, Vector3.forward * relVel.z + Vector3.right * relVel.x);
            float slipAngle = 0;
            float sign = Mathf.Sign(relVel.x);

            if (slipSpeedAngle > 5)
            {
                // Steering in the sliding direction's sign adds up to 45 degrees, and countersteer
                // subtracts. Example: 20 degrees, sideways sign +1, ratio -0.2 gives 11.
                slipAngle = Mathf.Max(0, slipSpeedAngle + sign * ActualSteerRatio * 45);
            }

            actualSlipAngle = slipAngle;

            // Allowed slip shrinks from 70 degrees at rest to 30 at 33 m/s and above, since Lerp
            // clamps its t. Example: 16.5 m/s gives 50.
            float safeAngle = Mathf.Lerp(70, 30, relVel.magnitude / 33f);

            // While over-rotated and moving forward, helpTime climbs to 1 and yaw is damped by
            // 0.2% to 6% per step. Otherwise helpTime decays back to 0.
            if (slipAngle > safeAngle && relVel.magnitude > 1 && relVel.z > 0)
            {
                helpTime += Time.deltaTime;

                if (helpTime > 0)
                {
                    arcadeHelpOn = true;

                    GetComponent<Rigidbody>().AddRelativeTorque(-locAngVel * Mathf.Lerp(0.002f, 0.06f, helpTime), ForceMode.VelocityChange);

                    if (helpTime > 1)
                        helpTime = 1;
                }
            }
            else
            {
                helpTime -= Time.deltaTime;

                if (helpTime < 0)
                    helpTime = 0;
            }

            steerbrake = false;

            // Near full lock with the car sliding against the steer direction, sideways velocity
            // is removed by up to 20% per step, ramping in over one second.
            if (Mathf.Abs(ActualSteerRatio) > 0.9f && slipSpeedAngle > 10 && sign != Mathf.Sign(ActualSteerRatio))
            {
                steerbrake = true;

                steerbrakeHelpTime += Time.deltaTime;

                if (steerbrakeHelpTime > 1)
                    steerbrakeHelpTime = 1;

                GetComponent<Rigidbody>().AddRelativeForce(-Vector3.right * relVel.x * Mathf.Lerp(0, 0.2f, steerbrakeHelpTime), ForceMode.VelocityChange);
            }
            else
            {
                steerbrakeHelpTime -= Time.deltaTime;

                if (steerbrakeHelpTime < 0)
                    steerbrakeHelpTime = 0;
            }
        }
        else
        {
            if (relVel.y > 0)
            {
                Vector3 ogVel = -relVel;

                ogVel.x = 0;
                ogVel.z = 0;
            }
        }
    }

    bool steerbrake;

    float steerbrakeHelpTime;

    float fakeBrakeTime;

    private void AntiRollbarOnFly(Vector3 relativeVelocity)
    {
        if (sleeping)
            return;

        // slow down rotation on the fly
        if (!WheelOnGround())
        {
            // On a fresh flight within its first 0.5 s and with throttle input, angular drag jumps
            // once to angularDragOnFly. After that it decays by that amount per second toward the
            // default, and landing restores the default at once.
            if (!flyHelperStarted && flyTime < 0.5f && ThrottleSign != 0)
            {
                GetComponent<Rigidbody>().angularDrag = angularDragOnFly;
                flyHelperStarted = true;
            }
            else
            {
                GetComponent<Rigidbody>().angularDrag = Mathf.Max(defaultAngularDrag, GetComponent<Rigidbody>().angularDrag - Time.deltaTime * angularDragOnFly);
            }

            flyTime += Time.deltaTime;
        }
        else
        {
            flyTime = 0;
            flyHelperStarted = false;
            GetComponent<Rigidbody>().angularDrag = defaultAngularDrag;
        }
    }

    public bool stunt;

    private float angularDragOnFly = 2;
    private bool flyHelperStarted;
    private float flyTime;

    private bool carTuning;
    Vector3 ctCM = Vector3.zero;
    Vector3 ctZero = Vector3.zero;
    float ctFrontGrip;
    float ctRearGrip;
    float ctDampf;
    float ctDampr;
    float ctRearSpring;
    float ctTorqueMultiplier = 1;
    float ctRPMMultiplier = 1;
    float ctFrontSpring = -1;

    private void initTuning()
    {
        // The last steering wheel and last non-steering wheel found give the front and rear
        // reference points and their grip and damping values.
        Vector3 frontAxle = Vector3.zero;
        Vector3 rearAxle = Vector3.zero;

        foreach (var w in allWheels)
        {
            if (w.Collider.SteerWheel)
            {
                frontAxle = w.WheelGraphic.position;
                ctFrontGrip = w.Collider.grip;
                ctDampf = w.Collider.damping;
            }
            else
            {
                rearAxle = w.WheelGraphic.position;
                ctRearGrip = w.Collider.grip;
                ctDampr = w.Collider.damping;
            }
        }

        // ctZero is the wheelbase midpoint in car space, and ctCM is the centre-of-mass offset
        // from it.
        ctZero = transform.InverseTransformPoint(frontAxle + (rearAxle - frontAxle) / 2);

        Vector3 cm = transform.InverseTransformPoint(centerOfMass.position);

        ctCM = cm - ctZero;
    }

    float directionAngle;
    float impactForce;
    float collLastTime;
    float collDebugTime;

    private void DebugDrawVelocity(Vector3 relativeVelocity)
    {
        // Draws the velocity in red and the forward direction in white. It also writes
        // transform.forward with its y removed, which changes the car's pitch.
        Vector3 v = GetComponent<Rigidbody>().velocity;
        Quaternion rot = Quaternion.Euler(v);

        Debug.DrawLine(centerOfMass.position, centerOfMass.position + v, Color.red);
        Debug.DrawLine(centerOfMass.position, centerOfMass.position + transform.forward * v.magnitude, Color.white);

        Vector3 angles = transform.forward;

        transform.forward = new Vector3(angles.x, 0, angles.z);
        v.y = 0;

        Vector3 pt1 = Vector3.forward;

        v = relativeVelocity;
        v.y = 0;

        // Signed angle in degrees between local forward and the horizontal local velocity.
        directionAngle = Vector3.Angle(pt1, v) * Mathf.Sign(v.x);
    }

    private void ApplyFlyControl()
    {
        if (FlyControl)
        {
            // Adds 30*dt of upward velocity change at Top, so the offset from the centre of mass
            // also rotates the body. Example: dt 0.02 gives 0.6 m/s. Top must be set when
            // FlyControl is on.
            GetComponent<Rigidbody>().AddForceAtPosition(Vector3.up * Time.deltaTime * 30, Top.position, ForceMode.VelocityChange);
        }
    }

    public static Vector3 ToYPR(Vector3 v)
    {
        float yaw, pitch, roll;
        // Yaw is measured from -Z (atan2(-x, -z)) and pitch is the elevation above the xz plane.
        // Example: (1.6, 0.1, 0) gives yaw -90 and pitch about 3.6 degrees. Purely vertical
        // vectors return yaw 0 and pitch ±90.
        if (v.z != 0 || v.x != 0)
        {
            yaw = Mathf.Atan2(-v.x, -v.z);
            float xzLen = Mathf.Sqrt(v.x * v.x + v.z * v.z);
            pitch = Mathf.Atan2(v.y, xzLen);
            roll = 0;
        }
        else
        {
            yaw = 0;
            pitch = v.y <= 0 ? -Mathf.PI / 2 : Mathf.PI / 2;
            roll = 0;
        }

        return new Vector3(yaw * Mathf.Rad2Deg, pitch * Mathf.Rad2Deg, roll * Mathf.Rad2Deg);
    }

    public bool WheelOnGround()
    {
        // True when any wheel touches ground. Requires allWheels, so it can only be used after
        // Start.
        for (int i = 0; i < allWheels.Length; i++)
        {
            if (allWheels[i].Collider.onGround)
            {
                return true;
            }
        }

        return false;
    }

    public bool AllWheelsOnGround()
    {
        // Returns true when allWheels is null, so before Start the car counts as fully grounded.
        if (allWheels != null)
        {
            for (int i = 0; i < allWheels.Length; i++)
            {
                if (!allWheels[i].Collider.onGround)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public bool Grounded { get; private set; }
    public bool IsRolledOver { get; private set; }

    public float slipVelo
    {
        get
        {
            float avg = 0;

            foreach (Wheel w in allWheels)
            {
                // Mean of the wheels' slipVelo, each term divided by the wheel count.
                avg += w.Collider.slipVelo / allWheels.Length;
            }

            return avg;
        }
    }

    public float slipRatio
    {
        get
        {
            float sr = 0;

            // Reports the largest absolute wheel slip ratio only when moving faster than 1 m/s or
            // revving above MinRPM in a gear other than 1; otherwise 0.
            if (GetSpeedMPS() > 1 || (powertrain.rpm > powertrain.MinRPM && powertrain.gear != 1))
            {
                foreach (Wheel w in allWheels)
                {
                    float s = Mathf.Abs(w.Collider.slipRatio);

                    if (s > sr)
                    {
                        sr = s;
                    }
                }
            }

            return sr;
        }
    }

    public float maxSlip
    {
        get
        {
            float sr = 0;

            foreach (Wheel w in allWheels)
            {
                sr += w.Collider.slip;
            }

            // Despite the name this is the sum times 0.25, i.e. the mean over four wheels, with
            // values below 0.3 returned as 0. Example: slips 0.2, 0.4, 0.6 and 0.4 give 0.4.
            sr = sr * 0.25f;

            if (sr < 0.3f)
            {
                return 0;
            }

            return sr;
        }
    }

    public float avgLongSlip
    {
        get
        {
            float avg = 0;

            foreach (Wheel w in allWheels)
            {
                avg += w.Collider.longslip;
            }

            // Fixed 0.25 factor, which averages over exactly four wheels.
            return avg * 0.25f;
        }
    }

    public float Water
    {
        get
        {
            float avg = 0;

            foreach (Wheel w in allWheels)
            {
                avg += w.Collider.water;
            }

            return avg;
        }
    }

    public float MaxDeltaSpring
    {
        get
        {
            float avg = 0;

            foreach (Wheel w in allWheels)
            {
                // Returns the largest absolute compression change among the wheels; UpdateSounds
                // sorts it into impact tiers.
                if (avg < Mathf.Abs(w.Collider.deltacompression))
                {
                    avg = Mathf.Abs(w.Collider.deltacompression);
                }
            }

            return avg;
        }
    }

    public float GetSpeedMPS()
    {
        return GetComponent<Rigidbody>().velocity.magnitude;
    }

    public float GetSpeedKMPH()
    {
        // Converts m/s to km/h: 10 m/s reads 36.
        return GetComponent<Rigidbody>().velocity.magnitude * 3.6f;
    }

    public float GetPivotHeight()
    {
        if (Started)
        {
            // Wheel 0's radius minus its graphic's local height. Example: radius 0.4 with the
            // wheel at y -0.5 gives 0.9. Returns 0 before Start.
            return (allWheels[0].Collider.radius) - transform.InverseTransformPoint(allWheels[0].WheelGraphic.position).y;
        }

        return 0;
    }

    public event CollisionEvent CollisionEnter;
    public event CollisionEvent CollisionStay;
    public event CollisionEvent CollisionExit;

    float lastCollisionHelp;

    private void OnCollisionEnter(Collision collInfo)
    {
        // Subscribers are notified before the self-collision filter, so they also see contacts
        // between this car's own parts.
        if (CollisionEnter != null)
            CollisionEnter(collInfo);

        if (collInfo.gameObject.transform.root.GetComponent<CarControl>() == this)
            return;

        // Approach speed along the first contact normal divided by 10, floored at 0. Example: 15
        // m/s head-on gives a crash force of 1.5.
        float val = Mathf.Max(0, Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity)) / 10;

        if (val > 0)
        {
            force = val;
            collide = true;
            collide_sensor = true;
        }
    }

    [HideInInspector]
    public bool collide_sensor;

    private void OnCollisionExit(Collision collinfo)
    {
        if (CollisionExit != null)
            CollisionExit(collinfo);

        // Leaving any contact clears the sensor flag.
        collide_sensor = false;
    }

    private void OnCollisionStay(Collision collinfo)
    {
        if (CollisionStay != null)
            CollisionStay(collinfo);

        // Only the first contact is examined. Terrain marks the car Grounded and clears the
        // sensor; anything else sets the sensor.
        if (collinfo.contacts[0].thisCollider is TerrainCollider || collinfo.contacts[0].otherCollider is TerrainCollider)
        {
            Grounded = true;

            collide_sensor = false;
        }
        else
        {
            collide_sensor = true;
        }
    }

    private void ApplyCollisionHelperForce(Vector3 hitPoint)
    {
        // Runs at most every 0.5 s. The hit's local x, clamped to ±1, gives a sideways impulse of
        // 8*mass*(1-|x|) away from the hit side. Example: x 0.25 gives 6*mass toward -right, and
        // hits 1 m or more off centre give none.
        if ((Time.time - lastCollisionHelp) > 0.5f)
        {
            lastCollisionHelp = Time.time;

            float sign1 = Mathf.Clamp(transform.InverseTransformPoint(hitPoint).x, -1, 1);

            float sign2 = Mathf.Sign(sign1);
            float sign3 = Mathf.Abs(sign1);

            sign2 = -sign2 * (1 - sign3);

            GetComponent<Rigidbody>().AddForce(transform.right * GetComponent<Rigidbody>().mass * 8 * sign2, ForceMode.Impulse);
        }
    }

    public void reset()
    {
        // car stop physics
        stop_rigidbody = true;
        // Velocities are cancelled on the next FixedUpdate via StopRigidbody, and car_stopped
        // keeps the car braked.
        car_stopped = stop_rigidbody;

        Throttle = 0;
        ThrottleSign = 0;
        Brake = 0;
        backward = 0;

        ActualThrottle = 0;
        // Goes through the setter, so the current steer ratio becomes 0 while SteerRatioGoal is
        // left unchanged.
        ActualSteerAngle = 0;
        Handbrake = 0;

        // freeze wheels
        if (allWheels != null)
        {
            // Stops every wheel's spin without touching the other wheel state.
            for (int i = 0; i < allWheels.Length; i++)
            {
                allWheels[i].Collider.angularVelocity = 0;
            }
        }
    }

    public void StartMode(bool enable)
    {
        // Forwards the mode to the powertrain and every wheel. Enabling it also cancels all linear
        // and angular velocity instantly.
        powertrain.StartMode(enable);

        foreach (Wheel w in allWheels)
        {
            w.Collider.StartMode(enable);
        }

        if (enable == true)
        {
            GetComponent<Rigidbody>().AddForce(-GetComponent<Rigidbody>().velocity, ForceMode.VelocityChange);
            GetComponent<Rigidbody>().AddTorque(-GetComponent<Rigidbody>().angularVelocity, ForceMode.VelocityChange);
        }
    }

    private void Rescue()
    {
        // Upside down is detected when the car's up axis points within about 25 degrees of
        // straight down.
        if (Vector3.Dot(new Vector3(0, 1, 0), transform.up) < -0.9)
        {
            // Force along the car's right plus up, scaled by mass times gravity's y, which is
            // negative under default gravity. It is applied one unit above the origin, so it both
            // pushes and rolls the body.
            Vector3 liftVector = (transform.right + transform.up) * GetComponent<Rigidbody>().mass * Physics.gravity.y;

            GetComponent<Rigidbody>().AddForceAtPosition(liftVector, transform.position + transform.up);
        }
        else
        {
            // Otherwise an upward force equal to the car's weight is applied one unit above its
            // origin.
            Vector3 liftVector = new Vector3(0, GetComponent<Rigidbody>().mass * -Physics.gravity.y, 0);

            GetComponent<Rigidbody>().AddForceAtPosition(liftVector, transform.position + transform.up);
        }
    }

    void OnDestroy()
    {
        // Stops and releases every FMOD event this car created.
        DestroySounds();
    }
}
