// Stand-in for the Unity engine: only the members the game's scripts call, behaving as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		public string name { get; set; }

		/// <summary>
		/// This destroys at once in this stub. Unity delays destruction until after the current
		/// Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			if (obj is Component) { go.m_Components.Remove((Component)obj); obj.m_Destroyed = true; return; }
			go.m_Destroyed = true;
			go.m_Components.ForEach(c => c.m_Destroyed = true);
			GameObject.s_All.Remove(go);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			(target as GameObject ?? ((Component)target).gameObject).m_Keep = true;
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool a_null = (object)a == null || a.m_Destroyed, b_null = (object)b == null || b.m_Destroyed;
			return a_null || b_null ? a_null == b_null : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
	}

	public class GameObject : Object
	{
		internal static List<GameObject> s_All = new List<GameObject>();
		internal List<Component> m_Components = new List<Component>();
		internal bool m_Keep;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			s_All.Add(this);
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component
		{
			T component = Activator.CreateInstance<T>();
			component.gameObject = this;
			m_Components.Add(component);
			Host.Call(component, "Awake");
			return component;
		}

		public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }

		public static GameObject Find(string name) { return s_All.FirstOrDefault(g => g.name == name); }

		public void SendMessage(string methodName, object value)
		{
			foreach (Component component in m_Components.ToArray()) Host.Call(component, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
	}

	public class Transform : Component { }

	public class MonoBehaviour : Component { internal bool m_Started; }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public static class Debug
	{
		public static void Log(object message) { Host.Log(message.ToString()); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch { public TouchPhase phase; }

	public static class Input
	{
		internal static Touch? s_Touch;
		public static int touchCount { get { return s_Touch == null ? 0 : 1; } }
		public static Touch GetTouch(int index) { return s_Touch.Value; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	public class Material : Object { }

	public static class Time
	{
		/// <summary>
		/// deltaTime is fixed at 1/30 and settable here. In Unity it is measured each frame and
		/// read-only.
		/// </summary>
		public static float deltaTime { get; set; } = 1f / 30f;
	}

	public static class Application
	{
		public static string persistentDataPath { get; set; } = ".";
		// The package of the store that installed the app; the host sets it.
		public static string installerName { get; set; } = "";
		public static string loadedLevelName { get; internal set; } = "";
		internal static string s_NextLevel;

		// Like Unity, the level is loaded at the end of the current frame.
		public static void LoadLevel(string name) { s_NextLevel = name; }
	}

	// Kept on disk under persistentDataPath, as the engine keeps it.
	public static class PlayerPrefs
	{
		private static string s_Path;
		private static Dictionary<string, string> s_Data;

		private static Dictionary<string, string> Data
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (path != s_Path)
				{
					s_Path = path;
					s_Data = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return s_Data;
			}
		}

		public static string GetString(string key) { string value; return Data.TryGetValue(key, out value) ? value : ""; }

		/// <summary>
		/// Every set writes the file here. Unity writes PlayerPrefs to disk only on
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetString(string key, string value)
		{
			Data[key] = value ?? "";
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Data));
		}

		public static int GetInt(string key, int defaultValue) { int value; return int.TryParse(GetString(key), out value) ? value : defaultValue; }

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
	}

	public class AudioClip : Object
	{
		// A blank clip of the given length, as AudioClip.Create makes it.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { name = name }; }
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
