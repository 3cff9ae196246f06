// The start: does Unity's part for the game's scripts and no more. It builds level N in code in place
// of Unity's scene, then plays the commands read from standard input (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the part of Unity's player for the game's scripts. Begin sets up a level through Build,
/// and Run turns each text command into engine calls, messages or frames. All state lives in static
/// fields here and in Engine, so only one game runs at a time.
/// </summary>
public static class Host {

	/// <summary>
	/// Holds the word arrays of hold commands, such as "hold UI updateExcavatorBaseJoint1". During
	/// wait, h[2] is sent to the object named h[1] before every frame until release clears the
	/// whole list. Repeating a hold adds it again, so its message then goes twice per frame.
	/// </summary>
	static List<string[]> held = new List<string[]>();

	public static void Main (string[] args) {
		// The level is the first argument, or 1 when there is none; an argument that is not a
		// number throws here, before any command runs.
		Begin(args.Length > 0 ? int.Parse(args[0]) : 1);
		string line;
		while ((line = Console.ReadLine()) != null) {
			// The echo comes first, so any output a command makes follows its own line.
			Console.WriteLine("> " + line);
			Run(line);
		}
	}

	// A fresh start of the program on level N: PlayerPrefs read back from the file.
	public static void Begin (int level) {
		// Invariant culture makes float.Parse and the printed numbers use a dot, whatever the
		// machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Rereads the prefs file, so values from an earlier Begin in the same process survive only
		// if they were written with PlayerPrefs.Save.
		PlayerPrefs.Load();
		Time.time = 0;
		Time.timeScale = 1;
		held.Clear();
		Input.down.Clear();
		// The loader must be set before Load, because Load calls it to build the level.
		Engine.loader = Build;
		Engine.Load(level);
	}

	public static GameObject Find (string name) {
		// Unlike GameObject.Find, this also finds hidden objects, so commands can reach inactive
		// ones. With duplicate names the first one created wins, and a missing name gives null.
		return Engine.objects.Find(o => o.name == name);
	}

	public static void Run (string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		// Both objects are looked up before the switch. A missing one stays null, and any command
		// that uses it throws and lands in the catch below.
		GameObject a = w.Length > 1 ? Find(w[1]) : null, b = w.Length > 2 ? Find(w[2]) : null;
		try {
			switch (w[0]) {
			case "wait":
				// Each frame counts as 0.02 s, so seconds become a rounded frame count: "wait 0.5"
				// runs 25 frames and "wait 0.005" rounds to 0 and runs none. Held messages go out
				// before each frame, whatever the time scale.
				for (int i = (int)Math.Round(float.Parse(w[1]) / 0.02f); i > 0; i--) {
					foreach (string[] h in held) Find(h[1])?.SendMessage(h[2]);
					Engine.Frame();
				}
				break;
			case "send":
				// A fourth word is parsed by Value into an int, float, bool or string; any words
				// after it are ignored.
				if (w.Length > 3) a.SendMessage(w[2], Value(w[3]));
				else a.SendMessage(w[2]);
				break;
			case "hold": held.Add(w); break;
			case "release": held.Clear(); break;
			// Only the local x and y change; z is kept.
			case "move": a.transform.localPosition = new Vector3(float.Parse(w[2]), float.Parse(w[3]), a.transform.localPosition.z); break;
			// The key stays in Input.down for one frame only, because Engine.Frame clears the set
			// at its end. An unknown key name throws and the command is skipped.
			case "key": Input.down.Add(Enum.Parse<KeyCode>(w[1])); break;
			// The message goes to a with b's Collider, so b needs one from Solid, or the argument
			// is null.
			case "enter": a.SendMessage("OnTriggerEnter", b.GetComponent<Collider>()); break;
			case "exit": a.SendMessage("OnTriggerExit", b.GetComponent<Collider>()); break;
			case "hit": a.SendMessage("OnCollisionEnter", new Collision(b.GetComponent<Collider>())); break;
			// Loads at once, unlike Application.LoadLevel, which waits for the end of the next
			// frame.
			case "level": Engine.Load(int.Parse(w[1])); break;
			case "show":
				// With a name, a missing object throws so that the catch reports it; without a
				// name, every object is shown, hidden ones included.
				foreach (GameObject o in w.Length > 1 ? new[] { a ?? throw new ArgumentException() } : Engine.objects.ToArray()) Show(o);
				Console.WriteLine("level " + Application.loadedLevel + " time " + Time.time.ToString("0.00") + " timeScale " + Time.timeScale
					+ " volume " + AudioListener.volume + " prefs " + string.Join(" ", PlayerPrefs.values.Select(p => p.Key + "=" + p.Value)));
				break;
			default: Console.WriteLine("unknown command: " + line); break;
			}
		} catch (Exception) {
			// Exceptions inside game scripts are logged by Engine.Call and do not reach here. This
			// catch handles the command's own lookup, parse and null errors.
			Console.WriteLine("skipped, unknown object or bad value: " + line);
		}
	}

