// Stand-in for the Unity engine: plain objects, components and the lifecycle the game's scripts rely on
// (Awake on first activation, OnEnable/OnDisable on SetActive, then per frame Start once, Update, coroutines
// and LateUpdate), driven by Engine.Frame() from the host's loop. No rendering, physics or audio output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static implicit operator bool(Object obj)
		{
			return obj is object && !obj.destroyed;
		}

		// Copies a game object with its components and children; references inside the copy point at the copy.
		public static T Instantiate<T>(T original, Transform parent = null) where T : Object
		{
			var map = new Dictionary<object, object>();
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			// The copy keeps the original's name, whereas Unity appends "(Clone)".
			GameObject copy = source.Copy(map);
			foreach (Component component in copy.transform.GetComponentsInChildren())
			{
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object value = field.GetValue(component);
					if (value is Object && map.TryGetValue(value, out object mapped))
					{
						field.SetValue(component, mapped);
					}
					else if (value is Object[] array && array.Any(map.ContainsKey))
					{
						var copied = (Object[])array.Clone();
						for (int i = 0; i < copied.Length; i++)
						{
							copied[i] = map.TryGetValue(array[i], out mapped) ? (Object)mapped : array[i];
						}
						field.SetValue(component, copied);
					}
				}
			}
			copy.transform.parent = parent;
			copy.SetActive(source.activeSelf);
			return (T)map[original];
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal Component Clone(GameObject owner)
		{
			var clone = (Component)MemberwiseClone();
			clone.gameObject = owner;
			if (clone is MonoBehaviour behaviour)
			{
				behaviour.awoken = behaviour.started = false;
			}
			return clone;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		internal void Call(string method)
		{
			MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			object result = info?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			if (result is IEnumerator routine && routine.MoveNext())
			{
				Engine.routines.Add(routine);
			}
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = new Transform { gameObject = this, name = name };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			if (activeInHierarchy && component is MonoBehaviour behaviour)
			{
				Engine.Activate(behaviour, true);
			}
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)components.FirstOrDefault(c => c is T);
		}

		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			activeSelf = value;
			if (wasActive != activeInHierarchy)
			{
				foreach (Component component in transform.GetComponentsInChildren(c => c.gameObject.activeSelf))
				{
					if (component is MonoBehaviour behaviour)
					{
						Engine.Activate(behaviour, value);
					}
				}
			}
		}

		internal GameObject Copy(Dictionary<object, object> map)
		{
			var copy = new GameObject(name) { activeSelf = false };
			copy.components.Clear();
			foreach (Component component in components)
			{
				map[component] = component.Clone(copy);
				copy.components.Add((Component)map[component]);
			}
			map[this] = copy;
			copy.transform = (Transform)map[transform];
			copy.transform.children = new List<Transform>();
			foreach (Transform child in transform.children)
			{
				GameObject childCopy = child.gameObject.Copy(map);
				childCopy.transform.parent = copy.transform;
				childCopy.activeSelf = child.gameObject.activeSelf;
			}
			return copy;
		}
	}

	public class Transform : Component
	{
		private Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation;

		public Transform parent
		{
			get => _parent;
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			// Positions only add along the parent chain; unlike Unity, parent rotation and scale
			// are not applied.
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			// Only subtracts the world position, whereas Unity's method also undoes rotation and
			// scale.
			return point - position;
		}

		internal List<Component> GetComponentsInChildren(Func<Component, bool> include = null)
		{
			var list = new List<Component>(gameObject.components);
			foreach (Transform child in children.ToArray())
			{
				if (include == null || include(child))
				{
					list.AddRange(child.GetComponentsInChildren(include));
				}
			}
			return list;
		}
	}

	// The host's part of the engine: a frame step, and a fresh start for a new scene.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<IEnumerator> routines = new List<IEnumerator>();

		internal static void Activate(MonoBehaviour behaviour, bool active)
		{
			if (active && !behaviour.awoken)
			{
				behaviour.awoken = true;
				behaviour.Call("Awake");
			}
			if (behaviour.enabled)
			{
				behaviour.Call(active ? "OnEnable" : "OnDisable");
			}
		}

		public static void Frame()
		{
			Time.frameCount++;
			List<MonoBehaviour> running = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour behaviour in running.Where(b => !b.started && b.enabled))
			{
				behaviour.started = true;
				behaviour.Call("Start");
			}
			// Update is called on behaviours whose enabled is false too, while Unity skips
			// disabled behaviours.
			running.ForEach(b => b.Call("Update"));
			// Each coroutine advances one step per frame whatever it yielded, so a yielded wait of
			// any length lasts one frame, and it keeps running after its object is deactivated,
			// where Unity stops it.
			routines.RemoveAll(r => !r.MoveNext());
			running.ForEach(b => b.Call("LateUpdate"));
			Input.pressed.Clear();
		}

		public static void Reset()
		{
			foreach (GameObject obj in objects)
			{
				obj.destroyed = true;
				foreach (Component component in obj.components)
				{
					// OnDestroy is called on every behaviour here, even ones never awoken, while
					// Unity calls it only on objects that had been active.
					component.destroyed = true;
					(component as MonoBehaviour)?.Call("OnDestroy");
				}
			}
			objects.Clear();
			routines.Clear();
			SceneManagement.SceneManager.scenes.Clear();
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0f, 0f, 0f);

		public static Vector3 one => new Vector3(1f, 1f, 1f);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static Vector3 operator *(float d, Vector3 a) => a * d;
	}

	public struct Quaternion
	{
		public static Quaternion identity => default(Quaternion);
	}

	public struct Color32
	{
		public Color32(byte r, byte g, byte b, byte a)
		{
		}
	}

	public static class Mathf
	{
		public static int Min(int a, int b) => Math.Min(a, b);

		public static float Min(float a, float b) => Math.Min(a, b);
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => random.Next(min, max);

		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

		/// <summary>
		/// A point in a square of ±0.7 per axis, not Unity's uniform point inside the unit circle.
		/// </summary>
		public static Vector2 insideUnitCircle => new Vector2(Range(-0.7f, 0.7f), Range(-0.7f, 0.7f));
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Time
	{
		public static int frameCount;
		/// <summary>
		/// A fixed 0.02 seconds per frame regardless of real time, whereas Unity measures each
		/// frame.
		/// </summary>
		public static float deltaTime = 0.02f;
	}

	public enum KeyCode
	{
		Escape
	}

	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

		// The host presses a key for the next frame.
		public static void Press(KeyCode key) => pressed.Add(key);

		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
	}

	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		public static Logger unityLogger = new Logger();

		public static void Log(object message)
		{
			if (unityLogger.logEnabled)
			{
				Console.WriteLine(message);
			}
		}

		public static void LogError(object message) => Log(message);
	}

	public enum RuntimePlatform
	{
		Android,
		IPhonePlayer
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static string version = "1.0.0";
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string lastOpenedURL;
		public static bool isQuitting;

		public static void OpenURL(string url) => lastOpenedURL = url;

		public static void Quit() => isQuitting = true;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A new identifier on every run, whereas Unity's stays the same on one device.
		/// </summary>
		public static string deviceUniqueIdentifier = Guid.NewGuid().ToString("N");
		public static string deviceModel = "Stand-in device";
		public static string operatingSystem = Environment.OSVersion.ToString();
	}

	public class Light : Behaviour
	{
	}

	public class Animator : Behaviour
	{
		public void SetTrigger(string name)
		{
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public AudioClip lastOneShot;

		public void Play()
		{
		}

		public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Held in memory only and lost when the process exits, unlike Unity, which saves
		/// PlayerPrefs to disk.
		/// </summary>
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static string GetString(string key) => values.TryGetValue(key, out string value) ? value : "";

		public static void SetString(string key, string value) => values[key] = value;

		public static void DeleteAll() => values.Clear();
	}

	// Public fields only, as Unity's serializer does.
	public static class JsonUtility
	{
		/// <summary>
		/// Unlike Unity's JsonUtility, this one reads and writes dictionaries and top-level lists,
		/// which the phrases, game settings and cached ranks use.
		/// </summary>
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver
			{
				Modifiers = { info => info.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList().ForEach(p => info.Properties.Remove(p)) }
			}
		};

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public static class WWW
	{
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}
}
