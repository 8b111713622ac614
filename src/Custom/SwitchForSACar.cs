using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Vehicles.Car;
using UnityStandardAssets.Vehicles.Aeroplane;

namespace Custom
{
    public class SwitchForSACar : MonoBehaviour
    {
        bool flyMode;
        /// <summary>
        /// Set from a Jump press until the car or plane switch completes; CarComponents,
        /// PlaneComponents and Particles do nothing while it is false.
        /// </summary>
        bool callOneTime;
        [System.NonSerialized]
        public bool isFlying;

        CarController carController;
        CarUserControl carUserControl;
        CarAudio carAudio;

        AeroplaneController aeroplaneController;
        AeroplaneUserControl2Axis aeroplaneUserControl2Axis;
        AeroplaneAudio aeroplaneAudio;

        public JetParticleEffect jetParticleEffect_1;
        public JetParticleEffect jetParticleEffect_2;
        Rigidbody rbody;

        public Animator wingsAnimator;

        private void Awake()
        {
            carController = GetComponent<CarController>();
            carUserControl = GetComponent<CarUserControl>();
            carAudio = GetComponent<CarAudio>();

            aeroplaneController = GetComponent<AeroplaneController>();
            aeroplaneUserControl2Axis = GetComponent<AeroplaneUserControl2Axis>();
            aeroplaneAudio = GetComponent<AeroplaneAudio>();

            rbody = GetComponent<Rigidbody>();
        }

        // Use this for initialization
        void Start()
        {
            flyMode = false;
            callOneTime = false;
            // callOneTime is false here, so these change nothing and the starting enable states
            // come from the scene.
            CarComponents(true);
            PlaneComponents(false);

            // Moves mass only by the fraction Time.deltaTime toward 1000, e.g. 1500 becomes 1490
            // at 0.02.
            rbody.mass = Mathf.Lerp(rbody.mass, 1000, Time.deltaTime);
            rbody.useGravity = true;
        }

        // Update is called once per frame
        void Update()
        {
            // Change mode.
            if (CrossPlatformInputManager.GetButtonDown("Jump"))
            {
                // Invert FlyMode
                flyMode = !flyMode;

                callOneTime = true;

                wingsAnimator.SetBool("isFlyMode", flyMode);

                Particles(!flyMode);
            }

            // FlyMode False.
            if (!flyMode)
            {
                //Switch to Car.
                isFlying = false;
                // Runs every frame in car mode but takes effect only on the frame Jump turns fly
                // mode off.
                CarComponents(true);
                PlaneComponents(false);

                rbody.useGravity = true;

                callOneTime = false;
            }

            // FlyMode True and Break Released.
            if (flyMode && carController.BrakeInput <= 0)
            {
                // When Speed is Above 20.
                if (rbody.velocity.magnitude >= 20)
                {
                    // Below 20 units per second or while braking, callOneTime stays set and the
                    // switch waits for a later frame. isFlying is set first so the audio call
                    // below keeps the jet and wind clips audible.
                    isFlying = true;
                    //Switch to Plane.
                    CarComponents(false);
                    PlaneComponents(true);

                    rbody.useGravity = false;

                    callOneTime = false;
                }
            }
        }

        public void Particles(bool state)
        {
            if (callOneTime)
            {
                jetParticleEffect_1.EnableParticles(state);
                jetParticleEffect_2.EnableParticles(state);
            }
        }

        void CarComponents(bool state)
        {
            if (callOneTime)
            {
                carController.enabled = state;
                carUserControl.enabled = state;
                carAudio.enabled = state;
            }
        }

        void PlaneComponents(bool state)
        {
            if (callOneTime)
            {
                aeroplaneController.enabled = state;
                aeroplaneUserControl2Axis.enabled = state;
                // Mute follows the plane state: entering plane mode mutes every source on the car
                // but the jet and wind clips, and leaving it unmutes them.
                AudioManager(state, true);
                aeroplaneAudio.enabled = state;
            }
        }

        public void AudioManager(bool mute, bool bothConditions)
        {
            // Outside flight, or when forced, every AudioSource here and in children takes the
            // flag; GetComponentsInChildren also returns this object's own.
            if (!isFlying || bothConditions)
            {
                AudioSource[] audios = GetComponents<AudioSource>();
                foreach (AudioSource audio in audios)
                {
                    audio.mute = mute;
                }

                AudioSource[] audiosChild = GetComponentsInChildren<AudioSource>();
                foreach (AudioSource audio in audiosChild)
                {
                    audio.mute = mute;
                }
            }

            // In flight, menu calls touch only the JetEngine and FlightWind clips, so the car
            // sounds stay muted; the forced call unmutes these two.
            if (isFlying)
            {
                AudioSource[] audios = GetComponents<AudioSource>();
                foreach (AudioSource audio in audios)
                {
                    if (audio.clip.name == "JetEngine" || audio.clip.name == "FlightWind")
                    {
                        audio.mute = mute && !bothConditions;
                    }
                }

                AudioSource[] audiosChild = GetComponentsInChildren<AudioSource>();
                foreach (AudioSource audio in audiosChild)
                {
                    if (audio.clip.name == "JetEngine" || audio.clip.name == "FlightWind")
                    {
                        audio.mute = mute && !bothConditions;
                    }
                }
            }
        }
    }
}
