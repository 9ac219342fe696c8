/*
 * Flies the player by device tilt. A touch sets the throttle from its height and moves
 * guiSpeedElement to match. FixedUpdate pushes forward and eases yaw, lean and tilt from
 * accelerometer readings passed through a calibration matrix. A blinking button captures that
 * matrix. Captured stops all motion.
 */
using UnityEngine;

public class PlayerControlCS : MonoBehaviour
{
	public Transform guiSpeedElement;
    public float turnSpeed = 10;
    public float maxTurnLean = 50f;
    public float maxTilt = 50f; 
    public float sensitivity = 10f;
    // forward propulsion
    public float forwardForce = 1f;

    public bool horizontalOrientation = true;

    private float normalizedSpeed = 0.2f;
    private Vector3 euler = Vector3.zero;
    
    private bool blinking = true;

    private Matrix4x4 calibrationMatrix;

    public GUIStyle	textGUIStyle;
    private bool captured;
    
    public AudioClip buttonClip;

	void OnGUI() {
		bool drawIt = !this.blinking;
		if(!drawIt) {
			long time = (long) (Time.time * 1000);
			// Until calibration the button blinks: shown for 900 ms of each second. For example,
			// at 2.95 seconds the value is 950, so the button is hidden.
			drawIt = (time % 1000) < 900;
		}
		
		if(drawIt) {
			Rect rect = new Rect(Screen.width * 0.8778626f, Screen.height * 0.28571427f, Screen.width*0.10687023f, Screen.height * 0.17460318f);
			bool bPressed = GUI.Button(rect, string.Empty, this.textGUIStyle);
			if(bPressed) {
				CalibrateAccelerometer();
				blinking = false;
				audio.PlayOneShot(buttonClip);
			}
		}
	}
    
    void Awake()
    {
        if (this.horizontalOrientation)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }

        this.guiSpeedElement.position = new Vector3( 0, this.normalizedSpeed, 0 );
    }

    // Use this for initialization
    void Start()
    {
        this.euler = this.transform.rotation.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        foreach (Touch t in Input.touches)
        {
            if (t.phase == TouchPhase.Began)
            {
                // A touch at 540 on a 1080-pixel-tall screen gives 0.5.
                this.normalizedSpeed = t.position.y / Screen.height;

                this.guiSpeedElement.position = new Vector3( 0, this.normalizedSpeed, 0);
            }
        }
    }

    void FixedUpdate()
    {
    	if(!captured) {
    		
    		rigidbody.AddRelativeForce(0, 0, this.normalizedSpeed * this.forwardForce);

    		// Until the button is pressed, calibrationMatrix is the default all-zero matrix, so
    		// the result is zero and there is no steering.
    		Vector3 accPos = FixAcceleration(Input.acceleration);

    		if(this.horizontalOrientation) {
    			float tmp = accPos.z;
    			// In landscape the axes are swapped: the new z is minus y, and the new y is the
    			// old z.
    			accPos.z = -accPos.y;
    			accPos.y = tmp;
    		}

    		this.euler.y += accPos.x * turnSpeed;

    		// Yaw accumulates, while lean and tilt move 20% of the way toward their targets each
    		// step.
    		this.euler.z = Mathf.Lerp(this.euler.z, -accPos.x * maxTurnLean, 0.2f);
    		this.euler.x = Mathf.Lerp(this.euler.x, accPos.y * maxTilt, 0.2f);

    		Quaternion newRot = Quaternion.Euler( this.euler.x, this.euler.y, this.euler.z );
    		// Quaternion.Lerp clamps t to 1, so a sensitivity above 1 sets newRot directly.
    		this.transform.rotation = Quaternion.Lerp(this.transform.rotation, newRot, sensitivity);
    	}
    }

    private void CalibrateAccelerometer ()
    {
        var accelerometer = Input.acceleration;
        var accelRot = Quaternion.FromToRotation(new Vector3(0,1,0), accelerometer);
        var matrix = Matrix4x4.TRS(Vector3.zero, accelRot, new Vector3(1,1,1));
        // The inverse of the rotation from up to the current reading maps the held pose onto up.
        this.calibrationMatrix = matrix.inverse;
    }

    private Vector3 FixAcceleration (Vector3 accelerator)
    {
        var fixedAcceleration = calibrationMatrix.MultiplyVector(accelerator);
        return fixedAcceleration;
    }
    
    public void Captured() {
    	captured = true;
    }
}
