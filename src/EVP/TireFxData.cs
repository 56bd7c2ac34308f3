using UnityEngine;

namespace EVP
{
	/// <summary>
	/// Used internally for smoothly blending in tire FX. Storage for timing, and renderer/emitter references.
	/// </summary>
	public class TireFxData
	{
		/// <summary>
		/// -1 means no mark has been created yet for this tire.
		/// </summary>
		public int lastMarksIndex = -1;				// Index of the last created mark (mesh marks)
		/// <summary>
		/// -1 means particles have not been emitted yet.
		/// </summary>
		public float lastParticleTime = -1;			// Last time a particle was emitted (last time particles were ON)
		public TireMarksRenderer lastRenderer;		// Last renderer to receive marks
		public float marksDelta;					// Normalized blend value for previous and current mark values (mesh marks)
		public TireParticleEmitter lastEmitter;		// Last emitter to receive particles
		public float slipTime;						// Slip time variable
	}
}
