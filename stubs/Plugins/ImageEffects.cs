// Stand-in for the engine's standard-assets image effects (BlurEffect) and the particle scaling
// script (ParticleScaler): components that are only switched on and off; nothing is drawn.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}

public class ParticleScaler : MonoBehaviour
{
}