	/// <summary>
	/// Tries int before float, so "2" arrives as int 2 and "2.5" as a float; "true" gives a bool
	/// and anything else stays a string. Engine.Call converts the value when the receiving
	/// parameter has another type.
	/// </summary>
	static object Value (string s) {
		int i;
		float f;
		bool b;
		if (int.TryParse(s, out i)) return i;
		if (float.TryParse(s, out f)) return f;
		if (bool.TryParse(s, out b)) return b;
		return s;
	}

	/// <summary>
	/// Prints one line per object: name, state, world position and angles, then a field for each
	/// component of a listed type.
	/// </summary>
	static void Show (GameObject o) {
		string s = o.name + (o.activeSelf ? " active" : " hidden") + " pos " + o.transform.position + " angles " + o.transform.eulerAngles;
		foreach (Component c in o.components) {
			if (c is tk2dTextMesh t) s += " text '" + t.text + "'";
			if (c is tk2dSprite p) s += " sprite '" + p.spriteName + "' colour " + p.color;
			if (c is tk2dClippedSprite k) s += " clip " + k.ClipRect;
			if (c is AudioSource u) s += " audio " + (u.enabled ? "on" : "off");
			if (c is Rigidbody r) s += " velocity " + r.velocity;
			if (c is Renderer n) s += " offset " + n.material.offset;
		}
		Console.WriteLine(s);
	}

	static GameObject Make (string name, string tag = "Untagged", bool active = true, GameObject parent = null) {
		GameObject o = new GameObject(name);
		o.tag = tag;
		o.SetActive(active);
		// Parenting goes through the Transform.parent setter, which keeps the world position, so a
		// new child stays at the origin wherever its parent is.
		o.transform.parent = parent?.transform;
		return o;
	}

	static GameObject Solid (string name, string tag = "Untagged", GameObject parent = null) {
		GameObject o = Make(name, tag, true, parent);
		// The Collider lets the object be passed to the enter, exit and hit commands.
		o.AddComponent<Collider>();
		return o;
	}

	static tk2dTextMesh Text (string name, string text = "") {
		tk2dTextMesh t = Make(name).AddComponent<tk2dTextMesh>();
		t.text = text;
		return t;
	}

	static tk2dSprite Sprite (string name) {
		return Make(name).AddComponent<tk2dSprite>();
	}

