// A stand-in for the Unity engine, not the engine: the frame loop that the engine runs (driven
// here by the host: the example or the tests), input, time, screen and application settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
		static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		public static int frameCount { get; private set; }

		// an empty scene, with the screen and settings that the engine starts with
		public static void Reset() {
			objects.Clear(); coroutines.Clear(); started.Clear(); touching.Clear();
			frameCount = 0;
			Input.Reset();
			GUI.skin = null;
			Screen.SetResolution(1024, 768, false);
			Screen.showCursor = true;
			QualitySettings.SetQualityLevel(0);
			RenderSettings.fogDensity = 0;
			LightmapSettings.lightmaps = new LightmapData[0];
			AssetBundle.loaded = 0;
			Application.hasQuit = false;
		}

		public static void Frame() {
			Input.BeginFrame();
			GUI.labels.Clear();
			foreach (var script in Active<MonoBehaviour>()) {
				if (started.Add(script)) Send(script, "Start");
			}
			// FixedUpdate runs exactly once a frame in this stub, unlike Unity, where the number
			// of fixed steps in a frame depends on how much time has passed.
			SendAll("FixedUpdate");
			Triggers();
			SendAll("Update");
			foreach (var routine in coroutines.ToList()) {
				if (!Logged(routine.MoveNext)) coroutines.Remove(routine);
			}
			SendAll("OnGUI");
			frameCount++;
		}

		internal static List<T> Active<T>() where T : Component =>
			objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>())
				.Where(c => !(c is Behaviour b) || b.enabled).ToList();

		// runs to the first yield, then once a frame after Update
		internal static void StartCoroutine(IEnumerator routine) {
			if (Logged(routine.MoveNext)) coroutines.Add(routine);
		}

		static void SendAll(string message) {
			foreach (var script in Active<MonoBehaviour>()) Send(script, message);
		}

		static void Send(MonoBehaviour script, string message, params object[] args) {
			if (!(started.Contains(script) && script.enabled && script.gameObject.activeInHierarchy)) return;
			if (message == "OnGUI") GUI.skin = null;
			var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) Logged(() => method.Invoke(script, args) == null);
		}

		static void Triggers() {
			var colliders = Active<Collider>();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var trigger in colliders.Where(c => c.isTrigger)) {
				foreach (var other in colliders) {
					if (other.gameObject != trigger.gameObject && trigger.Overlaps(other)) now.Add((trigger, other));
				}
			}
			foreach (var (trigger, other) in now.Except(touching)) SendTo(trigger, "OnTriggerEnter", other);
			foreach (var (trigger, other) in touching.Except(now)) SendTo(trigger, "OnTriggerExit", other);
			touching = now;
		}

		static void SendTo(Collider trigger, string message, Collider other) {
			// Only the trigger's object gets OnTriggerEnter and OnTriggerExit in this stub, unlike
			// Unity, which also sends them to the other collider's object.
			foreach (var script in trigger.gameObject.components.OfType<MonoBehaviour>()) Send(script, message, other);
		}

		// an exception is printed, as the engine logs it, and the frame goes on
		static bool Logged(Func<bool> step) {
			try {
				return step();
			} catch (Exception e) {
				if (e is TargetInvocationException) e = e.InnerException;
				Console.WriteLine(e.GetType().Name + ": " + e.Message);
				return false;
			}
		}
	}

	public enum KeyCode { Space, Escape, A, D, W, S, LeftShift }

	public static class Input {
		static Vector3 pointer, delta;
		static bool held, wasHeld, pressed, released;
		static float wheel, wheelNow;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		// pixels from the bottom left
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && pressed;
		public static bool GetMouseButtonUp(int button) => button == 0 && released;
		/// <summary>
		/// Only button 0 is modelled: other buttons are never down in this stub, unlike Unity,
		/// which also reads the right and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && wasHeld;
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		// the mouse axes are a tenth of the pixels moved since the last frame, as the engine's default input settings give
		public static float GetAxis(string axisName) =>
			axisName == "Mouse X" ? delta.x * 0.1f : axisName == "Mouse Y" ? delta.y * 0.1f : axisName == "Mouse ScrollWheel" ? wheelNow : 0;

		// the host's part: what the user does, seen from the next frame on
		public static void SetPointer(float x, float y) { pointer = new Vector3(x, y, 0); }
		public static void SetButton(bool down) { held = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		public static void Scroll(float amount) { wheel += amount; }

		internal static void BeginFrame() {
			delta = pointer - mousePosition;
			mousePosition = pointer;
			pressed = held && !wasHeld;
			released = !held && wasHeld;
			wasHeld = held;
			wheelNow = wheel;
			wheel = 0;
		}

		internal static void Reset() {
			pointer = delta = mousePosition = Vector3.zero;
			held = wasHeld = pressed = released = false;
			wheel = wheelNow = 0;
			keys.Clear();
		}
	}

	public static class Time {
		/// <summary>
		/// A fixed 0.02 every frame in this stub, unlike Unity, where deltaTime is the measured
		/// time of the last frame.
		/// </summary>
		public const float deltaTime = 0.02f;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class Application {
		// read by the host, which ends then
		public static bool hasQuit { get; internal set; }
		public static void Quit() { hasQuit = true; }
	}

	public struct Resolution {
		public int width, height;
	}

	public static class Screen {
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen { get; private set; }
		public static Resolution[] resolutions { get; } = { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1920, height = 1080 } };
		public static bool showCursor;

		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings {
		static int level;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) { level = index; }
	}

	public static class RenderSettings {
		public static float fogDensity;
	}
}
