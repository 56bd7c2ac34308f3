/*
 * On any collision, destroys this object's FixedJoint, freeing it from whatever it held.
 */
using UnityEngine;

public class RemoveFixedJointOnCollision : MonoBehaviour 
{

	void OnCollisionEnter(Collision collisionInfo)
	{
		
		
		FixedJoint jointToDestroy =gameObject.GetComponent("FixedJoint") as FixedJoint;
		Destroy(jointToDestroy);
		
		
	}
}
