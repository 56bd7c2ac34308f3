// Stands in for the EVP vehicle physics asset: its effect and sound components, which only sit on the car here.
using UnityEngine;

namespace EVP {
	public class VehicleTireEffects : MonoBehaviour {
	}

	public class VehicleAudio : MonoBehaviour {
	}

	public class TireMarksRenderer : MonoBehaviour {
	}

	public class TireParticleEmitter : MonoBehaviour {
	}
}
