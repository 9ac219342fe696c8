using UnityEngine;

/// <summary>
/// Runs in LateUpdate so it reads the target after it has moved this frame. Pausing disables this
/// component.
/// </summary>
public class SmoothFollowCS : MonoBehaviour 
{
	public Transform target;
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 1.0f;
	public float rotationDamping = 7.0f;
	
	void Start()
	{
		// Locks the screen to landscape and keeps it from sleeping.
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	// Rotate around the target about a vector
	void LateUpdate () 
	{
		// Early out if we don't have a target
		if (!target)
			return;
		
		// Calculate the current rotation angles
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		
		// With rotationDamping 7 at 60 fps, about 7 * 0.016 ≈ 11% of the remaining gap closes each
		// frame. Lerp clamps any factor above 1.
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		Vector3 vec = target.position;
		// With a yaw of 90 and distance 10, the camera sits 10 units along -X from the target.
		vec -= currentRotation * Vector3.forward * distance;
		vec.y = currentHeight;
		transform.position = vec;
		
		// Always look at the target
		transform.LookAt (target);
	}

    
}
