/*
 * Drives the excavator level's touch interface and game flow. Start records the rest positions of
 * the joystick and sliders, places the main camera at the internal view and sets the task target
 * for the level. The touch callbacks turn each control's offset from its rest position into calls
 * on the player's excavatorControlManager, and the Reset methods put the controls back. Update
 * runs the countdown only while joystickCam is active and shows the loss screen when time runs
 * out. Delivery and sand messages lead to gameWon, which adds a per-level reward to the money
 * stored in PlayerPrefs and shows the rate menu.
 */
using System.Collections;
using UnityEngine;
public class UIManager : MonoBehaviour {
	
    public GameObject player;
    public GameObject JoystickSlider1, JoystickSlider2, JoystickSlider3;
    /// <summary>
    /// Rest positions of the three sliders. They are captured in Start after ResetJoystick1-3 have
    /// moved the sliders, and the joint methods measure slider travel from them.
    /// </summary>
    private Vector3 JoystickSlider1StartPos, JoystickSlider2StartPos, JoystickSlider3StartPos;
    /// <summary>
    /// Seconds left in the current minute. Update counts it down and refills it to 60 each time a
    /// minute is spent.
    /// </summary>
    public float gameTimer;
    public tk2dTextMesh gameTimerTextMesh;
    public int gameLoseTime;
    public float gameTimer2 ;
    public Camera internalCam, externalCam;
    /// <summary>
    /// Holds 0 while mainCam sits at the internal mount and 1 at the external mount. switchCam
    /// flips it.
    /// </summary>
    public int camSwitchCount ;
    public GameObject pauseMenuGameObject;
    public GameObject rateMenuGameObject;
    public GameObject leftJoystick, rightJoystick;
    private Vector3 leftJoystickStartPos, rightJoystickStartPos;
    /// <summary>
    /// Set when the left joystick is grabbed and cleared on reset. While it is set, Update drives
    /// the excavator from the joystick offset every frame.
    /// </summary>
    private bool updateMovement;
    /// <summary>
    /// Falls back to externalCamPos in Update and LateUpdate when unassigned. It receives
    /// deactivate while a control is moved and activate when the control is reset.
    /// </summary>
    public GameObject rotateCam;
    public GameObject driverView;
    public tk2dSprite leftJoystickGUI;
    public tk2dSprite[] sliderGUI;
    /// <summary>
    /// Bounds for the left joystick, in the order minX, maxX, minY, maxY. Start fills them as the
    /// rest position ±0.17, so the array needs at least four elements.
    /// </summary>
    public float[] clampValues;
    public Transform levelJoint1 ;
    public Transform levelJoint2 ;
    public Transform levelJoint3 ;
    public Transform leftJoystickJoint;
    public Vector3 leftJoystickJointResetPos;
    public GameObject externalCamPos;
    public GameObject internalCamPos;
    public GameObject mainCam ;
    public GameObject objectiveScene, joystickCam;
    public tk2dTextMesh cubeCountTextMesh;
    public int cubeCount;
    public GameObject gameOverScreen, gameLostScreen;
    /// <summary>
    /// Whole minutes left after the current one. The countdown ends when this drops to -1.
    /// </summary>
    public int minuteInt;
    public tk2dTextMesh minuteText, secondsText;
    public tk2dClippedSprite sandLevelBar;
    public GameObject[] sand;
    /// <summary>
    /// Counts calls to updateSandPercentage. Each of the first four calls reveals one sand object.
    /// </summary>
    public int sandDropCount;
    //wheels
    public bool wheelsLocked = false;
    public tk2dSprite wheelsLockedSprite;
    public tk2dTextMesh moneyAvailable;
    public int taskCount;
    public int taskFinishedCount;
    public tk2dTextMesh taskFinishedCountText;
	
    
	private bool windowshowed;
	public GameObject pausebtn;
	public GameObject showads;
	
