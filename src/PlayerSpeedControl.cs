/*
 * Flies the player with the mouse. The scroll wheel sets a throttle that scales a forward force,
 * and guiSpeedElement shows that force. Clicks play attack animations and enable the Score
 * trigger. Captured stops input and force.
 */
using UnityEngine;

public class PlayerSpeedControl : MonoBehaviour
{
	public Transform guiSpeedElement;
    public float forwardForce = 10f;
    public bool horizontalOrientation = true;
    public float maxSpeed = 100f;


    private float speed = 0.2f;
    private float forwardForceSpeed;
    
    private float prevSpeed = 0.2f;
    private bool captured;
    
    private Score scorePlayer;

    void Awake()
    {
        // With the defaults the starting force is 0.2 times 10, which is 2.
        this.forwardForceSpeed = this.speed * forwardForce;       
    }

    // Use this for initialization
    void Start()
    {
        if (this.horizontalOrientation)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        
		scorePlayer = gameObject.GetComponent<Score>();


        ShowSpeed();
    }

    void Update()
    {
    	if(!captured) {
    		this.speed += Input.GetAxis("Mouse ScrollWheel");
    		this.forwardForceSpeed = this.speed * forwardForce;

    		// Only the force is clamped; speed itself is not. For example, scrolling speed to 15
    		// gives 150, which is clamped to 100.
    		this.forwardForceSpeed = Mathf.Clamp(this.forwardForceSpeed, 0, this.maxSpeed );
    		// The speed display is refreshed only when speed changed this frame.
    		if(this.prevSpeed != this.speed) 
    			ShowSpeed();
    		
    		this.prevSpeed = this.speed;
    		
    		if(Input.GetMouseButtonDown(0)) {
				scorePlayer.EnableTrigger(true);
				Debug.Log("Start attack_01");
				animation.PlayQueued("attack_01", QueueMode.PlayNow);
			}
			else if(!animation.IsPlaying("attack_01") && !animation.IsPlaying("attack_02")) {
				// Without a click, fly comes back once no attack clip plays.
				animation.CrossFade("fly");
			}

    		if(Input.GetMouseButtonDown(1)) {
				scorePlayer.EnableTrigger(true);
				Debug.Log("Start attack_02");
				// PlayNow starts the clip at once, so the fallback below finds an attack clip
				// playing and leaves it alone.
				animation.PlayQueued("attack_02", QueueMode.PlayNow);
			}
			else if(!animation.IsPlaying("attack_01") && !animation.IsPlaying("attack_02")) {
				animation.CrossFade("fly");
			}
		}
    }

    void FixedUpdate()
    {
    	if(!captured)
    		rigidbody.AddRelativeForce(0, 0, this.forwardForceSpeed);
    }
    
    private void ShowSpeed() {
    	if(Debug.isDebugBuild)
			Debug.Log(string.Format("Speed = {0:N1}", this.forwardForceSpeed));
			
	// The indicator height is force over maxSpeed, which the clamp keeps within 0..1.
	this.guiSpeedElement.position = new Vector3( 0, this.forwardForceSpeed / this.maxSpeed, 0);
    }
    
    public void Captured() {
    	captured = true;
    }
}
