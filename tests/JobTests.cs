// One test for each job of the game, played through the example's level as
// the program joins it, then the rules that the jobs rest on. The engine stand-in is static like
// Unity's, so the tests run one at a time.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds a level through Host.Begin, drives it with host commands and checks objects,
/// prefs and the captured console. The constructor deletes the prefs file, so every test starts
/// with empty prefs unless it writes the file before Play.
/// </summary>
public class JobTests {

	/// <summary>
	/// Receives all console output, including Debug.Log and OpenURL lines, so tests can search what
	/// the scripts printed.
	/// </summary>
	StringWriter log = new StringWriter();

	public JobTests () {
		File.Delete("PlayerPrefs.txt");
		System.Console.SetOut(log);
	}

	/// <summary>
	/// Begin rereads the prefs file, so within one test, prefs carry over between Play calls only
	/// through PlayerPrefs.Save.
	/// </summary>
	static void Play (int level, params string[] commands) {
		Host.Begin(level);
		Then(commands);
	}

	static void Then (params string[] commands) {
		foreach (string c in commands) Host.Run(c);
	}

	/// <summary>
	/// These helpers look up objects through Host.Find, which includes hidden ones; a wrong name
	/// throws a NullReferenceException and fails the test.
	/// </summary>
	static T Of<T> (string name) { return Host.Find(name).GetComponent<T>(); }
	static string Text (string name) { return Of<tk2dTextMesh>(name).text; }
	/// <summary>
	/// Checks the object's own flag, not its parents'.
	/// </summary>
	static bool Shown (string name) { return Host.Find(name).activeSelf; }
	static Transform At (string name) { return Host.Find(name).transform; }

	[Fact]
	public void LevelStartShowsMoneyAndTasksResetsLeversAndPlacesTheCamera () {
		// The file is written before Play so that Begin's PlayerPrefs.Load reads it.
		File.WriteAllText("PlayerPrefs.txt", "gameMoneyTest1=30\nSoundValue=0\n");
		Play(1, "wait 0.1");
		Assert.Equal("30$", Text("moneyAvailable"));
		Assert.True(Shown("joystickCam"));
		Then("wait 0.5");
		Assert.False(Shown("joystickCam"));
		while (At("mainCam").parent == null) Engine.Frame();
		Assert.Equal(0f, AudioListener.volume);
		Assert.Same(At("internalCamPos"), At("mainCam").parent);
		Assert.Equal(At("internalCamPos").position, At("mainCam").position);
		Assert.Equal("0/3", Text("taskFinishedCountText"));
		for (int i = 1; i <= 3; i++) {
			Assert.Equal("lever_0", Of<tk2dSprite>("sliderGUI" + i).spriteName);
			Assert.Equal(270f, At("levelJoint" + i).eulerAngles.z);
		}
	}

	[Fact]
	public void TaskCountIsSetForEachLevel () {
		foreach (var (level, tasks) in new[] { (2, "0/3"), (3, "0/5"), (4, "0/3"), (5, "0/3") }) {
			// Each Play resets time and rebuilds the level before its 125 frames run.
			Play(level, "wait 2.5");
			Assert.Equal(tasks, Text("taskFinishedCountText"));
		}
	}

	[Fact]
	public void ObjectiveScreenHidesAndShowsTheControls () {
		Play(1, "wait 1", "send UI objectiveBtnStart");
		Assert.False(Shown("objectiveScene"));
		Assert.True(Shown("joystickCam"));
		Assert.True(Shown("pausebtn"));
		Then("send UI objectiveBtnOpen");
		Assert.True(Shown("objectiveScene"));
		Assert.False(Shown("joystickCam"));
	}

