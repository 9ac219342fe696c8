using UnityEngine;

[AddComponentMenu("Physics/Constrain Motion")]
public class ConstrainMotionCS : MonoBehaviour
{
	public bool xMotion = true;
	public bool yMotion = true;
	public bool zMotion = true;
	
	/// <summary>
	/// Cancels the disabled local axes each physics step by adding the opposite local velocity as
	/// an instant velocity change.
	/// </summary>
	void FixedUpdate () {
		// This will convert into local space
		Vector3 vel = transform.InverseTransformDirection(rigidbody.velocity);

		// Now cancel out any velocities in the local axes we want to cancel
		if (!xMotion)
		vel.x = 0;
		if (!yMotion)
		vel.y = 0;
		if (!zMotion)
		vel.z = 0;

		// Now add the change that leaves only the kept local velocities
		rigidbody.AddRelativeForce(vel - transform.InverseTransformDirection(rigidbody.velocity), ForceMode.VelocityChange);
	}
}