	// The level's objects and Inspector values, in place of the scene.
	static void Build (int level) {
		// Only levels 1 to 5 are built; any other number leaves the object list that Engine.Load
		// cleared empty.
		if (level < 1 || level > 5) {
			Console.WriteLine("level " + level + " is the menu, which is not in this code: the level is empty");
			return;
		}
		// Objects join Engine.objects as they are made, and each frame calls Start, Update and the
		// rest in that list's order, so the excavator's scripts run before the UI's.
		GameObject excavator = Solid("excavator", "Player");
		excavator.AddComponent<AudioSource>();
		// The second AudioSource starts off. GetComponents keeps the order in which components
		// were added, so this one is index 1 in the tests.
		excavator.AddComponent<AudioSource>().enabled = false;
		excavator.AddComponent<Rigidbody>();
		excavatorControlManager machine = excavator.AddComponent<excavatorControlManager>();
		machine.fullRotate = true;
		machine.rotatePoint = Make("rotatePoint", parent: excavator);
		machine.wheel = Make("wheel", parent: excavator);
		machine.wheel.AddComponent<Renderer>();
		machine.topSection = Make("topSection", parent: excavator);
		// Joint1 to Joint3 form a chain under topSection, each with a MouseLook, and the bucket
		// hangs on the last one.
		machine.Joint1 = Make("Joint1", parent: machine.topSection).transform;
		machine.Joint2 = Make("Joint2", parent: machine.Joint1.gameObject).transform;
		machine.Joint3 = Make("Joint3", parent: machine.Joint2.gameObject).transform;
		foreach (Transform joint in new[] { machine.Joint1, machine.Joint2, machine.Joint3 }) joint.gameObject.AddComponent<MouseLook>();
		GameObject bucket = Solid("bucket", parent: machine.Joint3.gameObject);
		bucket.AddComponent<collisionCheck>().parent = excavator;
		machine.sandQuad = Make("sandQuad", active: false, parent: bucket);
		machine.sandQuad2 = Make("sandQuad2", active: false, parent: bucket);
		machine.fallingSandParticle = Make("fallingSandParticle", active: false);

		// Apart from the cubes, this tag is the only set-up that depends on the level: MainCamera
		// on level 1 and 2dCam on the others.
		UIManager ui = Make("UI", level == 1 ? "MainCamera" : "2dCam").AddComponent<UIManager>();
		ui.player = excavator;
		ui.JoystickSlider1 = Make("JoystickSlider1");
		ui.JoystickSlider2 = Make("JoystickSlider2");
		ui.JoystickSlider3 = Make("JoystickSlider3");
		ui.gameTimer = 60;
		ui.minuteInt = 1;
		ui.pauseMenuGameObject = Make("pauseMenuGameObject", active: false);
		ui.rateMenuGameObject = Make("rateMenuGameObject", active: false);
		ui.leftJoystick = Make("leftJoystick");
		ui.rightJoystick = Make("rightJoystick");
		ui.driverView = Make("driverView");
		ui.leftJoystickGUI = Sprite("leftJoystickGUI");
		ui.sliderGUI = new[] { Sprite("sliderGUI1"), Sprite("sliderGUI2"), Sprite("sliderGUI3") };
		ui.clampValues = new float[4];
		// The chained assignment gives the UI and the machine the same lever transforms.
		ui.levelJoint1 = machine.levelJoint1 = Make("levelJoint1", "lever1").transform;
		ui.levelJoint2 = machine.levelJoint2 = Make("levelJoint2", "lever2").transform;
		ui.levelJoint3 = machine.levelJoint3 = Make("levelJoint3", "lever3").transform;
		ui.leftJoystickJoint = Make("leftJoystickJoint").transform;
		ui.externalCamPos = Make("externalCamPos", "externalCamPos", parent: excavator);
		ui.externalCamPos.transform.localPosition = new Vector3(0, 5, -10);
		ui.externalCamPos.AddComponent<rotatingCam>().speed = 20;
		ui.internalCamPos = Make("internalCamPos", "internalCamPos", parent: machine.topSection);
		ui.internalCamPos.transform.localPosition = new Vector3(0, 2, 0);
		ui.mainCam = Make("mainCam", "mainCam");
		ui.mainCam.AddComponent<Camera>();
		ui.objectiveScene = Make("objectiveScene");
		ui.joystickCam = Make("joystickCam");
		ui.joystickCam.AddComponent<Camera>();
		ui.cubeCountTextMesh = Text("cubeCountTextMesh", "0");
		ui.gameOverScreen = Make("gameOverScreen", active: false);
		ui.gameLostScreen = Make("gameLostScreen", active: false);
		ui.minuteText = Text("minuteText", "01");
		ui.secondsText = Text("secondsText");
		ui.sandLevelBar = Make("sandLevelBar").AddComponent<tk2dClippedSprite>();
		// Makes four hidden objects named sand1 to sand4.
		ui.sand = Enumerable.Range(1, 4).Select(i => Make("sand" + i, active: false)).ToArray();
		ui.wheelsLockedSprite = Sprite("wheelsLockedSprite");
		ui.wheelsLockedSprite.color = Color.red;
		ui.moneyAvailable = Text("moneyAvailable");
		ui.taskFinishedCountText = Text("taskFinishedCountText");
		ui.pausebtn = Make("pausebtn", active: false);
		Make("interstitial").AddComponent<interstitial>();

		Solid("zone", "Finish");
		Solid("obstacle", "obstacle");
		for (int i = 1; i <= 3; i++) {
			GameObject cube = Solid("cube" + i);
			if (level == 1) {
				cube.AddComponent<cubeSensor>();
			} else {
				cubeSensorLvL2 sensor = cube.AddComponent<cubeSensorLvL2>();
				// cube1 and cube2 get type1, and cube3 gets type2.
				sensor.type1 = i < 3;
				sensor.type2 = i == 3;
			}
		}
	}
}
