/*
 * Draws a half-transparent black cube sized by the local scale, marking the zone in the editor.
 */
using UnityEngine;

public class DrawSpeedZone : MonoBehaviour 
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0, 0.5f);
        Gizmos.DrawCube(transform.position, transform.localScale);
    }
}
