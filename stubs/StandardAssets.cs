// Stand-in for Unity's Standard Assets (CrossPlatformInput, Vehicles.Car, Vehicles.Aeroplane): plain
// behaviours with no physics, input or sound; the host sets the brake and reads the jet particles.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static bool GetButtonDown(string name) => Engine.down.Contains(name);
    }
}

namespace UnityStandardAssets.Vehicles.Car
{
    public class CarController : MonoBehaviour
    {
        public float BrakeInput;
    }

    public class CarUserControl : MonoBehaviour
    {
    }

    public class CarAudio : MonoBehaviour
    {
    }
}

namespace UnityStandardAssets.Vehicles.Aeroplane
{
    public class AeroplaneController : MonoBehaviour
    {
    }

    public class AeroplaneUserControl2Axis : MonoBehaviour
    {
    }

    public class AeroplaneAudio : MonoBehaviour
    {
    }

    public class JetParticleEffect : MonoBehaviour
    {
        public bool particles;

        public void EnableParticles(bool state)
        {
            particles = state;
        }
    }
}
