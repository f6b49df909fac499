// Plain stand-in for the Unity engine: game objects, components, vectors and the frame loop that runs the scripts.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public class GameObject {
		public string tag = "Untagged";
		public List<Component> components = new List<Component> ();
		public Transform transform;
		public bool activeSelf = true;

		public GameObject(){
			transform = AddComponent<Transform> ();
			Engine.Objects.Add (this);
		}

		public void SetActive(bool value){ activeSelf = value; }
		public T GetComponent<T>() where T : class => components.OfType<T> ().FirstOrDefault ();
		public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.Find (o => o.activeSelf && o.tag == tag);

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add (c);
			return c;
		}
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T> ();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		/// <summary>
		/// Equal to position because there are no parents; in Unity localPosition is relative to
		/// the parent.
		/// </summary>
		public Vector3 localPosition { get => position; set => position = value; }
		public Vector3 right => new Vector3 (MathF.Cos (rotation.z * Mathf.PI / 180), MathF.Sin (rotation.z * Mathf.PI / 180), 0);
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public class MonoBehaviour : Component {
		internal bool started;
		public static void print(object message) => Console.WriteLine (message);
		public void StartCoroutine(string methodName){ Engine.Step ((IEnumerator)Engine.Call (this, methodName)); }
		public void StartCoroutine(IEnumerator routine){ Engine.Step (routine); }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds){ this.seconds = seconds; }
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity;
		/// <summary>
		/// Torque is added to angularVelocity as it is, and Frame never turns rotation from it;
		/// Unity divides by inertia and rotates the body.
		/// </summary>
		public void AddTorque(float torque){ angularVelocity += torque; }
	}

	public class Collider2D : Component { }

	public class BoxCollider2D : Collider2D {
		public Vector2 size;
	}

	public class ParticleSystem : Component {
		public float rate;
		public bool playing;
		public EmissionModule emission => new EmissionModule { system = this };
		public void Play(){ playing = true; }

		public struct EmissionModule {
			internal ParticleSystem system;
			public float rateOverTime { get => system.rate; set => system.rate = value; }
		}
	}

	public class LineRenderer : Component {
		public Vector3[] points = new Vector3[2];
		public void SetPosition(int index, Vector3 position){ points [index] = position; }
	}

	public class Camera : Component {
		public float orthographicSize;
		public static Camera main => GameObject.FindGameObjectWithTag ("MainCamera")?.GetComponent<Camera> ();

		/// <summary>Orthographic, on a 1080x1920 screen.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p){
			float h = orthographicSize;
			return new Vector3 (transform.position.x + (p.x / 540 - 1) * h * 1080 / 1920, transform.position.y + (p.y / 960 - 1) * h, p.z);
		}
	}

	public enum TouchPhase { Began, Stationary, Ended }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
	}

	public static class Time {
		internal static double now, levelStart;
		public static float timeScale = 1;
		public static float time => (float)now;
		public static float timeSinceLevelLoad => (float)(now - levelStart);
	}

	/// <summary>The loaded scene and the frame loop: 60 frames a second, times Time.timeScale.</summary>
	public static class Engine {
		public static List<GameObject> Objects = new List<GameObject> ();
		public static int Loads;
		static List<(IEnumerator routine, double at, int frame)> routines = new List<(IEnumerator, double, int)> ();
		static HashSet<(Component, Component)> touching = new HashSet<(Component, Component)> ();
		static int frame;

		public static void Start(params Action[] scenes){
			SceneManager.Scenes = scenes;
			Time.now = 0;
			Time.timeScale = 1;
			Load (0);
		}

		static void Load(int scene){
			Objects.Clear ();
			routines.Clear ();
			Time.levelStart = Time.now;
			Loads++;
			SceneManager.Scenes [scene] ();
		}

		internal static object Call(object target, string method, params object[] args) => target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (target, args);

		static MonoBehaviour[] Scripts(params GameObject[] objects) => objects.Where (o => o.activeSelf).SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToArray ();

		internal static void Step(IEnumerator routine){
			if (routine.MoveNext ())
				routines.Add ((routine, Time.now + ((routine.Current as WaitForSeconds)?.seconds ?? 0) - 1e-6, frame));
		}

		/// <summary>
		/// Fixed 1/60 s steps scaled by timeScale.
		/// </summary>
		public static void Frame(){
			frame++;
			float dt = Time.timeScale / 60f;
			Time.now += dt;
			// Only Start is called here; Awake and OnEnable are never called, unlike Unity.
			foreach (MonoBehaviour s in Scripts (Objects.ToArray ()).Where (s => !s.started)) {
				s.started = true;
				Call (s, "Start");
			}
			var boxes = Objects.Where (o => o.activeSelf).Select (o => (box: o.GetComponent<BoxCollider2D> (), body: o.GetComponent<Rigidbody2D> ())).Where (o => o.box != null).ToArray ();
			foreach (var o in boxes.Where (o => o.body != null))
				o.box.transform.position = (Vector2)o.box.transform.position + o.body.velocity * dt;
			// A trigger fires on the first frame two boxes overlap, one of them with a Rigidbody2D.
			var now = new HashSet<(Component, Component)> ();
			for (int i = 0; i < boxes.Length; i++) {
				for (int j = i + 1; j < boxes.Length; j++) {
					BoxCollider2D a = boxes [i].box, b = boxes [j].box;
					Vector2 d = (Vector2)a.transform.position + (Vector2)b.transform.position * -1;
					// Every overlap calls OnTriggerEnter2D, because BoxCollider2D here has no
					// isTrigger field and solid bodies are never pushed apart; Unity separates
					// non-trigger colliders and calls OnCollisionEnter2D for them.
					if ((boxes [i].body ?? boxes [j].body) == null || Math.Abs (d.x) * 2 >= a.size.x + b.size.x || Math.Abs (d.y) * 2 >= a.size.y + b.size.y)
						continue;
					now.Add ((a, b));
					if (touching.Contains ((a, b)))
						continue;
					foreach (MonoBehaviour s in Scripts (a.gameObject))
						Call (s, "OnTriggerEnter2D", b);
					foreach (MonoBehaviour s in Scripts (b.gameObject))
						Call (s, "OnTriggerEnter2D", a);
				}
			}
			touching = now;
			foreach (MonoBehaviour s in Scripts (Objects.ToArray ()))
				Call (s, "Update");
			foreach (var r in routines.ToArray ()) {
				if (r.frame < frame && Time.now >= r.at) {
					routines.Remove (r);
					Step (r.routine);
				}
			}
			if (SceneManager.next >= 0)
				Load (SceneManager.next);
			SceneManager.next = -1;
		}
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3 (v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2 (v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
	}

	/// <summary>Only the z angle, in degrees: the game turns in the plane.</summary>
	public struct Quaternion {
		public float z;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };
	}

	public static class Mathf {
		public const float PI = MathF.PI;
		public static float Atan2(float y, float x) => MathF.Atan2 (y, x);
		public static int RoundToInt(float f) => (int)MathF.Round (f);
	}

	public static class Random {
		static System.Random random = new System.Random ();
		public static float Range(float a, float b) => a + (b - a) * (float)random.NextDouble ();
		public static int Range(int min, int max) => random.Next (min, max);
	}
}
