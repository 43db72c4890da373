// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts and the example
// call, each doing the plainest real work. Frames run on simulated time with a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool (Object o) => o is not null && !o.destroyed;

		public static T Instantiate<T> (T original) where T : Object
		{
			// Only a GameObject can be copied here, and its components are shallow copies whose
			// fields still refer to the original's objects; Unity also copies a component passed
			// directly and remaps references inside the copied hierarchy to the copy.
			GameObject copia = GameObject.Clone ((GameObject)(Object)original);
			if (!Engine.building)
				Engine.Wake (copia);
			return (T)(Object)copia;
		}

		public static T FindObjectOfType<T> () where T : Object => FindObjectsOfType<T> ().FirstOrDefault ();

		public static T[] FindObjectsOfType<T> () where T : Object =>
			Engine.objects.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).ToArray ();

		public static void DontDestroyOnLoad (Object target) => ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool kept;
		public string tag = "Untagged";
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name)
		{
			this.name = name;
			transform = new RectTransform ();
			Add (transform);
			Engine.objects.Add (this);
		}

		void Add (Component c)
		{
			c.gameObject = this;
			components.Add (c);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T ();
			Add (c);
			if (!Engine.building)
				Engine.Wake (this);
			return c;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public void SetActive (bool value)
		{
			activeSelf = value;
			if (!Engine.building)
				Engine.Wake (this);
		}

		/// <summary>
		/// Matches the name alone, whereas Unity reads a name containing slashes as a path through
		/// the hierarchy.
		/// </summary>
		public static GameObject Find (string name) => Engine.objects.FirstOrDefault (g => g.name == name && g.activeInHierarchy);

		internal static GameObject Clone (GameObject original)
		{
			GameObject copia = new GameObject (original.name) { tag = original.tag, activeSelf = original.activeSelf };
			RectTransform origen = (RectTransform)original.transform, destino = (RectTransform)copia.transform;
			destino.offsetMin = origen.offsetMin;
			destino.offsetMax = origen.offsetMax;
			destino.rotation = origen.rotation;
			foreach (Component c in original.components.Skip (1))
				copia.Add (c.Copy ());
			foreach (Transform hijo in original.transform)
				Clone (hijo.gameObject).transform.SetParent (destino, false);
			return copia;
		}

		internal void Destroy ()
		{
			destroyed = true;
			components.ForEach (c => c.destroyed = true);
			Engine.objects.Remove (this);
			foreach (Transform hijo in transform)
				hijo.gameObject.Destroy ();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		internal Component Copy ()
		{
			Component c = (Component)MemberwiseClone ();
			if (c is MonoBehaviour m)
				m.awake = m.started = false;
			return c;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awake, started;

		internal void Call (string method) =>
			GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke (this, null);

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.routines.Add (c);
			Engine.Step (c);
			return c;
		}

		public void InvokeRepeating (string methodName, float time, float repeatRate) =>
			Engine.repeats.Add (new Invocation { owner = this, method = methodName, next = Engine.now + time, rate = repeatRate });

		public void CancelInvoke (string methodName) => Engine.repeats.RemoveAll (i => ReferenceEquals (i.owner, this) && i.method == methodName);

		public static void print (object message) => Console.WriteLine (message);
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal double resume;
	}

	class Invocation
	{
		internal MonoBehaviour owner;
		internal string method;
		internal double next, rate;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	/// <summary>The player loop: frames, coroutines, repeated invokes and scene loading.</summary>
	public static class Engine
	{
		public const float step = 0.02f;
		/// <summary>One builder per scene index, registered by the example.</summary>
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action> ();
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Coroutine> routines = new List<Coroutine> ();
		internal static readonly List<Invocation> repeats = new List<Invocation> ();
		internal static double now;
		internal static bool building;
		internal static int? pending;

		public static void Reset ()
		{
			objects.Clear ();
			routines.Clear ();
			repeats.Clear ();
			scenes.Clear ();
			Resources.assets.Clear ();
			pending = null;
			now = 0;
			Application.quitting = false;
		}

		public static void Run (float seconds)
		{
			for (int i = 0; i < Math.Round (seconds / step); i++)
				Frame ();
		}

		public static void Frame ()
		{
			now += step;
			List<MonoBehaviour> vivos = Object.FindObjectsOfType<MonoBehaviour> ().Where (m => m.awake).ToList ();
			foreach (MonoBehaviour m in vivos.Where (m => !m.started)) {
				m.started = true;
				m.Call ("Start");
			}
			foreach (MonoBehaviour m in vivos.Where (m => m))
				m.Call ("Update");
			repeats.RemoveAll (i => !i.owner);
			foreach (Invocation i in repeats.ToList ())
				while (i.owner && repeats.Contains (i) && i.next <= now) {
					i.next += i.rate;
					i.owner.Call (i.method);
				}
			foreach (Coroutine c in routines.ToList ())
				if (c.resume < now)
					Step (c);
			if (pending is int escena) {
				pending = null;
				objects.Where (g => g.transform.parent is null && !g.kept).ToList ().ForEach (g => g.Destroy ());
				building = true;
				scenes [escena] ();
				building = false;
				objects.Where (g => g.transform.parent is null).ToList ().ForEach (Wake);
			}
		}

		internal static void Step (Coroutine c)
		{
			if (!c.owner || !c.routine.MoveNext ())
				routines.Remove (c);
			else
				c.resume = now + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
		}

		internal static void Wake (GameObject g)
		{
			if (!g.activeInHierarchy)
				return;
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour> ().Where (m => !m.awake).ToList ()) {
				m.awake = true;
				m.Call ("Awake");
			}
			foreach (Transform hijo in g.transform)
				Wake (hijo.gameObject);
		}
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform> ();
		public Transform parent { get; private set; }
		public Quaternion rotation;
		public int childCount => children.Count;

		public Transform GetChild (int index) => children [index];

		/// <summary>
		/// worldPositionStays is ignored and nothing moves; in Unity, true keeps the object's world
		/// position.
		/// </summary>
		public void SetParent (Transform p, bool worldPositionStays)
		{
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
		}

		public IEnumerator GetEnumerator () => children.ToList ().GetEnumerator ();
	}

	public class RectTransform : Transform
	{
		public Vector2 offsetMin, offsetMax;
		public Rect rect => new Rect { width = offsetMax.x - offsetMin.x, height = offsetMax.y - offsetMin.y };
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 forward => new Vector3 { z = 1 };
	}

	public struct Quaternion
	{
		public float angle;
		/// <summary>
		/// The axis is dropped and only the angle kept, unlike Unity, which builds a full rotation
		/// around that axis.
		/// </summary>
		public static Quaternion AngleAxis (float angle, Vector3 axis) => new Quaternion { angle = angle };
	}

	public struct Rect
	{
		public float width, height;
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
		public static Color white => new Color (1, 1, 1);
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset (string text) { this.text = text; }
	}

	public class Sprite : Object { }

	public class Material : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Stays playing until Stop, whereas Unity stops playing when the clip ends.
		/// </summary>
		public void Play () => isPlaying = true;
		public void Stop () => isPlaying = false;
	}

	public class Animator : Component
	{
		public string state;
		public void Play (string stateName) => state = stateName;
	}

	public class AsyncOperation { }

	public static class Application
	{
		public static string persistentDataPath;
		/// <summary>Set by Quit; the example's loop reads it.</summary>
		public static bool quitting;

		/// <summary>
		/// Only sets the flag, and frames keep running until the caller stops; Unity's player
		/// quits.
		/// </summary>
		public static void Quit () => quitting = true;
		/// <summary>
		/// Only prints the address, where Unity opens it.
		/// </summary>
		public static void OpenURL (string url) => Console.WriteLine ("OpenURL " + url);
		public static void LoadLevel (int index) => Engine.pending = index;

		public static AsyncOperation LoadLevelAsync (int index)
		{
			Engine.pending = index;
			return new AsyncOperation ();
		}
	}

	/// <summary>The engine's asset table, filled by the example; a missing path gives null.</summary>
	public static class Resources
	{
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object> ();
		public static T Load<T> (string path) where T : Object => assets.GetValueOrDefault (path) as T;
	}

	/// <summary>Kept in a file in persistentDataPath, one "key TAB value" a line.</summary>
	public static class PlayerPrefs
	{
		static string Ruta => Path.Combine (Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Leer () =>
			File.Exists (Ruta) ? File.ReadAllLines (Ruta).Select (l => l.Split ('\t')).ToDictionary (p => p [0], p => p [1]) : new Dictionary<string, string> ();

		public static string GetString (string key) => Leer ().GetValueOrDefault (key, "");
		public static int GetInt (string key) => int.TryParse (GetString (key), out int v) ? v : 0;
		public static void SetInt (string key, int value) => SetString (key, value.ToString ());

		public static void SetString (string key, string value)
		{
			Dictionary<string, string> prefs = Leer ();
			prefs [key] = value;
			// Rewrites the file on every Set, whereas Unity writes preferences on Save or when
			// quitting.
			File.WriteAllLines (Ruta, prefs.Select (p => p.Key + "\t" + p.Value));
		}
	}

	public static class Time
	{
		/// <summary>
		/// Always the fixed step of 0.02 s, where Unity gives the measured time of the last frame.
		/// </summary>
		public static float deltaTime => Engine.step;
	}

	public static class Random
	{
		static readonly System.Random generador = new System.Random ();
		public static int Range (int min, int max) => generador.Next (min, max);
	}

	/// <summary>A real GET, finished before the constructor returns.</summary>
	public class WWW
	{
		/// <summary>When set, replaces scheme, host and port of every address.</summary>
		public static string host;
		static readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		public string text { get; } = "";
		public string error { get; }
		public bool isDone => true;

		public WWW (string url)
		{
			if (host != null)
				url = host + new Uri (url).PathAndQuery;
			try {
				HttpResponseMessage respuesta = cliente.GetAsync (url).GetAwaiter ().GetResult ();
				text = respuesta.Content.ReadAsStringAsync ().GetAwaiter ().GetResult ();
				if (!respuesta.IsSuccessStatusCode)
					error = ((int)respuesta.StatusCode).ToString ();
			} catch (HttpRequestException e) {
				error = e.Message;
			}
		}

		public static string EscapeURL (string s) => WebUtility.UrlEncode (s);
	}

	/// <summary>The phone's Java side is not here: the call is printed.</summary>
	public class AndroidJavaObject { }

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaClass (string className) { this.className = className; }
		public void CallStatic (string methodName, params object[] args) => Console.WriteLine ($"Android {className}.{methodName}({string.Join (", ", args)})");
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread () => 0;
	}
}

namespace UnityEngine.SocialPlatforms
{
	/// <summary>Only so that the scripts' using of this namespace resolves.</summary>
	public interface ISocialPlatform { }
}
