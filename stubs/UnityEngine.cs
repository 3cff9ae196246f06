// Stand-in for Unity's engine, not rebuilt: only the members that the game's scripts and the example
// call, with the behaviour that they rely on (messages by name, the frame loop, coroutines and
// Invoke on scaled time, transforms with parents, PlayerPrefs in a file). Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public override string ToString () { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ")"; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString () { return "(" + x.ToString("0.00") + ", " + y.ToString("0.00") + ", " + z.ToString("0.00") + ")"; }
	}

	// Carries euler angles only.
	public struct Quaternion {
		public Vector3 eulerAngles;
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString () { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public override string ToString () { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public enum Space { World, Self }
	public enum KeyCode { C, LeftShift }
	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Mathf {
		public static float Clamp (float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int RoundToInt (float f) { return (int)Math.Round(f); }
		public static int Max (int a, int b) { return Math.Max(a, b); }
	}

	public static class Time {
		/// <summary>
		/// These are writable fields, set by Engine.Frame, and each frame advances time by a fixed
		/// 0.02 s times timeScale. In Unity, time is read-only and deltaTime follows the real frame
		/// length.
		/// </summary>
		public static float time, deltaTime = 0.02f, timeScale = 1;
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 800 by 480 here; Unity reports the real screen or window size.
		/// </summary>
		public static int width = 800, height = 480;
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
	}

	public static class Input {
		// Keys held for the coming frame; the host presses them, the frame lets them go.
		public static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static bool GetKey (KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// GetKeyDown is the same test as GetKey here, while in Unity it is true only in the frame
		/// the key went down. The host's keys last one frame, so here the two agree.
		/// </summary>
		public static bool GetKeyDown (KeyCode key) { return down.Contains(key); }
	}

	public static class Application {
		/// <summary>
		/// Fixed here; Unity reports the platform that is actually running.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static int loadedLevel;
		public static void LoadLevel (int index) { Engine.pending = index; }
		/// <summary>
		/// Only prints the address, where Unity opens it.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine("OpenURL " + url); }
	}

	public static class PlayerPrefs {
		const string file = "PlayerPrefs.txt";
		public static Dictionary<string, int> values;
		static PlayerPrefs () { Load(); }
		public static void Load () {
			// Only int values exist here, kept as key=value lines in a file in the working
			// directory and reread only when Load is called. Unity keeps prefs in platform storage
			// and also stores floats and strings.
			values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
		}
		public static int GetInt (string key) { int v; return values.TryGetValue(key, out v) ? v : 0; }
		public static void SetInt (string key, int value) { values[key] = value; }
		public static void Save () { File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value)); }
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Object {
		public string name;
		public static void Destroy (Object obj) { Engine.doomed.Add(obj); }
		// Copies the object's name and tag, not its components.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.tag = ((GameObject)original).tag;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public List<Component> components = new List<Component>();
		public Transform transform;
		bool active = true;
		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { active = value; }
		public T AddComponent<T> () where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T> () { return components.OfType<T>().ToArray(); }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public void SendMessage (string methodName) { Engine.Send(this, methodName, new object[0]); }
		public void SendMessage (string methodName, object value) { Engine.Send(this, methodName, new[] { value }); }
		public static GameObject Find (string name) { return Engine.objects.Find(o => o.name == name && o.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag (string tag) { return Engine.objects.Find(o => o.tag == tag && o.activeInHierarchy); }
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T> () { return gameObject.GetComponents<T>(); }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public void Invoke (string methodName, float time) { Engine.StartRoutine(Later(methodName, time)); }
		IEnumerator Later (string methodName, float time) {
			yield return new WaitForSeconds(time);
			Engine.Call(this, methodName, new object[0]);
		}
		public static void print (object message) { Debug.Log(message); }
	}

	public class Transform : Component {
		Transform parentTransform;
		Vector3 localAngles;
		public Vector3 localPosition;
		public Vector3 localEulerAngles { get { return localAngles; } set { localAngles = Wrap(value); } }
		// Children follow the parent's position and its turn about the vertical axis.
		float parentTurn { get { return parentTransform == null ? 0 : parentTransform.eulerAngles.y; } }
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + Turn(localPosition, parentTurn); }
			set { localPosition = parentTransform == null ? value : Turn(value - parentTransform.position, -parentTurn); }
		}
		public Vector3 eulerAngles {
			get { return Wrap(localAngles + new Vector3(0, parentTurn, 0)); }
			set { localEulerAngles = value - new Vector3(0, parentTurn, 0); }
		}
		public Quaternion rotation {
			get { return new Quaternion { eulerAngles = eulerAngles }; }
			set { eulerAngles = value.eulerAngles; }
		}
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position, e = eulerAngles;
				parentTransform = value;
				position = p;
				eulerAngles = e;
			}
		}
		public Vector3 forward {
			get {
				Vector3 e = eulerAngles;
				double x = e.x * Math.PI / 180, y = e.y * Math.PI / 180;
				return new Vector3((float)(Math.Sin(y) * Math.Cos(x)), (float)-Math.Sin(x), (float)(Math.Cos(y) * Math.Cos(x)));
			}
		}
		/// <summary>
		/// relativeTo is ignored and the move always uses world axes; Unity's Space.Self moves
		/// along the object's own axes.
		/// </summary>
		public void Translate (Vector3 translation, Space relativeTo) { position = position + translation; }
		// About Vector3.up only.
		public void RotateAround (Vector3 point, Vector3 axis, float angle) {
			position = point + Turn(position - point, angle);
			eulerAngles = eulerAngles + new Vector3(0, angle, 0);
		}
		static Vector3 Turn (Vector3 v, float degrees) {
			double a = degrees * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
			return new Vector3((float)(v.x * c + v.z * s), v.y, (float)(v.z * c - v.x * s));
		}
		static Vector3 Wrap (Vector3 v) { return new Vector3(Wrap(v.x), Wrap(v.y), Wrap(v.z)); }
		static float Wrap (float f) { return (f % 360 + 360) % 360; }
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public class Material {
		public Vector2 offset;
		public void SetTextureOffset (string name, Vector2 value) { offset = value; }
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Collider : Component { }
	public class Camera : Behaviour { }
	public class AudioSource : Behaviour { }

	public class Collision {
		public Collider collider;
		public Collision (Collider collider) { this.collider = collider; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	// The engine's own loop, which Unity runs by itself; the host calls Load and Frame.
	public static class Engine {
		class Routine { public IEnumerator steps; public float at; }
		public static List<GameObject> objects = new List<GameObject>();
		public static Action<int> loader;
		internal static List<Object> doomed = new List<Object>();
		internal static int pending = -1;
		static List<Routine> routines = new List<Routine>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		public static void Load (int level) {
			objects.Clear();
			routines.Clear();
			doomed.Clear();
			pending = -1;
			Application.loadedLevel = level;
			loader(level);
		}

		public static void Frame () {
			Time.deltaTime = 0.02f * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live()) {
				if (!b.started) {
					b.started = true;
					Call(b, "Start", new object[0]);
				}
			}
			Each("FixedUpdate");
			Each("Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.at <= Time.time) Step(r);
			}
			Each("LateUpdate");
			foreach (Object o in doomed) {
				if (o is Component c) c.gameObject.components.Remove(c);
				else objects.Remove((GameObject)o);
			}
			doomed.Clear();
			Input.down.Clear();
			if (pending >= 0) Load(pending);
		}

		static MonoBehaviour[] Live () {
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToArray();
		}

		static void Each (string methodName) {
			foreach (MonoBehaviour b in Live()) {
				if (b.started) Call(b, methodName, new object[0]);
			}
		}

		internal static void Send (GameObject target, string methodName, object[] args) {
			bool received = false;
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToArray()) {
				received |= Call(b, methodName, args);
			}
			if (!received) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}

		// Calls the method of that name, whatever its access; one that returns IEnumerator runs as a
		// coroutine. An exception is logged and the frame goes on.
		internal static bool Call (MonoBehaviour target, string methodName, object[] args) {
			var key = (target.GetType(), methodName, args.Length);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
				methods[key] = m;
			}
			if (m == null) return false;
			try {
				if (args.Length == 1 && !m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0])) {
					args = new[] { Convert.ChangeType(args[0], m.GetParameters()[0].ParameterType) };
				}
				if (m.Invoke(target, args) is IEnumerator steps) StartRoutine(steps);
			} catch (Exception e) {
				Fault(e);
			}
			return true;
		}

		internal static void StartRoutine (IEnumerator steps) {
			Routine r = new Routine { steps = steps };
			routines.Add(r);
			Step(r);
		}

		static void Step (Routine r) {
			bool more = false;
			try {
				more = r.steps.MoveNext();
			} catch (Exception e) {
				Fault(e);
			}
			if (!more) routines.Remove(r);
			else r.at = Time.time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
		}

		static void Fault (Exception e) {
			if (e is TargetInvocationException) e = e.InnerException;
			Debug.Log(e.GetType().Name + ": " + e.Message);
		}
	}
}
