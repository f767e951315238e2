// Stand-in for the Unity engine (UnityEngine): only the members that src/ calls, and what the
// console player needs to build a scene and step frames. Nothing is drawn and no sound plays.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// Clones the whole object tree of the original and returns the clone's counterpart of it.
		// References inside the tree are pointed at the clones, as Unity does.
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object> ();
			// The clone's localPosition is set to position and the rotation is ignored, whereas
			// Unity places the clone at position in world space and applies the rotation.
			Clone (original as GameObject ?? ((Component)original).gameObject, map).transform.localPosition = position;
			foreach (var copy in map.Values.OfType<Component> ().Where (c => !(c is Transform)))
				for (var type = copy.GetType (); type != typeof(Component); type = type.BaseType)
					foreach (var field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (field.GetValue (copy) is Object value && map.TryGetValue (value, out var mapped))
							field.SetValue (copy, mapped);
			return map [original];
		}

		static GameObject Clone (GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject (source.name);
			map [source] = copy;
			map [source.transform] = copy.transform;
			foreach (var component in source.components.Where (c => !(c is Transform))) {
				var clone = (Component)component.MemberwiseClone ();
				clone.gameObject = copy;
				if (clone is MonoBehaviour script)
					script.started = false;
				copy.components.Add (clone);
				map [component] = clone;
			}
			foreach (var child in source.transform.children)
				Clone (child.gameObject, map).transform.SetParent (copy.transform);
			return copy;
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return Scene.live.SelectMany (g => g.components).OfType<T> ().FirstOrDefault ();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();

		public Transform transform { get; }

		// A new object is live in the scene at once; Resources.Register takes a prefab out of it.
		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform> ();
			Scene.live.Add (this);
		}

		public T AddComponent<T> () where T : Component, new()
		{
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void StartCoroutine (IEnumerator routine)
		{
			// Returns nothing here, whereas Unity's StartCoroutine returns a Coroutine.
			Scene.Resume (routine);
		}
	}

	public sealed class Transform : Component
	{
		public Vector3 localPosition;
		internal readonly List<Transform> children = new List<Transform> ();
		Transform parent;

		public int childCount => children.Count;

		public Transform GetChild (int index)
		{
			return children [index];
		}

		public void SetParent (Transform newParent)
		{
			// The localPosition is kept as it was, whereas Unity's one-argument SetParent keeps
			// the world position and adjusts the local one.
			parent?.children.Remove (this);
			parent = newParent;
			newParent?.children.Add (this);
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity => new Quaternion ();
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		// What the scene registers stands in for the files under Assets/Resources.
		public static void Register (string path, Object asset)
		{
			if (asset is GameObject prefab)
				Scene.Remove (prefab);
			assets [path] = asset;
		}

		public static Object Load (string path, Type type)
		{
			assets.TryGetValue (path, out var asset);
			if (asset is GameObject prefab && type != typeof(GameObject))
				return prefab.components.FirstOrDefault (type.IsInstanceOfType);
			return asset;
		}
	}

	public static class PlayerPrefs
	{
		// One small file of key=value lines, read at every get so a restarted scene sees it.
		public static string path = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");

		static Dictionary<string, int> Read ()
		{
			if (!File.Exists (path))
				return new Dictionary<string, int> ();
			return File.ReadAllLines (path).Select (l => l.Split ('=')).ToDictionary (p => p [0], p => int.Parse (p [1]));
		}

		public static int GetInt (string key, int defaultValue = 0)
		{
			return Read ().TryGetValue (key, out var value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value)
		{
			var values = Read ();
			values [key] = value;
			File.WriteAllLines (path, values.Select (p => p.Key + "=" + p.Value));
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random ();

		public static void InitState (int seed)
		{
			generator = new System.Random (seed);
		}

		// The upper bound is left out.
		public static int Range (int min, int max)
		{
			return generator.Next (min, max);
		}
	}

	public static class Time
	{
		public static float time => (float)Scene.now;

		public static float deltaTime { get; internal set; }
	}

	public static class Application
	{
		public static void OpenURL (string url)
		{
			// Prints the URL instead of opening it as Unity does.
			Console.WriteLine ("open " + url);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A real HTTP GET; HttpClient takes the proxy from http_proxy.
	public sealed class WWW : IDisposable
	{
		readonly HttpClient client = new HttpClient ();
		readonly Task<byte[]> download;

		public WWW (string url)
		{
			download = client.GetByteArrayAsync (url);
		}

		internal bool isDone => download.IsCompleted;

		// Null when the download succeeded.
		public string error => download.IsCompletedSuccessfully ? null : download.Exception?.InnerException.Message ?? "cancelled";

		public void Dispose ()
		{
			client.Dispose ();
		}

		byte[] bytes => download.IsCompletedSuccessfully ? download.Result : Array.Empty<byte> ();

		public string text => Encoding.UTF8.GetString (bytes);

		public Texture2D texture => new Texture2D (bytes);
	}

	public sealed class Texture2D : Object
	{
		public int width, height;

		// Width and height come from the PNG header.
		internal Texture2D (byte[] png)
		{
			if (png.Length >= 24) {
				width = BinaryPrimitives.ReadInt32BigEndian (png.AsSpan (16));
				height = BinaryPrimitives.ReadInt32BigEndian (png.AsSpan (20));
			}
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The rect and pivot are ignored here, whereas Unity uses them to cut and anchor the
			// sprite.
			return new Sprite { texture = texture };
		}
	}

	public sealed class SpriteRenderer : Behaviour
	{
		public Color color = new Color (1, 1, 1, 1);
	}

	public sealed class AudioSource : Behaviour
	{
		public bool loop;
		public AudioClip clip;

		public bool isPlaying { get; private set; }

		public void Play ()
		{
			// isPlaying stays true until Stop, whereas in Unity it also turns false when a
			// non-looping clip ends. PlayOneShot plays nothing.
			isPlaying = true;
		}

		public void Stop ()
		{
			isPlaying = false;
		}

		public void PlayOneShot (AudioClip clip)
		{
		}
	}

	public sealed class AudioClip : Object
	{
	}

	public sealed class Canvas : Behaviour
	{
	}

	// The stand-in's own frame loop: the live objects, Start and Update, and the coroutines.
	public static class Scene
	{
		internal static readonly List<GameObject> live = new List<GameObject> ();
		static readonly List<(IEnumerator routine, double since)> waiting = new List<(IEnumerator, double)> ();
		internal static double now;

		public static bool busy => waiting.Count > 0;

		public static void Clear ()
		{
			live.Clear ();
			waiting.Clear ();
			now = 0;
		}

		internal static void Remove (GameObject gameObject)
		{
			live.Remove (gameObject);
			foreach (var child in gameObject.transform.children)
				Remove (child.gameObject);
		}

		public static void Step (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			now += deltaTime;
			List<MonoBehaviour> scripts;
			while ((scripts = Scripts (s => !s.started)).Count > 0)
				foreach (var script in scripts) {
					// Start is called for disabled scripts too, whereas Unity calls it only once a
					// script is enabled.
					script.started = true;
					Call (script, "Start");
				}
			foreach (var script in Scripts (s => s.enabled))
				Call (script, "Update");
			foreach (var entry in waiting.ToList ())
				if (entry.routine.Current is WaitForSeconds wait ? now - entry.since >= wait.seconds : !(entry.routine.Current is WWW www) || www.isDone) {
					waiting.Remove (entry);
					Resume (entry.routine);
				}
		}

		static List<MonoBehaviour> Scripts (Func<MonoBehaviour, bool> filter)
		{
			return live.ToList ().SelectMany (g => g.components.OfType<MonoBehaviour> ()).Where (filter).ToList ();
		}

		static void Call (MonoBehaviour script, string message)
		{
			try {
				script.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (script, null);
			} catch (TargetInvocationException e) {
				Log (e.InnerException);
			}
		}

		// Runs a coroutine to its next yield; a script that throws is logged and the rest go on.
		internal static void Resume (IEnumerator routine)
		{
			try {
				if (routine.MoveNext ())
					waiting.Add ((routine, now));
			} catch (Exception e) {
				Log (e);
			}
		}

		public static void Log (Exception e)
		{
			Console.Error.WriteLine (e.GetType ().Name + ": " + e.Message);
		}
	}
}
