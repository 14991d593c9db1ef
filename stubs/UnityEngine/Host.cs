// Stand-in for Unity's player: the player loop, scene table, asset registry and message dispatch that the host (play/, tests) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 0.02f;

		public class Scene
		{
			public string name;
			public Action build;
			public Scene(string name, Action build) { this.name = name; this.build = build; }
		}

		/// <summary>The build's scene list, index = Application.loadedLevel.</summary>
		public static readonly List<Scene> Scenes = new List<Scene>();
		/// <summary>Everything Debug printed, and every exception a script threw (Unity logs them and goes on).</summary>
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Exceptions = new List<string>();
		/// <summary>Print log lines to standard output (play does; tests may turn it off).</summary>
		public static bool Echo = true;
		public static bool QuitRequested { get; private set; }

		static readonly Dictionary<string, Func<Object>> assetBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static List<GameObject> building;
		static int pendingLevel = -1;
		static float fixedAccumulator;
		internal static bool BuildingAsset;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time, repeat;
		}

		// ---------------------------------------------------------------- registry

		public static void RegisterAsset(string path, Func<Object> build) { assetBuilders[path] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { assetBuilders[path] = () => build(); }

		internal static Object LoadAsset(string path)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset)) return asset;
			Func<Object> build;
			if (!assetBuilders.TryGetValue(path, out build)) return null;
			bool was = BuildingAsset;
			BuildingAsset = true;
			List<GameObject> outer = building;
			building = new List<GameObject>();
			try
			{
				asset = build();
				FillPlaceholders(building);
			}
			finally { BuildingAsset = was; building = outer; }
			assets[path] = asset;
			return asset;
		}

		internal static void Register(GameObject go)
		{
			if (building != null) building.Add(go);
			if (!go.isAsset) objects.Add(go);
		}

		internal static List<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed).ToList(); }

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			Type t;
			if (typeCache.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1))
			{
				t = a.GetType(name, false);
				if (t != null) break;
			}
			if (t != null) typeCache[name] = t;
			return t;
		}

		// ---------------------------------------------------------------- components and lifecycle

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform) && go.transform != null) return go.transform;
			if (type.IsAbstract)
			{
				Debug.LogError("Cannot add component of abstract type " + type.Name);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			Serializer.Init(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return c;
			behaviours.Add(mb);
			if (!go.isAsset && building == null && go.activeInHierarchy) Wake(mb);
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabledFlag && !mb.destroyed && mb.go.activeInHierarchy) Enable(mb);
		}

		static void Enable(MonoBehaviour mb)
		{
			Call(mb, "OnEnable");
			if (!mb.started && !mb.startQueued)
			{
				mb.startQueued = true;
				startQueue.Add(mb);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset || building != null) return;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed) continue;
				if (nowActive) Wake(mb);
				else if (mb.awoken)
				{
					if (mb.enabledFlag) Call(mb, "OnDisable");
					StopCoroutines(mb, null);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.go == null || mb.go.isAsset || building != null || !mb.awoken || !mb.go.activeInHierarchy) return;
			if (mb.enabledFlag) Enable(mb);
			else Call(mb, "OnDisable");
		}

		static void RunStarts()
		{
			for (int i = 0; i < startQueue.Count; i++)
			{
				MonoBehaviour mb = startQueue[i];
				if (mb.destroyed || mb.started) { startQueue.RemoveAt(i--); continue; }
				if (!mb.enabledFlag || !mb.go.activeInHierarchy) continue;
				mb.started = true;
				startQueue.RemoveAt(i--);
				Call(mb, "Start");
			}
		}

		// ---------------------------------------------------------------- destroy

		internal static void ScheduleDestroy(Object obj, float time) { destroys.Add(new KeyValuePair<Object, float>(obj, time)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<Transform> subtree = go.transform.Subtree().ToList();
				foreach (Transform t in subtree)
				{
					bool active = t.gameObject.activeInHierarchy;
					foreach (MonoBehaviour mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
						if (mb.awoken && mb.enabledFlag && active && !mb.destroyed) Call(mb, "OnDisable");
				}
				foreach (Transform t in subtree)
					foreach (Component c in t.gameObject.components.ToList()) RemoveComponent(c, false);
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				foreach (Transform t in subtree)
				{
					t.gameObject.destroyed = true;
					t.destroyed = true;
					objects.Remove(t.gameObject);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				// A Transform is ignored without a message; Unity also refuses to destroy a
				// Transform, but it logs an error.
				if (comp is Transform) return;
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.awoken && mb.enabledFlag && mb.go.activeInHierarchy) Call(mb, "OnDisable");
				RemoveComponent(comp, true);
				return;
			}
			obj.destroyed = true;
		}

		static void RemoveComponent(Component c, bool detach)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.awoken) Call(mb, "OnDestroy");
				StopCoroutines(mb, null);
				invokes.RemoveAll(e => e.owner == mb);
				behaviours.Remove(mb);
			}
			if (c is Transform) return;
			c.destroyed = true;
			if (detach) c.go.components.Remove(c);
		}

		// ---------------------------------------------------------------- scenes

		internal static void RequestLoad(int index)
		{
			if (index < 0 || index >= Scenes.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it is not in the build settings!");
				return;
			}
			pendingLevel = index;
		}

		/// <summary>Loads scene 0, as the player does at start-up (no OnLevelWasLoaded for the first scene).</summary>
		public static void Start() { LoadNow(0, false); }

		/// <summary>Performs a requested Application.LoadLevel now instead of at the end of the frame.</summary>
		public static void FlushLoad()
		{
			if (pendingLevel < 0) return;
			int level = pendingLevel;
			pendingLevel = -1;
			LoadNow(level, true);
		}

		static void LoadNow(int index, bool sendLoaded)
		{
			foreach (GameObject go in objects.Where(g => !g.destroyed && g.transform.parentT == null && !g.transform.root.gameObject.dontDestroy).ToList())
				DestroyNow(go);
			destroys.RemoveAll(d => d.Key.destroyed);
			Application.loadedLevelIndex = index;
			Application.loadedLevelNameValue = Scenes[index].name;
			Time.levelLoadTime = Time.time;
			Print("(scene " + index + ": " + Scenes[index].name + ")");
			Build(Scenes[index].build);
			if (!sendLoaded) return;
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnLevelWasLoaded", index);
		}

		/// <summary>Builds objects as a scene is loaded: Awake and OnEnable run once all of them exist.</summary>
		public static void Build(Action build)
		{
			List<GameObject> created = new List<GameObject>();
			building = created;
			try
			{
				build();
				FillPlaceholders(created);
			}
			finally { building = null; }
			foreach (GameObject go in created)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
					if (!mb.destroyed) Wake(mb);
			}
		}

		// Null serialized references of the game's components get a blank object named after the field,
		// as the missing scene or prefab would have supplied.
		static void FillPlaceholders(List<GameObject> created)
		{
			foreach (GameObject go in created.ToList())
				foreach (Component c in go.components.ToList())
					if (IsGameType(c.GetType())) FillObject(c, go, 0);
		}

		static bool IsGameType(Type t) { return t.Assembly != typeof(Host).Assembly && t.Assembly.GetName().Name == "Assembly-CSharp"; }

		static void FillObject(object target, GameObject owner, int depth)
		{
			if (depth > 6) return;
			foreach (FieldInfo f in Serializer.Fields(target.GetType()))
			{
				if (f.IsDefined(typeof(HideInInspector), true)) continue;
				Type ft = f.FieldType;
				object v = f.GetValue(target);
				if (typeof(Object).IsAssignableFrom(ft))
				{
					// Unity leaves such a reference null, so a script's null check on it finds a
					// blank object here instead.
					if (!IsGameType(ft) && (v == null || ((Object)v).destroyed))
					{
						Object p = MakePlaceholder(ft, f.Name, owner);
						if (p != null) f.SetValue(target, p);
					}
				}
				else if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()) && !IsGameType(ft.GetElementType()) && v != null)
				{
					Array a = (Array)v;
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(MakePlaceholder(ft.GetElementType(), f.Name + i, owner), i);
				}
				else if (v != null && Serializer.IsSerializableClass(ft))
					FillObject(v, owner, depth + 1);
			}
		}

		static Object MakePlaceholder(Type t, string name, GameObject owner)
		{
			Type concrete = Concrete(t);
			if (concrete == null) return null;
			if (concrete == typeof(GameObject) || typeof(Component).IsAssignableFrom(concrete))
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(owner.transform, false);
				if (concrete == typeof(GameObject)) return go;
				return concrete == typeof(Transform) ? go.transform : go.AddComponent(concrete);
			}
			Object o = (Object)Activator.CreateInstance(concrete, true);
			o.name = name;
			return o;
		}

		static Type Concrete(Type t)
		{
			if (!t.IsAbstract) return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null || t == typeof(GameObject) ? t : null;
			if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
			return typeof(Host).Assembly.GetTypes().Where(x => t.IsAssignableFrom(x) && !x.IsAbstract).OrderBy(x => x.Name).FirstOrDefault();
		}

		// ---------------------------------------------------------------- instantiate

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (src == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serializer.CopyFields(original, copy, new Dictionary<Object, Object>(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> created = new List<GameObject>();
			List<GameObject> outer = building;
			building = created;
			try
			{
				foreach (Transform t in src.transform.Subtree())
				{
					GameObject ng = new GameObject(t == src.transform ? src.name + "(Clone)" : t.name);
					ng.tag = t.gameObject.tag;
					ng.layer = t.gameObject.layer;
					ng.activeSelfFlag = t.gameObject.activeSelfFlag;
					map[t.gameObject] = ng;
					map[t] = ng.transform;
					if (t != src.transform) ng.transform.SetParent((Transform)map[t.parentT], false);
					ng.transform.localPos = t == src.transform ? t.position : t.localPos;
					ng.transform.localRot = t == src.transform ? t.rotation : t.localRot;
					ng.transform.localScl = t == src.transform ? t.lossyScale : t.localScl;
				}
				foreach (Transform t in src.transform.Subtree())
					foreach (Component c in t.gameObject.components)
						if (!(c is Transform) && !c.destroyed) map[c] = AddComponent((GameObject)map[t.gameObject], c.GetType());
				foreach (KeyValuePair<Object, Object> kv in map.ToList())
					if (kv.Key is Component && !(kv.Key is Transform)) Serializer.CopyFields(kv.Key, kv.Value, map, !IsGameType(kv.Key.GetType()));
			}
			finally { building = outer; }
			if (outer != null) outer.AddRange(created);
			GameObject root = (GameObject)map[src];
			if (pos.HasValue) root.transform.localPos = pos.Value;
			if (rot.HasValue) root.transform.localRot = rot.Value;
			if (outer == null && !root.isAsset)
				foreach (GameObject go in created)
				{
					if (go.destroyed || !go.activeInHierarchy) continue;
					foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
						if (!mb.destroyed) Wake(mb);
				}
			return map[original];
		}

		// ---------------------------------------------------------------- messages

		static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			string key = type.AssemblyQualifiedName + ":" + name;
			MethodInfo[] found;
			if (methodCache.TryGetValue(key, out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			methodCache[key] = found = list.ToArray();
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount, object arg)
		{
			MethodInfo[] ms = Methods(type, name);
			if (argCount == 1)
			{
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
				foreach (MethodInfo m in ms)
					if (m.GetParameters().Length == 1 && arg is IConvertible && ps0(m).IsPrimitive) return m;
			}
			return ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? (argCount == 1 ? null : ms.FirstOrDefault());
		}
		static Type ps0(MethodInfo m) { return m.GetParameters()[0].ParameterType; }

		/// <summary>Calls a Unity message on a behaviour if it has one; IEnumerator messages run as coroutines.</summary>
		internal static bool Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, args.Length, args.Length > 0 ? args[0] : null);
			if (m == null) return false;
			if (m.GetParameters().Length != args.Length)
			{
				if (m.GetParameters().Length > args.Length) return false;
				args = new object[0];
			}
			object r = Invoke(mb, m, args);
			IEnumerator e = r as IEnumerator;
			if (e != null && !mb.destroyed) StartCoroutine(mb, e, name);
			return true;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && args[0] != null && !ps[0].ParameterType.IsInstanceOfType(args[0]))
					args = new object[] { Convert.ChangeType(args[0], ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
				return m.Invoke(target, args);
			}
			catch (Exception ex)
			{
				LogException(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
				return null;
			}
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			bool received = false;
			foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.destroyed) continue;
				if (hasValue ? Call(mb, name, value) : Call(mb, name)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		public static void LogException(Exception ex)
		{
			// At most three stack lines are kept, and lines that start with "at System." or "at
			// InvokeStub_" are dropped; Unity's log keeps the full trace.
			string[] stack = (ex.StackTrace ?? "").Split('\n').Select(s => s.Trim())
				.Where(s => s.Length > 0 && !s.StartsWith("at System.") && !s.StartsWith("at InvokeStub_")).Take(3).ToArray();
			string text = ex.GetType().Name + ": " + ex.Message + "\n  " + string.Join("\n  ", stack);
			Exceptions.Add(text);
			Print(text);
		}

		public static void Print(string line)
		{
			Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}

		// ---------------------------------------------------------------- coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.go == null || !owner.go.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception ex)
			{
				LogException(ex);
				more = false;
			}
			if (co.done) return;
			if (!more)
			{
				Finish(co);
				return;
			}
			object y = co.routine.Current;
			co.waitKind = 0;
			// Any other yielded value, null or an AsyncOperation for example, resumes after the
			// next frame's Update; Unity holds a coroutine that yields an AsyncOperation until the
			// operation is done.
			co.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds)
			{
				co.waitKind = 1;
				co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			}
			else if (y is WaitForEndOfFrame) co.waitKind = 2;
			else if (y is IEnumerator) y = StartCoroutine(co.owner, (IEnumerator)y, null);
			if (y is Coroutine && !((Coroutine)y).done)
			{
				co.waitKind = 3;
				((Coroutine)y).parent = co;
			}
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
			Coroutine parent = co.parent;
			if (parent != null && !parent.done && parent.waitKind == 3 && !parent.owner.destroyed) Step(parent);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && (name == null || c.methodName == name)).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void ResumeCoroutines(int kind)
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.done || co.waitKind != kind) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (kind == 0 && Time.frameCount < co.resumeFrame) continue;
				if (kind == 1 && (Time.time < co.resumeTime - 1e-4f || Time.frameCount < co.resumeFrame)) continue;
				Step(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(e => e.owner == owner && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToList())
			{
				if (!invokes.Contains(e) || Time.time < e.time - 1e-4f) continue;
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.time += e.repeat;
				else invokes.Remove(e);
				if (!e.owner.go.activeInHierarchy) continue;
				MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0, null);
				if (m == null || m.GetParameters().Length != 0)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					continue;
				}
				Invoke(e.owner, m, new object[0]);
			}
		}

		// ---------------------------------------------------------------- the frame

		/// <summary>Physics step, run after the FixedUpdates (the physics stand-in sets it).</summary>
		internal static Action<float> PhysicsStep = Physics.Simulate;

		public static void Frame()
		{
			Time.frameCountValue++;
			Time.realtime += FrameTime;
			// Every frame lasts exactly FrameTime, scaled by timeScale, whereas Unity measures the
			// real time the frame took.
			Time.deltaTimeValue = FrameTime * Time.timeScale;
			Time.timeValue += Time.deltaTimeValue;
			RunStarts();
			fixedAccumulator += Time.deltaTimeValue;
			// Fixed steps catch up with all the accumulated time, with no cap such as Unity's
			// maximum allowed timestep.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in Running()) Call(mb, "FixedUpdate");
				if (PhysicsStep != null) PhysicsStep(Time.fixedDeltaTime);
				RunStarts();
			}
			foreach (MonoBehaviour mb in Running()) Call(mb, "Update");
			RunInvokes();
			ResumeCoroutines(0);
			ResumeCoroutines(1);
			foreach (MonoBehaviour mb in Running()) Call(mb, "LateUpdate");
			// End-of-frame coroutines resume straight after LateUpdate, since nothing is rendered;
			// Unity resumes them once the frame has been rendered.
			ResumeCoroutines(2);
			Input.EndFrame();
			FlushDestroys();
			FlushLoad();
			if (quitPending) Shutdown();
		}

		static void FlushDestroys()
		{
			foreach (KeyValuePair<Object, float> d in destroys.ToList())
				if (d.Value <= Time.time)
				{
					destroys.Remove(d);
					DestroyNow(d.Key);
				}
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.destroyed && mb.started && mb.enabledFlag && mb.go.activeInHierarchy) yield return mb;
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++) Frame();
		}
		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime - 1e-4f)); }

		static bool quitPending;
		internal static void RequestQuit() { quitPending = true; }

		/// <summary>Ends the player: OnApplicationQuit goes to every behaviour and PlayerPrefs are written.</summary>
		public static void Shutdown()
		{
			// Unity's player then exits; here only QuitRequested is set, which stops RunFrames,
			// and the host decides what follows.
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// ---------------------------------------------------------------- the host's input and reset

		/// <summary>Holds or releases a key (a KeyCode name) or an Input Manager button (any other name).</summary>
		public static void SetKey(string name, bool down) { Input.Set(name, down); }
		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		/// <summary>Holds these touches (none: lifts every finger); as in Unity, a held touch is also mouse button 0.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.touchList = touches;
			Input.Set("Mouse0", touches.Length > 0);
		}

		/// <summary>Sends a message as an NGUI button or the page would, to the GameObject of that name.</summary>
		public static bool Send(string objectName, string method, string arg)
		{
			GameObject go = GameObject.Find(objectName) ?? SceneObjects().FirstOrDefault(g => g.name == objectName);
			if (go == null)
			{
				Print("No object named " + objectName);
				return false;
			}
			if (arg == null) go.SendMessage(method);
			else go.SendMessage(method, arg);
			// A button acts within a frame, so what it destroyed is gone by the next one.
			FlushDestroys();
			return true;
		}

		/// <summary>Starts afresh, as a new run of the player: no objects, time 0, the scripts' static fields as first loaded.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
			assets.Clear(); Log.Clear(); Exceptions.Clear();
			building = null; pendingLevel = -1; fixedAccumulator = 0f; quitPending = false; QuitRequested = false; BuildingAsset = false;
			try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				if (a == typeof(Host).Assembly || a.GetName().Name == "Assembly-CSharp") ResetStatics(a);
		}

		// Each static field's first value, copied before any script ran; a reset puts a fresh copy back,
		// as Unity's domain reload would.
		static readonly Dictionary<FieldInfo, object> initialStatics = new Dictionary<FieldInfo, object>();
		static readonly HashSet<Assembly> snapshotted = new HashSet<Assembly>();

		static void ResetStatics(Assembly a)
		{
			bool first = snapshotted.Add(a);
			Type[] types;
			try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			foreach (Type t in types)
			{
				if (t == typeof(Host) || t.DeclaringType == typeof(Host) || t == typeof(Serializer) || t.ContainsGenericParameters || t.IsInterface || t.IsEnum) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					// The first reset of an assembly only records each field's current value; from
					// then on every reset copies that record back. Static constructors are not run
					// again, as Unity's domain reload would run them.
					if (first) { initialStatics[f] = CopyStatic(f.GetValue(null)); continue; }
					object fresh = CopyStatic(initialStatics[f]);
					// A readonly field can't be reassigned, so only a growable list or a
					// dictionary is refilled in place; any other readonly object, a HashSet or an
					// array for example, keeps its current contents, where a domain reload would
					// rebuild it.
					if (!f.IsInitOnly) { f.SetValue(null, fresh); continue; }
					IList list = f.GetValue(null) as IList;
					IDictionary dict = f.GetValue(null) as IDictionary;
					if (list != null && !list.IsFixedSize) { list.Clear(); foreach (object o in (IList)fresh) list.Add(o); }
					else if (dict != null) { dict.Clear(); foreach (DictionaryEntry e in (IDictionary)fresh) dict[e.Key] = e.Value; }
				}
			}
			// The random generator restarts from the same fixed seed on every reset, so runs
			// repeat; Unity's does not start each run from one fixed seed.
			Random.rng = new System.Random(12345);
		}

		static object CopyStatic(object v)
		{
			if (v == null || v is string || v.GetType().IsValueType || v is Delegate || v is Object) return v;
			if (v is Array) return ((Array)v).Clone();
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(HashSet<>)) return Activator.CreateInstance(t, v);
			if ((v is IList || v is IDictionary) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(t);
				if (v is IList) foreach (object o in (IList)v) ((IList)copy).Add(o);
				else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)copy)[e.Key] = e.Value;
				return copy;
			}
			return v;
		}
	}
}
