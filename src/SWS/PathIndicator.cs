/*
 * Emits path-indicator particles from a child ParticleSystem, one every 0.2 seconds, each rotated
 * to the object's current yaw.
 */
using UnityEngine;
using System.Collections;

namespace SWS
{
    /// <summary>
    /// Basic script for path indication particle effect.
    /// </summary>
    public class PathIndicator : MonoBehaviour
    {
        /// <summary>
        /// Offset in degrees added to the object's Y rotation before conversion to radians.
        /// </summary>
        public float modRotation;

        private ParticleSystem pSys;

        void Start()
        {
            pSys = GetComponentInChildren<ParticleSystem>();
            StartCoroutine("EmitParticles");
        }


        IEnumerator EmitParticles()
        {
            // Waits until the end of the first frame before the endless emit loop starts.
            yield return new WaitForEndOfFrame();
            while (true)
            {
                float rot = (transform.eulerAngles.y + modRotation) * Mathf.Deg2Rad;
                pSys.startRotation = rot;
                pSys.Emit(1);
                yield return new WaitForSeconds(0.2f);
            }
        }
    }
}