	Rect windowRect = new Rect (Screen.width / 2 - 150, 100, 300, 200);
	
	float xOffset = -300;
	float sw = Screen.width;
	float sh = Screen.height;
	
	// Use this for initialization
	IEnumerator  Start () {
	
		// Shows the saved money total followed by a dollar sign.
		moneyAvailable.text=PlayerPrefs.GetInt("gameMoneyTest1").ToString()+"$";
		if(Application.platform == RuntimePlatform.Android)
		{
			
		}
		// Time is restored here because pauseMenu sets timeScale to 0 and restartGame reloads the
		// scene without resetting it.
		Time.timeScale=1;
		//move when touch
		rightJoystickStartPos=rightJoystick.transform.localPosition;
		leftJoystickStartPos=leftJoystick.transform.localPosition;
		leftJoystickJointResetPos=leftJoystickJoint.eulerAngles;
		// Example: with the joystick resting at x=0.5, it may move from 0.33 to 0.67. LateUpdate
		// enforces these bounds every frame.
		clampValues[0]=leftJoystickStartPos.x-.17f;
		clampValues[1]=leftJoystickStartPos.x+.17f;
		clampValues[2]=leftJoystickStartPos.y-.17f;
		clampValues[3]=leftJoystickStartPos.y+.17f;
		player = GameObject.FindGameObjectWithTag("Player");		
		// Start runs as a coroutine. joystickCam is hidden after 0.5 s, and the camera lookups,
		// slider setup and task target are set 2 s in. Code that relies on mainCam or the slider
		// rest positions must not run before then.
		yield return new WaitForSeconds(0.5f);
		joystickCam.SetActive(false);
		yield return new WaitForSeconds(1.5f);
		// The stored integer is used directly as the global volume, so 0 mutes and 1 is full
		// volume.
		AudioListener.volume = PlayerPrefs.GetInt("SoundValue");
		
		externalCamPos=GameObject.FindGameObjectWithTag ("externalCamPos");
		internalCamPos=GameObject.FindGameObjectWithTag ("internalCamPos");
		mainCam=GameObject.FindGameObjectWithTag ("mainCam");
		//Cam Default position
		if(internalCamPos!=null)
		{			
		// Parenting mainCam to the internal mount makes it follow that view. The slider resets and
		// rest-position capture run only when that mount exists.
		mainCam.transform.position = internalCamPos.transform.position;
		mainCam.transform.eulerAngles  = internalCamPos.transform.eulerAngles;		
		mainCam.transform.parent=internalCamPos.transform;
		ResetJoystick1 ();
		ResetJoystick2 ();
		ResetJoystick3 ();
		// These are captured after the resets, so each rest x equals the 0.17 that the Reset
		// methods restore.
		JoystickSlider1StartPos = JoystickSlider1.transform.localPosition;
		JoystickSlider2StartPos = JoystickSlider2.transform.localPosition;
		JoystickSlider3StartPos = JoystickSlider3.transform.localPosition;
		}
		
		// Levels not listed keep the Inspector value of taskCount.
		if(Application.loadedLevel==1){
			taskCount=3;
		}
		if(Application.loadedLevel==2){
			taskCount=3;
		}
		if(Application.loadedLevel==3){
			taskCount=5;
		}
		if(Application.loadedLevel==4){
			taskCount=3;
		}
		if(Application.loadedLevel==5){
			taskCount=3;
		}
		// Shows progress as finished/target, for example 0/3 at the start of level 1.
		taskFinishedCountText.text=taskFinishedCount + "/" + taskCount;
		
	}
	//check critical level state of sand bucket.
	public void updateSandPercentage(){
		// Widens the bar's clip rect by 0.2 on each call, so repeated drops fill it. Once the
		// width reaches 1, the level is won.
		sandLevelBar.ClipRect=new Rect (sandLevelBar.ClipRect.x,
				sandLevelBar.ClipRect.y,
				sandLevelBar.ClipRect.width+0.2f,
				sandLevelBar.ClipRect.height
			);
		sandDropCount++;
		// Calls after the fourth match no case and reveal nothing more. The first four calls need
		// sand to hold at least four elements.
		switch(sandDropCount){
		case 1:
			sand[0].SetActive(true);
			break;
		case 2:
			sand[1].SetActive(true);
			break;
		case 3:
			sand[2].SetActive(true);
			break;
		case 4:
			sand[3].SetActive(true);
			break;
			
			
			
		}
		// Hiding joystickCam also freezes the timer in Update. gameWon then runs after 0.1 s
		// through Invoke.
		if(sandLevelBar.ClipRect.width>=1){
				joystickCam.SetActive(false);
				gameOverScreen.SetActive(false);
				Invoke("gameWon",0.1f);

		}
		
		
		
		
	}
	// Update is called once per frame
	void Update () {
		// Pressing C wins the current level after 0.1 s, whatever the progress.
		if(Input.GetKeyDown(KeyCode.C)){
			Invoke("gameWon",0.1f);
		}
		if(rotateCam==null)
		{
			rotateCam = externalCamPos;
		}
		// The countdown and the loss check run only while joystickCam is active, so the timer is
		// frozen while the objective screen or an end screen has hidden it.
		if(joystickCam.activeInHierarchy==true){
		if(minuteInt>-1 )	
		gameTimer -= Time.deltaTime;
		else
		{
				// Hiding joystickCam here stops this branch from firing again on later frames.
				joystickCam.SetActive(false);
				//end label
				showads=GameObject.Find("interstitial");
				showads.SendMessage("ShowInterstitial");
				gameLostScreen.SetActive(true);
		}
		// When the seconds run out, a minute is counted down and the minute display shows what is
		// left (not below 00); after minute 0 is spent, minuteInt becomes -1 and the loss branch fires.
		if ( gameTimer < 0 && minuteInt>-1)
		{     		    
		    gameTimer = 60f;
			// Example: with minuteInt at 2, the display becomes 01 and minuteInt becomes 1. With
			// minuteInt at 0, it shows 00 and minuteInt becomes -1.
			minuteText.text="0"+Mathf.Max(minuteInt-1,0).ToString();
			minuteInt--;
			
		}
		if(minuteInt>-1)
		{
			// Single digits are padded, so 7.4 s shows as 07. Because of rounding, 59.6 s right
			// after a refill shows as 60.
			if(Mathf.RoundToInt(gameTimer)<=9)
			{
				secondsText.text = "0"+Mathf.RoundToInt(gameTimer).ToString();
				secondsText.Commit();	
			}else
			{
				secondsText.text = Mathf.RoundToInt(gameTimer).ToString();
				secondsText.Commit();	
			}
			
		}
		
		}
		
	//update main direction controls of excavator
		if(updateMovement){
			// Offsets are rest minus current, which is why they are negated below. Moving the
			// joystick right or up sends a positive turn or move.
			float turnValue=leftJoystickStartPos.x-leftJoystick.transform.localPosition.x;
			float moveValue=leftJoystickStartPos.y-leftJoystick.transform.localPosition.y;
			
			player.GetComponent<excavatorControlManager>().updateExcavator(-turnValue,-moveValue);
			Vector3 tempJoint=leftJoystickJoint.localEulerAngles;
			// Tilts the joystick model by 150 degrees per unit of offset. At the 0.17 clamp limit,
			// that is 25.5 degrees.
			tempJoint.x=turnValue*150f;
			tempJoint.z=moveValue*150f;
			leftJoystickJoint.localEulerAngles=tempJoint;
		}		
	}

