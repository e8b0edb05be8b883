// Stand-in for the game engine (UnityEngine): time, input, screen, camera, sound, effects, settings, prefs and logging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum LightShadows { None, Hard, Soft }
	public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

	public static class Time
	{
		internal static double now;
		public static float deltaTime;
		public static int frameCount;
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	// One pointer, set by the host; a press or release counts in the frame it happens.
	public static class Input
	{
		internal static Vector3 pointer;
		internal static bool held, was_held, was_down, was_up;
		public static Vector3 mousePosition { get { return pointer; } }
		/// <summary>
		/// Only button 0 ever reports a press or a release in this stub, whereas Unity also reports
		/// buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && was_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && was_up; }
		/// <summary>
		/// touches is always empty here, so GetTouch throws for any index, whereas Unity lists the
		/// fingers on the screen.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is a fixed 1080 by 1920 unless the host assigns these fields, whereas in
		/// Unity they report the real display.
		/// </summary>
		public static int width = 1080, height = 1920, sleepTimeout;
	}

	public class Camera : Component
	{
		public float fieldOfView = 60f;
		public float aspect { get { return Screen.width / (float) Screen.height; } }
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		float tan { get { return Mathf.Sin(fieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(fieldOfView * Mathf.Deg2Rad / 2); } }
		// Perspective projection from the camera's transform and vertical field of view.
		public Ray ScreenPointToRay(Vector3 point)
		{
			// The ray starts at the camera's own position here, whereas Unity starts it on the
			// near clip plane.
			Vector3 local = new Vector3((2 * point.x / Screen.width - 1) * tan * aspect, (2 * point.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
			return new Vector3((local.x / (local.z * tan * aspect) + 1) * Screen.width / 2, (local.y / (local.z * tan) + 1) * Screen.height / 2, local.z);
		}
	}

	public class AudioClip : Object {}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying { get; private set; }
		double played;
		// Seconds since the last Play: a clip here has no length, so the position never wraps.
		public float time { get { return (float) (Time.now - played); } }
		public void Play() { isPlaying = true; played = Time.now; }
		/// <summary>
		/// Pause only clears isPlaying here, so time keeps growing while paused, whereas Unity
		/// holds the playback position still.
		/// </summary>
		public void Pause() { isPlaying = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = new Color(1, 1, 1);
		public float emissionRate = 10f;
		public int emitted;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Emit only adds to the count here, whereas Unity makes that many particles.
		/// </summary>
		public void Emit(int count) { emitted += count; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetColor(string property, Color color) { colors[property] = color; }
		public Color GetColor(string property) { Color c; colors.TryGetValue(property, out c); return c; }
		public void SetFloat(string property, float value) { floats[property] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Light : Component
	{
		public LightShadows shadows;
	}

	public class GUIText : Component
	{
		public string text = "";
	}

	public static class QualitySettings
	{
		public static int antiAliasing;
		public static AnisotropicFiltering anisotropicFiltering;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		internal static void LogError(object message) { Console.WriteLine("Error: " + message); }
		internal static void LogException(Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim()); }
		/// <summary>
		/// Both draw nothing here, whereas Unity shows the lines in the editor's Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 direction, Color color = default(Color)) {}
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color)) {}
	}

	public static class Application
	{
		/// <summary>
		/// This only records the URL here, whereas Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Record("OpenURL " + url); }

		// There is no renderer: the screenshot is a blank black PNG of the screen's size times the factor.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int w = Screen.width * superSize, h = Screen.height * superSize;
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
				for (int y = 0; y < h; y++) z.Write(new byte[w + 1], 0, w + 1);
			using (FileStream f = File.Create(filename))
			{
				f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				Big((uint) w).CopyTo(header, 0);
				Big((uint) h).CopyTo(header, 4);
				header[8] = 8;
				Chunk(f, "IHDR", header);
				Chunk(f, "IDAT", pixels.ToArray());
				Chunk(f, "IEND", new byte[0]);
			}
			Debug.Log("Screenshot saved to " + filename + " (" + w + "x" + h + ")");
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] body = new byte[data.Length + 4];
			for (int i = 0; i < 4; i++) body[i] = (byte) type[i];
			data.CopyTo(body, 4);
			uint crc = 0xffffffff;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ crc >> 1 : crc >> 1;
			}
			crc ^= 0xffffffff;
			s.Write(Big((uint) data.Length), 0, 4);
			s.Write(body, 0, body.Length);
			s.Write(Big(crc), 0, 4);
		}

		static byte[] Big(uint v) { return new[] { (byte) (v >> 24), (byte) (v >> 16), (byte) (v >> 8), (byte) v }; }
	}

	// Kept in the file named by the PLAYERPREFS environment variable (default playerprefs.txt), written by Save.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string path { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; } }

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] part = line.Split('\t');
				if (part.Length < 3) continue;
				values[part[0]] = part[1] == "f" ? float.Parse(part[2], CultureInfo.InvariantCulture) : part[1] == "i" ? int.Parse(part[2]) : (object) part[2];
			}
		}

		/// <summary>
		/// Values reach the file only through Save here, whereas Unity also writes them when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> v in values)
				lines.Add(v.Key + "\t" + (v.Value is float ? "f" : v.Value is int ? "i" : "s") + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture));
			File.WriteAllLines(path, lines);
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float) v : defaultValue; }
		public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int) v : 0; }
		public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string) v : ""; }
	}

	public static class Social
	{
		public static ISocialPlatform Active { get; set; }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
	}

	// The engine's own platform, active until another is activated: it records nothing and answers false.
	public class Local : ISocialPlatform
	{
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
	}
}