	[Fact]
	public void CountdownRollsOverMinutesAndLosesWhenTimeIsOut () {
		// At 0.02 s a frame, "wait 52.2" runs 2610 frames after the 50 frames of "wait 1".
		Play(1, "wait 1", "send UI objectiveBtnStart", "wait 52.2");
		Assert.Equal("07", Text("secondsText"));
		Assert.Equal("01", Text("minuteText"));
		Then("wait 8");
		Assert.Equal("00", Text("minuteText"));
		// Until the time runs out, no ad request has been printed.
		Assert.DoesNotContain("interstitial", log.ToString());
		Then("wait 60");
		Assert.Equal("00", Text("minuteText"));
		Assert.True(Shown("gameLostScreen"));
		Assert.False(Shown("joystickCam"));
		Assert.Contains("interstitial asked for", log.ToString());
		// Application.LoadLevel only records the level; the one frame of "wait 0.02" ends by
		// loading it, and level 0 builds nothing.
		Then("send UI levelLostOK", "wait 0.02");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void LeftStickDrivesForwardWithinItsTravelAndStopsOnRelease () {
		// The drive message is sent once, not held, and the 50 frames of "wait 1" follow it.
		Play(1, "wait 2.5", "move leftJoystick 0 0.2", "send UI updateExcavatorMovementAndRotation", "wait 1");
		Assert.True(At("excavator").position.z > 25);
		Assert.Equal(0.17f, At("leftJoystick").localPosition.y, 4);
		Assert.Equal(334.5f, At("leftJoystickJoint").localEulerAngles.z, 1);
		Assert.NotEqual(0f, Of<Renderer>("wheel").material.offset.x);
		Assert.True(Host.Find("excavator").GetComponents<AudioSource>()[1].enabled);
		Then("send UI ResetLeftTouchJoystick", "wait 0.1");
		float z = At("excavator").position.z;
		Then("wait 0.5");
		Assert.Equal(z, At("excavator").position.z);
		Assert.Equal(0f, At("leftJoystick").localPosition.y);
		Assert.Equal("0", Of<tk2dSprite>("leftJoystickGUI").spriteName);
		Assert.False(Host.Find("excavator").GetComponents<AudioSource>()[1].enabled);
		Then("move rightJoystick 0.1 0.1", "send UI ResetRightTouchJoystick");
		// No wait is needed here, because SendMessage runs the receiver at once.
		Assert.Equal(Vector3.zero, At("rightJoystick").localPosition);
	}

	[Fact]
	public void LockedWheelsTurnTheTopSectionAndUnlockedTheWholeBody () {
		Play(1, "wait 2.5", "send UI lockExcavatorBase", "move leftJoystick -0.5 0", "send UI updateExcavatorMovementAndRotation", "wait 1");
		Assert.Equal(Color.white, Of<tk2dSprite>("wheelsLockedSprite").color);
		Assert.Equal(-0.17f, At("leftJoystick").localPosition.x, 4);
		Assert.Equal(0f, At("excavator").eulerAngles.y);
		Assert.NotEqual(0f, At("topSection").eulerAngles.y);
		// A second lockExcavatorBase is expected to unlock the wheels, so the same stick now turns
		// the whole body.
		Then("send UI ResetLeftTouchJoystick", "send UI lockExcavatorBase", "move leftJoystick -0.5 0", "send UI updateExcavatorMovementAndRotation", "wait 1");
		Assert.Equal(Color.red, Of<tk2dSprite>("wheelsLockedSprite").color);
		Assert.True(Of<excavatorControlManager>("excavator").fullRotate);
		Assert.NotEqual(0f, At("excavator").eulerAngles.y);
	}

	[Fact]
	public void LeversTurnTheJointsAndAreHeldWithinTheirRange () {
		// The holds send the three update messages before each of the 25 frames of "wait 0.5" and
		// the 100 frames of "wait 2"; release then clears all three.
		Play(1, "wait 2.5", "move JoystickSlider1 0 0", "move JoystickSlider2 0.3 0", "move JoystickSlider3 0.3 0",
			"hold UI updateExcavatorBaseJoint1", "hold UI updateExcavatorBaseJoint2", "hold UI updateExcavatorBaseJoint3", "wait 0.5");
		Assert.Equal(353.6f, At("Joint1").localEulerAngles.x, 1);
		Assert.Equal(4.9f, At("Joint2").localEulerAngles.x, 1);
		Assert.Equal(4.9f, At("Joint3").localEulerAngles.x, 1);
		Assert.Equal(279.8f, At("levelJoint2").eulerAngles.z, 1);
		Then("wait 2", "release");
		Assert.Equal(232f, At("levelJoint1").eulerAngles.z);
		Assert.Equal(306f, At("levelJoint2").eulerAngles.z);
		Assert.Equal(306f, At("levelJoint3").eulerAngles.z);
		Then("send UI ResetJoystick1");
		Assert.Equal(270f, At("levelJoint1").eulerAngles.z);
		Assert.Equal(0.17f, At("JoystickSlider1").localPosition.x);
	}

	[Fact]
	public void OutsideCameraStopsTurningWhileAControlIsUsed () {
		// After 150 frames, the outside camera's rotatingCam is expected to keep moving it in each
		// Update.
		Play(1, "wait 3");
		Vector3 p = At("externalCamPos").position;
		Then("wait 1");
		Assert.NotEqual(p, At("externalCamPos").position);
		// A single message with no wait; the next 50 frames must leave the camera where it is.
		Then("send UI updateExcavatorMovementAndRotation");
		p = At("externalCamPos").position;
		Then("wait 1");
		Assert.Equal(p, At("externalCamPos").position);
		Then("send UI ResetLeftTouchJoystick", "wait 1");
		Assert.NotEqual(p, At("externalCamPos").position);
	}

	[Fact]
	public void SwitchCamMovesTheCameraOutsideAndBack () {
		Play(1, "wait 2.5", "send UI switchCam");
		Assert.Same(At("externalCamPos"), At("mainCam").parent);
		Assert.False(Shown("driverView"));
		Then("send UI switchCam");
		Assert.Same(At("internalCamPos"), At("mainCam").parent);
		Assert.True(Shown("driverView"));
	}

	[Fact]
	public void EngineSoundStartsAndStops () {
		Play(1, "wait 0.1", "send UI startSound");
		Assert.True(Host.Find("excavator").GetComponents<AudioSource>()[1].enabled);
		Then("send UI stopSound");
		Assert.False(Host.Find("excavator").GetComponents<AudioSource>()[1].enabled);
	}

	[Fact]
	public void CubesInTheZoneCountAndThreeWin () {
		// enter and exit send OnTriggerEnter and OnTriggerExit to the cube with the zone's
		// Collider. An exit with no earlier enter must leave the count at 0.
		Play(1, "wait 2.5", "exit cube1 zone");
		Assert.Equal("0", Text("cubeCountTextMesh"));
		Then("enter cube1 zone", "enter cube2 zone", "exit cube2 zone");
		Assert.Equal("1", Text("cubeCountTextMesh"));
		Assert.Equal("2/3", Text("taskFinishedCountText"));
		Then("enter cube2 zone", "enter cube3 zone", "wait 0.2");
		Assert.True(Shown("rateMenuGameObject"));
	}

	[Fact]
	public void LevelTwoCubesCountOnceForType2AndThreeWin () {
		Play(2, "wait 2.5", "enter cube3 zone", "exit cube3 zone");
		Assert.Equal("0", Text("cubeCountTextMesh"));
		// "level 2" reloads at once and drops the earlier cubes' state, and "wait 0.02" puts one
		// frame between cube3's enter and its exit.
		Then("level 2", "wait 2.5", "enter cube1 zone", "enter cube3 zone", "wait 0.02", "exit cube3 zone", "exit cube1 zone");
		Assert.Equal("1", Text("cubeCountTextMesh"));
		Then("enter cube1 zone", "enter cube2 zone", "wait 0.2");
		Assert.True(Shown("rateMenuGameObject"));
	}

	[Fact]
	public void SandIsDumpedAndAFullBarWins () {
		// Value parses "1" as int 1 for activateSand, while activateSand2 is sent with no
		// argument.
		Play(1, "wait 2.5", "send excavator activateSand 1", "send excavator activateSand2");
		Assert.True(Shown("sandQuad"));
		Assert.True(Shown("sandQuad2"));
		Then("send excavator activateSand 2", "send excavator activateSand 2");
		Assert.False(Shown("sandQuad"));
		Assert.False(Shown("sandQuad2"));
		// Instantiate names its copy with "(Clone)", so exactly one copy is expected.
		Assert.Single(Engine.objects, o => o.name == "fallingSandParticle(Clone)");
		for (int i = 1; i <= 4; i++) {
			Then("send UI updateSandPercentage");
			Assert.True(Shown("sand" + i));
			// Each call is expected to widen the clip by 0.2: 0.2, 0.4, 0.6, 0.8.
			Assert.Equal(0.2f * i, Of<tk2dClippedSprite>("sandLevelBar").ClipRect.width, 4);
		}
		Then("wait 0.2");
		Assert.False(Shown("rateMenuGameObject"));
		Then("send UI updateSandPercentage", "wait 0.2");
		Assert.True(Shown("rateMenuGameObject"));
	}

	[Fact]
	public void WinPaysTheLevelsRewardUnlocksTheNextAndTheNextStartShowsIt () {
		int money = 0;
		foreach (var (level, reward) in new[] { (1, 10), (2, 50), (3, 100), (4, 200), (5, 400) }) {
			// "key C" holds C for one frame only, since Engine.Frame clears Input.down after it.
			Play(level, "wait 0.1", "key C", "wait 0.2");
			money += reward;
			Assert.Equal(money, PlayerPrefs.GetInt("gameMoneyTest1"));
			Assert.Equal(level < 5 ? 1 : 0, PlayerPrefs.GetInt("levelUnlocked" + level));
			Assert.True(Shown("rateMenuGameObject"));
		}
		Assert.Contains("interstitial asked for", log.ToString());
		Play(1, "wait 0.02");
		// 10 + 50 + 100 + 200 + 400 = 760, read back from the file by the new Begin.
		Assert.Equal("760$", Text("moneyAvailable"));
	}

	[Fact]
	public void PauseStopsTimeResumeRestartAndQuitLoadLevels () {
		Play(1, "wait 2.5", "send UI pauseMenu", "wait 1");
		Assert.Contains("interstitial asked for", log.ToString());
		Assert.True(Shown("pauseMenuGameObject"));
		// Time.time grows by 0.02 × timeScale each frame, so it stays at 2.5 through "wait 1" only
		// while timeScale is 0.
		Assert.Equal(2.5f, Time.time, 3);
		Then("send UI resumeGame", "wait 0.5");
		Assert.True(Shown("pauseMenuGameObject"));
		// Value turns "true" into a bool for the OnApplicationPause parameter.
		Then("wait 0.6", "send UI OnApplicationPause true");
		Assert.False(Shown("pauseMenuGameObject"));
		Assert.Contains("OnApplicationPause", log.ToString());
		// restartGame is expected to reload level 1 after one frame, with the entered cube no
		// longer counted.
		Then("enter cube1 zone", "send UI restartGame", "wait 0.02");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("0", Text("cubeCountTextMesh"));
		foreach (string leave in new[] { "quitGame", "levelCompletedOK", "continueGame" }) {
			// "level 1" loads at once, so each leave command starts from a fresh level.
			Then("level 1", "send UI " + leave, "wait 0.02");
			Assert.Equal(0, Application.loadedLevel);
		}
	}

	[Fact]
	public void StoreLinksOpenAndRateShowsTheGameOverScreen () {
		Play(1, "wait 0.1", "send UI deerhunter");
		Assert.Contains("OpenURL market://details?id=com.unitybase.game", log.ToString());
		Assert.False(Shown("gameOverScreen"));
		Then("send UI rateGame");
		Assert.True(Shown("gameOverScreen"));
	}

	[Fact]
	public void OnlyAnObstacleBrakesTheExcavator () {
		Play(1, "wait 0.1");
		// Velocity is set directly on the Rigidbody, since no command sets it.
		Of<Rigidbody>("excavator").velocity = new Vector3(0, 0, 5);
		// hit sends OnCollisionEnter to the bucket, with a Collision around the other object's
		// Collider.
		Then("hit bucket cube1");
		Assert.Equal(5f, Of<Rigidbody>("excavator").velocity.z);
		Then("hit bucket obstacle");
		Assert.Equal(Vector3.zero, Of<Rigidbody>("excavator").velocity);
	}

	[Fact]
	public void CollisionInputFlagsAreSetAndCleared () {
		// "left" is not an int, float or bool, so it arrives as a string.
		Play(1, "wait 0.1", "send excavator clampInput left");
		excavatorControlManager machine = Of<excavatorControlManager>("excavator");
		Assert.True(machine.collisionInputClamp);
		Assert.Equal("left", machine.hitPosition);
		Then("send excavator freeInput");
		Assert.False(machine.collisionInputClamp);
	}
}