	/// <summary>
	/// Runs after Update each frame, so the offset read in the next Update stays within ±0.17 of
	/// rest. It also forces z to 0.
	/// </summary>
	void LateUpdate() {
		
		
		// Clamp left joystick within its range
		leftJoystick.transform.localPosition=new Vector3(Mathf.Clamp (leftJoystick.transform.localPosition.x,clampValues[0],clampValues[1]),
		                                              Mathf.Clamp (leftJoystick.transform.localPosition.y,clampValues[2],clampValues[3]),
		                                              0);
		
		
		//set default roating cam to top for external cam
		if(rotateCam==null)
		{
			rotateCam = externalCamPos;
		}
	}
	
	//toggle wheels lock
	void lockExcavatorBase(){
		// When wheelsLocked is true, this unlocks the wheels and turns the sprite red; the
		// player's fullRotate then makes the whole machine turn. Otherwise it locks them, and only
		// the top section turns.
		if(wheelsLocked){
			wheelsLockedSprite.color=Color.red;
			player.SendMessage("unlockWheels");
			wheelsLocked=false;
		}else{
			wheelsLocked=true;
			wheelsLockedSprite.color=Color.white;
			player.SendMessage("lockWheels");
		}
	}
	
	//left base rotation set
	public void updateExcavatorMovementAndRotation(){
		// Only the first call after a reset has an effect. It enables the second player audio
		// source, switches on joystick driving in Update and deactivates rotateCam.
		if(!updateMovement){
			player.GetComponent<excavatorControlManager>().audioSrc[1].enabled=true;
			updateMovement=true;
			if(rotateCam.activeInHierarchy==true){
				rotateCam.SendMessage("deactivate");
			}
		}
	}
	//rotate base center or turbo
	public void updateExcavatorBaseJoint1(){
		
		// The slider rests at x=0.17, so a slider at 0.05 gives 0.12 here and -0.12 is sent.
		// Joints 2 and 3 send their offsets without negation.
		float valueBase=JoystickSlider1StartPos.x-JoystickSlider1.transform.localPosition.x;
		player.GetComponent<excavatorControlManager>().updateJoint1(-valueBase);
		
		if(rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("deactivate");
		}
		
	}
	//move first join 
	public void updateExcavatorBaseJoint2(){
		
		float valueRot=JoystickSlider2StartPos.x-JoystickSlider2.transform.localPosition.x;
		player.GetComponent<excavatorControlManager>().updateJoint2(valueRot);
		 
		if(rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("deactivate");
		}
		
	}
	
	
	//move second joint
	public void updateExcavatorBaseJoint3(){
		
		float valueRot=JoystickSlider3StartPos.x-JoystickSlider3.transform.localPosition.x;
		player.GetComponent<excavatorControlManager>().updateJoint3(valueRot);
		
		if(rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("deactivate");
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// audioSrc[1] is the second AudioSource on the player. startSound and stopSound only toggle
	/// whether it is enabled.
	/// </summary>
	public void startSound(){
		player.GetComponent<excavatorControlManager>().audioSrc[1].enabled=true;
	}
	public void stopSound(){
		player.GetComponent<excavatorControlManager>().audioSrc[1].enabled=false;
	}
	
	

	
	//Move Touch js at original position
	
	public void ResetLeftTouchJoystick()
	{	
		// Stops the machine with updateExcavator(0,0) so that FixedUpdate no longer moves or turns
		// it. Clearing updateMovement lets the next grab call updateExcavatorMovementAndRotation
		// again.
		leftJoystick.transform.localPosition=leftJoystickStartPos;
		leftJoystickJoint.eulerAngles=leftJoystickJointResetPos;
		updateMovement=false;
		player.GetComponent<excavatorControlManager>().updateExcavator(0,0);
		player.GetComponent<excavatorControlManager>().audioSrc[1].enabled=false;
		//update rotating cam
		if(rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("activate");
		}
		
		leftJoystickGUI.SetSprite("0");
	}
	//Move Right Touch js at original position
	public void ResetRightTouchJoystick()
	{
		rightJoystick.transform.localPosition=rightJoystickStartPos;
	}

	
	
	public void ResetJoystick1()
	{
		// The null check lets Start call this method before rotateCam has been set.
		if(rotateCam!=null && rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("activate");
		}
		
		// Puts the slider back at its rest x and the lever model at 270 degrees, inside the
		// 232–306 range that excavatorControlManager clamps levers to.
		float valueBase=0.17f;
		sliderGUI[0].SetSprite("lever_0");
		JoystickSlider1.transform.localPosition=new Vector3(valueBase,JoystickSlider1.transform.localPosition.y,JoystickSlider1.transform.localPosition.z);
		Vector3 temp=levelJoint1.eulerAngles;
		temp.z=270;
		levelJoint1.eulerAngles=temp;
		
	}
	public void ResetJoystick2()
	{
		if(rotateCam!=null && rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("activate");
		}
		
		float valueBase=0.17f;
		sliderGUI[1].SetSprite("lever_0");
		JoystickSlider2.transform.localPosition=new Vector3(valueBase,JoystickSlider2.transform.localPosition.y,JoystickSlider2.transform.localPosition.z);
		Vector3 temp=levelJoint2.eulerAngles;
		temp.z=270;
		levelJoint2.eulerAngles=temp;
		
		
	}
	public void ResetJoystick3()
	{
		if(rotateCam!=null && rotateCam.activeInHierarchy==true){
			rotateCam.SendMessage("activate");
		}

		float valueBase=0.17f;
		
		sliderGUI[2].SetSprite("lever_0");
		JoystickSlider3.transform.localPosition=new Vector3(valueBase,JoystickSlider3.transform.localPosition.y,JoystickSlider3.transform.localPosition.z);
		Vector3 temp=levelJoint3.eulerAngles;
		temp.z=270;
		levelJoint3.eulerAngles=temp;

		
	}
	
		

	//------------- Switch Between Cams ---------------//
	public void switchCam ()
	{
		
		Debug.Log (" Switch Cam ");
	
		// Moves mainCam to the external mount and hides the driver view. The next call moves it
		// back to the internal mount.
		if (camSwitchCount == 0) {

			mainCam.transform.position = externalCamPos.transform.position;
			mainCam.transform.eulerAngles  = externalCamPos.transform.eulerAngles;						
			mainCam.transform.parent=externalCamPos.transform;
				camSwitchCount++;		
				driverView.SetActive(false);
			
		} else {
			mainCam.transform.position = internalCamPos.transform.position;
			mainCam.transform.eulerAngles  = internalCamPos.transform.eulerAngles;						
			mainCam.transform.parent=internalCamPos.transform;
				camSwitchCount = 0;
				driverView.SetActive(true);
			
			}
	}

	//------------- Pause Game ---------------//
	public void pauseMenu() {
		// Needs a GameObject named interstitial in the scene. The ad message is sent before the
		// game is frozen.
		showads=GameObject.Find("interstitial");
		showads.SendMessage("ShowInterstitial");
		Debug.Log (" Pause Menu");

		pauseMenuGameObject.SetActive (true);
		Time.timeScale = 0;//menu timer stopped
	
	}
	//------------- Resume Game ---------------//
	public IEnumerator  resumeGame() {
		// timeScale must be restored first because WaitForSeconds uses scaled time; at 0, the
		// one-second wait would never end.
		Time.timeScale = 1;
		yield return new WaitForSeconds(1f);
		
		Debug.Log (" Pause Menu");
		
		pauseMenuGameObject.SetActive (false);	
		
				
	}
	//------------- Restart Game ---------------//
	public void restartGame() {
		 
		
		// Reloads the current scene. Start then resets timeScale and the timer.
		Application.LoadLevel (Application.loadedLevel);
		Debug.Log (" Pause Menu");
				
	}
	
	//------------- Rate Game ---------------//
	public void rateGame() {
		 
		// Opens the store page and then shows gameOverScreen.
		Application.OpenURL("market://details?id=com.unitybase.game");
		
		gameOverScreen.SetActive (true);
	
	}
	
	public void continueGame() {
		rateMenuGameObject.SetActive (false);
		gameOverScreen.SetActive (false);
		// Scene 0 is the destination of every exit path in this class.
		Application.LoadLevel (0);
		
	}
	
	
	
	//------------- Quit Game ---------------//
	void quitGame() {
		Application.LoadLevel (0);
		Debug.Log (" Pause Menu");
		
	}

	//back to menu
	void levelCompletedOK(){
		Application.LoadLevel(0);
		
	}
	void levelLostOK(){
		Application.LoadLevel(0);
		
	}
	
	void showObjective(){

	}
	
	void deerhunter(){
	
			Application.OpenURL("market://details?id=com.unitybase.game");
	}
	/// <summary>
	/// Called through SendMessage from the cube sensors each time a cube enters a Finish trigger.
	/// </summary>
	void incCubes(){
		//end level when cube delivery at job site is 3
		taskFinishedCount++;
		taskFinishedCountText.text=taskFinishedCount + "/" + taskCount;
		cubeCount++;
		cubeCountTextMesh.text=cubeCount.ToString();
		Debug.Log(cubeCount);
		// The win fires when cubeCount equals exactly 3, whatever taskCount is.
		if(cubeCount==3)
		{			
			joystickCam.SetActive(false);
			gameOverScreen.SetActive(false);
			Invoke("gameWon",0.1f);
			
		}
	}
	void decCubes(){
		
		// cubeCount never drops below 0. taskFinishedCount is left unchanged, so the task display
		// counts every entry.
		if(cubeCount>0){
			cubeCount--;
		}
		cubeCountTextMesh.text=cubeCount.ToString();
	}
	/// <summary>
	/// Showing joystickCam here starts play and lets the countdown in Update run.
	/// </summary>
	void objectiveBtnStart(){
		objectiveScene.SetActive(false);
		joystickCam.SetActive(true);
		pausebtn.SetActive(true);
	}
	void objectiveBtnOpen(){
		joystickCam.SetActive(false);
		objectiveScene.SetActive(true);
	}
	void gameWon() {
		showads=GameObject.Find("interstitial");
		showads.SendMessage("ShowInterstitial");
		// Rewards by level are 10, 50, 100, 200 and 400. Levels 1–4 also set a levelUnlocked flag,
		// while level 5 only adds money. For example, level 3 with 120 stored saves 220.
		int tempMoney=PlayerPrefs.GetInt("gameMoneyTest1");
		Debug.Log(tempMoney+" old Coin");
		if(Application.loadedLevel==1){
			tempMoney+=10;
			PlayerPrefs.SetInt("levelUnlocked1",1);
			PlayerPrefs.Save();
		}else if(Application.loadedLevel==2){
			tempMoney+=50;
			PlayerPrefs.SetInt("levelUnlocked2",1);
			PlayerPrefs.Save();
		}
		else if(Application.loadedLevel==3){
			tempMoney+=100;
			PlayerPrefs.SetInt("levelUnlocked3",1);
			PlayerPrefs.Save();
			
		}else if(Application.loadedLevel==4){
			tempMoney+=200;
			PlayerPrefs.SetInt("levelUnlocked4",1);
			PlayerPrefs.Save();
		}
		else if(Application.loadedLevel==5){
			tempMoney+=400;
		}
		Debug.Log(tempMoney+" New Coin");
		PlayerPrefs.SetInt("gameMoneyTest1",tempMoney);
		PlayerPrefs.Save();
		// The rate menu is the win screen. continueGame closes it and returns to scene 0.
		rateMenuGameObject.SetActive ( true );
	
	}
	void OnApplicationPause(bool paused) {
	     Debug.Log("OnApplicationPause"); 
	}
	
	
	
	
}
