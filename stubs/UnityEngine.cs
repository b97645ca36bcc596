// A plain stand-in for the Unity engine, which can't be had here: not the engine, only the members
// that src/ calls (and that the start and tests use to set a scene up and read it), each doing the
// work the call implies, so the scripts run under dotnet. Engine is the host's part: the scene's
// objects, the frame loop and the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		internal static int frame;

		// Starts a scene afresh: no objects, no coroutines, time at 0.
		public static void Reset() {
			objects.Clear();
			routines.Clear();
			frame = 0;
		}

		// Runs the frames of that many seconds of game time, a fixed step each.
		public static void Run(float seconds) {
			for (int n = (int)MathF.Round(seconds / Time.deltaTime); n > 0; n--) {
				frame++;
				foreach (MonoBehaviour b in objects.ToArray().Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray())) {
					if (!b.enabled) continue;
					if (!b.started) {
						b.started = true;
						b.Call("Start");
					}
					b.Call("Update");
				}
				// Coroutines advance even for inactive objects, since this loop doesn't check
				// activeSelf; Unity stops an object's coroutines when it is deactivated.
				foreach (Routine r in routines.ToArray())
					if (routines.Contains(r) && r.frame < frame && Time.time >= r.wake) r.Next();
			}
		}

		internal class Routine {
			public MonoBehaviour owner;
			public string name;
			public IEnumerator steps;
			public int frame;
			public float wake;

			public void Next() {
				if (!steps.MoveNext()) {
					routines.Remove(this);
					return;
				}
				frame = Engine.frame;
				wake = steps.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			}
		}

		internal static void Start(MonoBehaviour owner, string name, IEnumerator steps) {
			Routine r = new Routine { owner = owner, name = name, steps = steps };
			routines.Add(r);
			r.Next();
		}

		internal static void Stop(MonoBehaviour owner, string name) {
			routines.RemoveAll(r => r.owner == owner && (name == null || r.name == name));
		}
	}

	public static class Time {
		/// <summary>
		/// A fixed step, unlike Unity, where deltaTime is the measured length of the last frame.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float time => Engine.frame * deltaTime;
	}

	public static class Random {
		static readonly System.Random numbers = new System.Random();

		public static int Range(int min, int max) => numbers.Next(min, max);
		public static float Range(float min, float max) => min + (float)numbers.NextDouble() * (max - min);

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.magnitude > 1);
				return v;
			}
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		// Nothing is drawn: there is no renderer.
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public struct Color {
		public float r, g, b, a;
		public static Color red => new Color { r = 1, a = 1 };
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public float magnitude => MathF.Sqrt(Dot(this, this));
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new Vector3();
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		// Turns +z to the direction, with +y kept up: a turn about y, then a tilt about x.
		public static Quaternion LookRotation(Vector3 forward) {
			float yaw = MathF.Atan2(forward.x, forward.z) / 2;
			float pitch = MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
			return new Quaternion(MathF.Cos(yaw) * MathF.Sin(pitch), MathF.Sin(yaw) * MathF.Cos(pitch), -MathF.Sin(yaw) * MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			t = Math.Clamp(t, 0, 1);
			float cos = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (cos < 0) {
				cos = -cos;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			float angle = MathF.Acos(MathF.Min(cos, 1)), sin = MathF.Sin(angle);
			float ka = sin < 1e-4f ? 1 - t : MathF.Sin((1 - t) * angle) / sin;
			float kb = sin < 1e-4f ? t : MathF.Sin(t * angle) / sin;
			return new Quaternion(ka * a.x + kb * b.x, ka * a.y + kb * b.y, ka * a.z + kb * b.z, ka * a.w + kb * b.w);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 c = Cross(u, v);
			return v + c * (2 * q.w) + Cross(u, c) * 2;
		}

		static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	}

	public class Object {
		public string name;

		/// <summary>
		/// Only null is false here; in Unity a destroyed object also tests false.
		/// </summary>
		public static implicit operator bool(Object exists) => exists is not null;

		// Makes a new object named after the original, at that place and rotation.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Gives a bare GameObject with only a Transform, always active; Unity copies the
			// original's components and active state, and returns a component when given one.
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		/// <summary>
		/// Only flips the flag; Unity also calls OnEnable or OnDisable on the object's behaviours.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new() {
			// Awake runs inside this call even on an inactive object; Unity delays it until the
			// object is first active.
			T component = new T { gameObject = this };
			components.Add(component);
			(component as MonoBehaviour)?.Call("Awake");
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		// The scene has no hierarchy: these are the object's own components.
		public T[] GetComponentsInChildren<T>() => gameObject.components.OfType<T>().ToArray();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = new Quaternion(0, 0, 0, 1);

		public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
		public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;

		public static void print(object message) => Debug.Log(message);
		public void StartCoroutine(IEnumerator routine) => Engine.Start(this, null, routine);
		public void StartCoroutine(string methodName) => Engine.Start(this, methodName, (IEnumerator)Call(methodName));
		public void StopCoroutine(string methodName) => Engine.Stop(this, methodName);
		public void StopAllCoroutines() => Engine.Stop(this, null);

		internal object Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitForFixedUpdate { }

	public class WaitForEndOfFrame { }

	public class Collider : Component {
		public bool enabled = true;
		public float radius = 0.5f;
	}

	public class CharacterController : Collider { }

	public struct RaycastHit {
		public Collider collider;
	}

	public static class Physics {
		// Each collider is a sphere of its radius around its object; a ray starting inside one passes it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = default;
			foreach (Collider c in Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Collider>())) {
				Vector3 to = c.transform.position - origin;
				float along = Vector3.Dot(to, direction.normalized), aside = Vector3.Dot(to, to) - along * along;
				if (!c.enabled || to.magnitude < c.radius || along < 0 || aside > c.radius * c.radius) continue;
				float distance = along - MathF.Sqrt(c.radius * c.radius - aside);
				if (distance > maxDistance) continue;
				maxDistance = distance;
				hitInfo.collider = c;
			}
			return hitInfo.collider != null;
		}
	}

	public class Animator : Behaviour {
		// The state played last.
		public string playing;

		public void Play(string stateName) => playing = stateName;
	}

	public class AnimationClip : Object {
		public float length;
	}

	public class AnimationState {
		public string name;
		public bool enabled;
		public float weight;
	}

	// The legacy Animation: CrossFade switches at once to the named state, made on its first use.
	public class Animation : Behaviour, IEnumerable {
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

		public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
		public AnimationClip GetClip(string name) => clips.GetValueOrDefault(name);

		public void CrossFade(string animation) {
			if (!states.Exists(s => s.name == animation)) states.Add(new AnimationState { name = animation });
			foreach (AnimationState s in states) {
				s.enabled = s.name == animation;
				s.weight = s.enabled ? 1 : 0;
			}
		}

		public IEnumerator GetEnumerator() => states.GetEnumerator();
	}

	public class AudioClip : Object { }

	public class AudioSource : Component {
		// How many clips it has played.
		public int played;

		public void PlayOneShot(AudioClip clip) => played++;
	}
}

namespace UnityEngine.UI {

	public class Text : Component {
		public string text = "";
	}

	public class Slider : Component {
		/// <summary>
		/// Any number is kept here; Unity's Slider clamps value to minValue..maxValue, which
		/// default to 0 and 1.
		/// </summary>
		public float value;
	}
}
