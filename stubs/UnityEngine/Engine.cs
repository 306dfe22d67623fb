// Stand-in for the engine: the frame loop, scenes, time, input, player prefs and the log,
// with the host's part (Engine) that the start program and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal class Invocation { public MonoBehaviour Owner; public string Method; public float At; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(string Name, Action Build)> scenes = new List<(string, Action)>();
		static readonly List<(Object Target, float At)> pendingDestroy = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<Renderer, bool> seen = new Dictionary<Renderer, bool>();
		internal static readonly List<Coroutine> Routines = new List<Coroutine>();
		internal static readonly List<Invocation> Invokes = new List<Invocation>();
		internal static int Suspend;
		static int? pendingLevel;

		/// <summary>Every line written through Debug.</summary>
		public static readonly List<string> Log = new List<string>();
		/// <summary>Every sound started, by source and clip, until the host clears it.</summary>
		public static readonly List<(AudioSource Source, AudioClip Clip)> Sounds = new List<(AudioSource, AudioClip)>();
		/// <summary>Objects made while this is set are prefabs: assets outside every scene.</summary>
		public static bool MakingPrefab;
		public static int Frames { get; private set; }

		static Engine() => ThreadPool.SetMinThreads(8, 8);

		public static void AddScene(string name, Action build) { scenes.RemoveAll(s => s.Name == name); scenes.Add((name, build)); }

		/// <summary>Makes a prefab: everything the builder creates is an asset, never updated nor found.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			bool was = MakingPrefab;
			MakingPrefab = true;
			try { return build(); }
			finally { MakingPrefab = was; }
		}

		/// <summary>Loads a scene at once (the host's first load); scripts use Application.LoadLevel.</summary>
		public static void LoadScene(int index)
		{
			foreach (GameObject g in objects.Where(g => !g.transform.root.gameObject.keep).ToList()) DestroyNow(g);
			Time.levelStart = Time.time;
			Application.loadedLevel = index;
			Suspend++;
			try { scenes[index].Build(); }
			finally { Suspend--; }
			foreach (GameObject g in objects.Where(g => g.transform.parent is null).ToList())
				if (g.activeInHierarchy) AwakeTree(g);
		}
		public static void LoadScene(string name) => LoadScene(scenes.FindIndex(s => s.Name == name));

		internal static void Register(GameObject g) { if (!g.asset) objects.Add(g); }
		internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed);
		/// <summary>Every object in the scene, active or not, in the order made.</summary>
		public static IEnumerable<GameObject> Objects => Live();

		internal static void AwakeTree(GameObject root)
		{
			if (Suspend > 0 || root.asset) return;
			foreach (GameObject g in root.Tree(false).ToList())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
					if (!b.awoken && !b.destroyed && g.activeInHierarchy)
					{
						b.awoken = true;
						Cloner.FillDefaults(b, 0);
						CallMaybeRoutine(b, "Awake");
					}
		}

		static void CallMaybeRoutine(MonoBehaviour b, string method)
		{
			if (Call(b, method, false, null) is IEnumerator e) StartRoutine(b, e, method);
		}

		internal static MethodInfo[] Methods(Type type, string name)
		{
			if (!methodCache.TryGetValue((type, name), out MethodInfo[] found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				methodCache[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		internal static bool HasMethod(object target, string name) => Methods(target.GetType(), name).Length > 0;

		/// <summary>Calls a method by name, with the argument when one is given and the method takes it.</summary>
		internal static object Call(object target, string name, bool hasArg, object arg)
		{
			MethodInfo[] ms = Methods(target.GetType(), name);
			MethodInfo m = (hasArg ? ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg))) : null)
				?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 1);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { hasArg ? arg : null };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return null; }
		}

		/// <summary>Sends a message to every behaviour on the object; IEnumerator methods start as coroutines.</summary>
		internal static bool Send(GameObject g, string name, bool hasArg, object arg)
		{
			bool any = false;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
			{
				if (b.destroyed || !HasMethod(b, name)) continue;
				any = true;
				if (Call(b, name, hasArg, arg) is IEnumerator e) StartRoutine(b, e, name);
			}
			return any;
		}

		/// <summary>Sends an engine message to every active object.</summary>
		internal static void Broadcast(string name, object arg = null)
		{
			foreach (GameObject g in Live().Where(g => g.activeInHierarchy).ToList()) Send(g, name, arg != null, arg);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator body, string name)
		{
			var r = new Coroutine { Owner = owner, Body = body, Name = name };
			Routines.Add(r);
			Step(r);
			return r;
		}

		static void Step(Coroutine r)
		{
			r.SteppedFrame = Frames;
			bool more;
			try { more = r.Body.MoveNext(); }
			catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
			if (!more) { r.Done = true; return; }
			r.Wait = r.Body.Current;
			if (r.Wait is WaitForSeconds w) r.ResumeAt = Time.time + w.Seconds;
		}

		static void StepRoutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine r in Routines.ToList())
			{
				if (r.Done) continue;
				if (!r.Owner || !r.Owner.gameObject.activeInHierarchy) { r.Done = true; continue; }
				if (ready(r)) Step(r);
			}
			Routines.RemoveAll(r => r.Done);
		}

		internal static void StopRoutinesOfInactive() { foreach (Coroutine r in Routines) if (!r.Owner || !r.Owner.gameObject.activeInHierarchy) r.Done = true; }

		internal static void DestroyLater(Object o, float t) => pendingDestroy.Add((o, Time.time + t));

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) DestroyNow(c);
				g.transform.SetParent(null, false);
				objects.Remove(g);
			}
			else if (o is Component c)
			{
				c.gameObject.components.Remove(c);
				if (c is MonoBehaviour b) Invokes.RemoveAll(i => i.Owner == b);
			}
			o.destroyed = true;
		}

		/// <summary>Runs one frame of fixedDeltaTime simulated seconds.</summary>
		public static void Frame()
		{
			Frames++;
			// Each frame moves time forward by exactly fixedDeltaTime, deltaTime equals it, and
			// FixedUpdate runs once per frame below. In Unity, deltaTime is the measured frame
			// time and FixedUpdate may run zero or several times in one frame.
			Time.time += Time.fixedDeltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			Network.Deliver();
			List<MonoBehaviour> all = Behaviours();
			foreach (MonoBehaviour b in all)
				if (b.awoken && !b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; CallMaybeRoutine(b, "Start"); }
			Each(all, "FixedUpdate");
			Physics.Step();
			StepRoutines(r => r.Wait is WaitForFixedUpdate && r.SteppedFrame < Frames);
			Each(all, "Update");
			foreach (Component c in Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList()) if (!c.destroyed) c.EngineTick();
			StepRoutines(r => r.SteppedFrame < Frames && (r.Wait == null || (r.Wait is WaitForSeconds && Time.time >= r.ResumeAt - 1e-4f)
				|| (r.Wait is Coroutine inner && inner.Done) || !(r.Wait is YieldInstruction || r.Wait is Coroutine)));
			foreach (Invocation i in Invokes.Where(i => i.At <= Time.time + 1e-4f).ToList())
			{
				Invokes.Remove(i);
				if (i.Owner) Call(i.Owner, i.Method, false, null);
			}
			Each(all, "LateUpdate");
			Each(all, "OnGUI");
			UpdateVisibility();
			StepRoutines(r => r.Wait is WaitForEndOfFrame);
			foreach (var d in pendingDestroy.Where(d => d.At <= Time.time + 1e-4f).ToList()) { pendingDestroy.Remove(d); DestroyNow(d.Target); }
			if (pendingLevel is int level) { pendingLevel = null; LoadScene(level); }
			Input.EndFrame();
			// A frame lasts long enough for queued worker items, which coroutines wait on, to start.
			for (int i = 0; i < 200 && ThreadPool.PendingWorkItemCount > 0; i++) Thread.Sleep(1);
		}

		static List<MonoBehaviour> Behaviours() => Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		static void Each(List<MonoBehaviour> all, string method)
		{
			foreach (MonoBehaviour b in all)
				if (b.started && !b.destroyed && b.isActiveAndEnabled && HasMethod(b, method)) Call(b, method, false, null);
		}

		static void UpdateVisibility()
		{
			foreach (Renderer r in Live().SelectMany(g => g.components.OfType<Renderer>()).ToList())
			{
				// A renderer counts as visible whenever it is enabled and its object is active,
				// with no camera check. Unity sends OnBecameVisible and OnBecameInvisible only
				// when a camera starts or stops seeing the renderer.
				bool visible = r.enabled && r.gameObject.activeInHierarchy;
				seen.TryGetValue(r, out bool was);
				if (visible == was) continue;
				seen[r] = visible;
				Send(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible", false, null);
			}
			foreach (Renderer r in seen.Keys.Where(r => r.destroyed).ToList()) seen.Remove(r);
		}

		internal static void RequestLevel(int index) { if (index >= 0 && index < scenes.Count) pendingLevel = index; else Debug.LogError("Level " + index + " is not in the build"); }
		internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Name == name);
		internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].Name : "";

		/// <summary>Runs frames for the given simulated seconds.</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / Time.fixedDeltaTime);
			for (int i = 0; i < n; i++) Frame();
		}

		/// <summary>Runs frames until the condition holds or the time runs out; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0; t < maxSeconds; t += Time.fixedDeltaTime)
			{
				if (condition()) return true;
				Frame();
			}
			return condition();
		}

		public static void Press(KeyCode key) => Input.Press(key);
		public static void Release(KeyCode key) => Input.Release(key);
		/// <summary>Presses a key for one frame.</summary>
		public static void Tap(KeyCode key) { Input.Press(key); Frame(); Input.Release(key); }
		/// <summary>Moves the mouse: the Mouse X and Y axes for the next frame, and the pointer on the screen.</summary>
		public static void MoveMouse(float dx, float dy)
		{
			Input.mouseDelta = new Vector2(dx, dy);
			Vector3 p = Input.mousePosition;
			Input.mousePosition = new Vector3(Mathf.Clamp(p.x + dx, 0, Screen.width), Mathf.Clamp(p.y + dy, 0, Screen.height), 0);
		}
		/// <summary>Where the host dragged GUI sliders to; HorizontalSlider returns it once.</summary>
		public static float? SliderValue { get => GUI.dragged; set => GUI.dragged = value; }

		/// <summary>Clears every object, timer, preference, input and network state, and Virtual's statics through the given reset.</summary>
		public static void Reset()
		{
			for (int i = 0; i < 1000 && ThreadPool.PendingWorkItemCount > 0; i++) Thread.Sleep(1);
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			objects.Clear(); pendingDestroy.Clear(); Routines.Clear(); Invokes.Clear(); seen.Clear(); Log.Clear(); Sounds.Clear();
			pendingLevel = null; Suspend = 0; Frames = 0; MakingPrefab = false;
			Time.time = 0; Time.levelStart = 0;
			Random.InitState(0);
			PlayerPrefs.DeleteAll();
			Input.Reset();
			Network.ResetAll();
			Physics.Reset();
			GUI.dragged = null;
			Shader.globals.Clear();
		}
	}

	public static class Time
	{
		internal static float levelStart;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeSinceLevelLoad => time - levelStart;
	}

	public static class Application
	{
		static string data, persistent;
		public static string loadedLevelName => Engine.SceneName(loadedLevel);
		/// <summary>
		/// Until the host's first LoadScene no scene counts as loaded, so loadedLevel reads -1 and
		/// loadedLevelName reads an empty string.
		/// </summary>
		public static int loadedLevel { get; internal set; } = -1;
		/// <summary>
		/// dataPath and persistentDataPath default to folders under the current directory, which
		/// are created on first read, and both can be assigned. In Unity both are read-only and
		/// point to the player's own locations.
		/// </summary>
		public static string dataPath { get => Folder(ref data, "Data"); set => data = value; }
		public static string persistentDataPath { get => Folder(ref persistent, "PersistentData"); set => persistent = value; }
		static string Folder(ref string path, string name)
		{
			path ??= Path.Combine(Directory.GetCurrentDirectory(), name);
			Directory.CreateDirectory(path);
			return path;
		}
		public static void LoadLevel(int index) => Engine.RequestLevel(index);
		public static void LoadLevel(string name) => Engine.RequestLevel(Engine.SceneIndex(name));
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Preferences live only in this in-memory dictionary, so they are lost when the process
		/// ends and are cleared by Engine.Reset. Unity keeps them on disk across sessions.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
		public static int GetInt(string key) => values.TryGetValue(key, out object v) && v is int i ? i : 0;
		public static float GetFloat(string key) => values.TryGetValue(key, out object v) && v is float f ? f : 0f;
		public static void SetString(string key, string value) => values[key] = value;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}

	public static class Debug
	{
		/// <summary>Keeps every line in Engine.Log and writes it to the console.</summary>
		static void Write(string kind, object message)
		{
			string line = kind + message;
			lock (Engine.Log)
			{
				Engine.Log.Add(line);
				Console.WriteLine(line);
			}
		}
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size stays at 640 by 480 unless it is assigned. In Unity these values report
		/// the real window and cannot be set.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 480;
	}
}
