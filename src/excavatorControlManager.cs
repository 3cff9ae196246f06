/*
 * Moves and articulates the excavator on commands sent by the UI. updateExcavator stores turn and
 * move values, and FixedUpdate applies them on every physics step, turning either the top section
 * or the whole machine depending on fullRotate. updateJoint1-3 add to the MouseLook rotationY of
 * each arm joint and swing the matching cab lever, clamped to 232–306 degrees. Other methods
 * toggle the sand visuals, the input-clamp flag and the wheel lock.
 */
using UnityEngine;
public class excavatorControlManager : MonoBehaviour
{ 
	public Transform rotationBase;
	public Transform moveBase;

	public float turnSpeed;
	public float moveSpeed; 
	public float jointSpeed ;
	public Transform Joint1 ;
	public Transform Joint2 ;
	public Transform Joint3 ;
	public Transform levelJoint1 ;
	public Transform levelJoint2 ;
	public Transform levelJoint3 ;
	public bool collisionInputClamp;
	public string hitPosition ;
	public AudioSource[] audioSrc;
	
	public GameObject wheel;
	public GameObject rotatePoint;
	public GameObject rockPrefab;
	public GameObject sandQuad;
	public GameObject sandQuad2;
	public GameObject fallingSandParticle;
	public GameObject topSection;
	public bool fullRotate;
	public GameObject tempJoint;
	public float turnValue ;
	public float moveValue ;
	private float wheelOffset;
	public bool updatePosOnce;
	//joint 3 update to sync
	private Vector3 tempJoint2Value	; 
	public float joint3UpdateValue;
	public bool updateJoint3Bool;


	void Start () {
	
		// Replaces the inspector array with the AudioSources on this object. UIManager indexes
		// [1], so at least two are needed.
		audioSrc=GetComponents<AudioSource>();
		AudioListener.volume=1;
	}

	/// <summary>
	/// Stage 2 empties the bucket: if the first sand quad was showing, a falling-sand particle
	/// spawns at it, and then both quads are hidden. Any other stage shows the first quad.
	/// </summary>
	public void  activateSand(int stage) {

		if (stage==2) {
			if(sandQuad.activeSelf==true){
				Instantiate(fallingSandParticle,sandQuad.transform.position,sandQuad.transform.rotation);	
			}
			sandQuad.SetActive (false);
			sandQuad2.SetActive (false);
		} else {
			sandQuad.SetActive (true);
			
		}

	}
	public void activateSand2()
	{
		sandQuad2.SetActive (true);
	}
	public void updateSandPercentage()
	{
	
	}

	/// <summary>
	/// Records that a collision blocks input and on which side. freeInput clears the flag.
	/// </summary>
	public void  clampInput(string side) {
		
		collisionInputClamp = true;
		hitPosition = side;
	
	}
	
	public void  freeInput () {
	
		collisionInputClamp = false;
	
	}
	
	
	void  obstacleBrake () {
	
	 // Stops linear motion when collisionCheck reports contact with an obstacle.
	 rigidbody.velocity = Vector3.zero;  
	}
	public  Vector3 eulerAngleVelocity = new Vector3 (0, 20, 0);
	public  Vector3 eulerAngleVelocity1 = new Vector3 (0, 0, 0);
	public  Vector3 eulerAngleVelocity111 = new Vector3 (100, 0, 0);
	public  Vector3 eulerAngleVelocity222 = new Vector3 (100, 0, 0);
	public  Vector3 eulerAngleVelocity123 = new Vector3 (0, 100, 0);
	void  Update() {
		// Levers are looked up by tag on each frame until they are found.
		if(levelJoint1==null){levelJoint1=GameObject.FindGameObjectWithTag("lever1").transform;}
		if(levelJoint2==null){levelJoint2=GameObject.FindGameObjectWithTag("lever2").transform;}
		if(levelJoint3==null){levelJoint3=GameObject.FindGameObjectWithTag("lever3").transform;}
		// Forces the global volume to 0.1 every frame, overriding the values set in Start here and
		// in UIManager.
		AudioListener.volume=0.1f;
		if (Input.GetKey(KeyCode.LeftShift)) {
		
		}
		// Resetting jointSpeed to 75 every frame overrides any inspector value.
		jointSpeed = 75;


	}
	//move the excavator body basd lef touch js and move  and turn
	public void updateExcavator(float turn,float move){
		
		Debug.Log(move);
		turnValue=turn;
		moveValue=move;
		//update wheel texture
		
		// Scrolls the wheel texture by move each frame, so the offset builds up smoothly.
		wheelOffset += Time.deltaTime * moveValue * -10.0f;
		// Example: with move at 0.5 and 60 frames per second, the offset changes by about -0.083
		// per frame.
		wheel.renderer.material.SetTextureOffset("_MainTex", new Vector2(wheelOffset, 0));
	}
	//scoop move
	public void updateJoint1(float value ){
		// With jointSpeed at 75, an offset of 0.1 adds 7.5 to rotationY per second and turns the
		// lever twice as fast, at 15 degrees per second.
		Joint1.GetComponent<MouseLook>().rotationY += (value*jointSpeed) * Time.deltaTime;
		Vector3 levelJoint1Clamped=levelJoint1.eulerAngles;
		levelJoint1Clamped.z+=(value*jointSpeed) * Time.deltaTime*2;
		levelJoint1.eulerAngles=levelJoint1Clamped;
		
		// The second assignment re-reads the angle and clamps z to 232–306, keeping the lever
		// inside the range around the 270 that the UI resets it to.
		levelJoint1.eulerAngles=new Vector3(levelJoint1.eulerAngles.x,levelJoint1.eulerAngles.y,Mathf.Clamp(levelJoint1.eulerAngles.z,232,306));
			
		updatePosOnce=false;
	}
	//scoop extent
	public void updateJoint2(float value ){
	if(updatePosOnce==false){
updatePosOnce=true;
		}
		Joint2.GetComponent<MouseLook>().rotationY += (-value*jointSpeed) * Time.deltaTime;
		Vector3 levelJoint2Clamped=levelJoint2.eulerAngles;
		levelJoint2Clamped.z+=(-value*jointSpeed) * Time.deltaTime*2;
		levelJoint2.eulerAngles=levelJoint2Clamped;
		
		levelJoint2.eulerAngles=new Vector3(levelJoint2.eulerAngles.x,levelJoint2.eulerAngles.y,Mathf.Clamp(levelJoint2.eulerAngles.z,232,306));
		
	}
	//scoop drop
	public void updateJoint3(float value ){
	updatePosOnce=false;
		Joint3.GetComponent<MouseLook>().rotationY += (-value*jointSpeed) * Time.deltaTime;
		Vector3 levelJoint3Clamped=levelJoint3.eulerAngles;
		levelJoint3Clamped.z+=(-value*jointSpeed) * Time.deltaTime*2;
		levelJoint3.eulerAngles=levelJoint3Clamped;
		
		levelJoint3.eulerAngles=new Vector3(levelJoint3.eulerAngles.x,levelJoint3.eulerAngles.y,Mathf.Clamp(levelJoint3.eulerAngles.z,232,306));
		
	}
	void FixedUpdate()
	{	if (moveValue > 0.04 || moveValue < -0.04) {	
			transform.Translate (transform.forward*moveValue*180*Time.deltaTime, Space.World);
		}
		if(fullRotate==false){//wheels locked: turn top section only
			// Turn values within ±0.02 are ignored. A turn of 0.1 rotates 10 degrees per second
			// about rotatePoint.
			if (turnValue > 0.02 || turnValue < -0.02) {
				topSection.transform.RotateAround (rotatePoint.transform.position, Vector3.up, turnValue * 100 * Time.deltaTime);
			}
		}else{
			if (turnValue > 0.02 || turnValue < -0.02) {
				transform.RotateAround(rotatePoint.transform.position,Vector3.up,turnValue*100*Time.deltaTime);
			}
			
		}
	}
	/// <summary>
	/// unlockWheels and lockWheels are sent by UIManager.lockExcavatorBase.
	/// </summary>
	public void unlockWheels(){
		fullRotate=true;
	}
	public void lockWheels(){
		fullRotate=false;
	}
	
	public void LateUpdate () {
	
	}
	
	
}
