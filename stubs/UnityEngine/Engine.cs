// Stand-in for the Unity engine's player loop: the scene, the lifecycle calls (Awake,
// OnEnable, Start, Update, OnDisable, OnDestroy), messages, coroutines, Destroy, Instantiate
// and level loading. The host program drives it frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static bool building;
		internal static bool buildingAsset;
		internal static int pendingLevel = -1;

		/// <summary>Builds scene n when the code asks for it with Application.LoadLevel (set by the host).</summary>
		public static Action<int> LevelLoader;

		/// <summary>Every exception that a lifecycle call, message or coroutine threw, logged as the engine does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		internal static IEnumerable<GameObject> SceneObjects() { return scene.ToArray().Where(go => !go.destroyed); }

		/// <summary>The scene object of that name, active or not (for the host).</summary>
		public static GameObject FindAny(string name) { return SceneObjects().FirstOrDefault(go => go.name == name); }

		internal static void Register(GameObject go) { if (!go.isAsset) scene.Add(go); }

		/// <summary>Forgets the whole scene, time and cached settings: a fresh start of the app.</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene) go.destroyed = true;
			scene.Clear();
			toDestroy.Clear();
			exceptions.Clear();
			pendingLevel = -1;
			Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1;
			PlayerPrefs.Unload();
			lock (Debug.lines) Debug.lines.Clear();
		}

		/// <summary>Replaces the scene with the one that build makes; its Awake and OnEnable run once it is whole.</summary>
		public static void LoadScene(Action build)
		{
			foreach (GameObject go in scene.ToArray()) if (go.transform.parent == null) destroyNow(go);
			scene.Clear();
			building = true;
			try { build(); }
			finally { building = false; }
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) wake(c);
		}

		/// <summary>Makes the objects that build creates prefabs: assets outside the scene.</summary>
		public static GameObject CreatePrefab(Func<GameObject> build)
		{
			buildingAsset = true;
			try { return build(); }
			finally { buildingAsset = false; }
		}

		/// <summary>Runs one frame of deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			MonoBehaviour[] all = behaviours().ToArray();
			foreach (MonoBehaviour b in all)
				if (!b.started && runs(b)) { b.started = true; call(b, "Start"); }
			foreach (MonoBehaviour b in all)
				if (b.started && runs(b)) call(b, "Update");
			foreach (Component c in SceneObjects().SelectMany(go => go.components).ToArray())
				if (c is ITick t && !c.destroyed && c.gameObject.activeInHierarchy) t.Tick(Time.deltaTime);
			foreach (MonoBehaviour b in all) resumeCoroutines(b);
			EndOfFrame();
			if (pendingLevel >= 0 && LevelLoader != null)
			{
				int level = pendingLevel;
				pendingLevel = -1;
				LevelLoader(level);
				foreach (GameObject go in SceneObjects()) go.SendMessage("OnLevelWasLoaded", level, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Closing the app: PlayerPrefs are saved.</summary>
		public static void Quit() { PlayerPrefs.Save(); }

		static IEnumerable<MonoBehaviour> behaviours()
		{
			return SceneObjects().SelectMany(go => go.components.OfType<MonoBehaviour>());
		}

		static bool runs(MonoBehaviour b) { return !b.destroyed && b.awoken && b.enabledFlag && b.gameObject.activeInHierarchy; }

		internal static void EndOfFrame()
		{
			Object[] list = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object o in list)
			{
				if (o.destroyed) continue;
				if (o is GameObject go)
				{
					if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
					destroyNow(go);
				}
				else if (o is Component c)
				{
					if (c is MonoBehaviour mb && mb.onEnableCalled) { mb.onEnableCalled = false; call(mb, "OnDisable"); }
					if (c is MonoBehaviour m2 && m2.awoken) call(m2, "OnDestroy");
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
		}

		static void destroyNow(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) destroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnableCalled) { mb.onEnableCalled = false; call(mb, "OnDisable"); }
					if (mb.awoken) call(mb, "OnDestroy");
					mb.coroutines.Clear();
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			scene.Remove(go);
		}

		internal static void QueueDestroy(Object o) { if (o && !toDestroy.Contains(o)) toDestroy.Add(o); }

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			if (!building && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) wake(c);
		}

		static void wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; call(b, "Awake"); }
			if (b.enabledFlag && !b.onEnableCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.onEnableCalled = true; call(b, "OnEnable"); }
		}

		internal static void EnabledChanged(Behaviour c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !b.awoken || !b.gameObject.activeInHierarchy || b.gameObject.isAsset || building) return;
			if (b.enabledFlag && !b.onEnableCalled) { b.onEnableCalled = true; call(b, "OnEnable"); }
			else if (!b.enabledFlag && b.onEnableCalled) { b.onEnableCalled = false; call(b, "OnDisable"); }
		}

		// Called when an object's own flag or its parent changed; before is its old activeInHierarchy.
		internal static void ActiveChanged(GameObject go, bool before)
		{
			if (building || go.isAsset || go.destroyed) return;
			bool now = go.activeInHierarchy;
			if (now == before) return;
			foreach (GameObject o in tree(go))
			{
				if (now && !o.activeInHierarchy) continue;
				foreach (Component c in o.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					if (now) wake(b);
					else
					{
						b.StopAllCoroutines();
						if (b.onEnableCalled) { b.onEnableCalled = false; call(b, "OnDisable"); }
					}
				}
			}
		}

		static IEnumerable<GameObject> tree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
				foreach (GameObject o in tree(child.gameObject)) yield return o;
		}

		// ---- reflection calls ----

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			var key = (type, name, args);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				MethodInfo[] cands = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(mi => mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod).ToArray();
				m = cands.FirstOrDefault(mi => mi.GetParameters().Length == args) ?? cands.FirstOrDefault();
			}
			methods[key] = m;
			return m;
		}

		static void call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0) return;
			try
			{
				object r = m.Invoke(b, null);
				if (r is IEnumerator e && name == "Start") StartCoroutine(b, e);
			}
			catch (TargetInvocationException e) { report(e.InnerException); }
		}

		static void report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options, bool broadcast)
		{
			bool received = false;
			IEnumerable<GameObject> targets = broadcast ? tree(go).Where(o => o == go || o.activeInHierarchy) : new[] { go };
			foreach (GameObject o in targets.ToArray())
			{
				foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
				{
					if (b.destroyed) continue;
					MethodInfo m = FindMethod(b.GetType(), name, hasValue ? 1 : 0);
					if (m == null) continue;
					received = true;
					ParameterInfo[] ps = m.GetParameters();
					object[] args = null;
					if (ps.Length == 1)
					{
						object v = value;
						if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
						args = new[] { v };
					}
					try { m.Invoke(b, args); }
					catch (TargetInvocationException e)
					{
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine };
			b.coroutines.Add(c);
			step(b, c);
			return c;
		}

		static void step(MonoBehaviour b, Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { report(e); more = false; }
			if (!more) { c.done = true; b.coroutines.Remove(c); return; }
			object y = c.routine.Current;
			c.waitingFor = y;
			c.frame = Time.frameCount;
			if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
		}

		static void resumeCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine c in b.coroutines.ToArray())
			{
				if (c.done || b.destroyed || !b.gameObject.activeInHierarchy || c.frame == Time.frameCount) continue;
				object y = c.waitingFor;
				// Any yielded value other than WaitForSeconds, WWW or an unfinished Coroutine
				// resumes on the next frame here, so WaitForEndOfFrame also waits a whole frame,
				// whereas Unity resumes it at the end of the same frame.
				if (y is WaitForSeconds && Time.time < c.resumeAt) continue;
				if (y is WWW www && !www.isDone) continue;
				if (y is Coroutine other && !other.done) continue;
				step(b, c);
			}
		}

		// ---- types ----

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Built-in components (BoxCollider, Animation, ...) are named without their namespace.
				Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false);
				if (t != null) return t;
			}
			return null;
		}

		// ---- Instantiate: a deep copy of the object tree and its components' fields ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = copyTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				if (pair.Key is Component src && !(src is Transform)) copyFields(src, (Component)pair.Value, map);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			if (!building)
				foreach (GameObject o in tree(clone))
					if (o.activeInHierarchy) foreach (Component c in o.components.ToArray()) wake(c);
			return map[original];
		}

		static GameObject copyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			bool saved = buildingAsset, savedBuilding = building;
			buildingAsset = false;
			building = true;
			GameObject go = new GameObject(src.name);
			building = savedBuilding;
			buildingAsset = saved;
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfFlag = src.activeSelfFlag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (parent != null) { parent.children.Add(t); setParentRaw(t, parent); }
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children) copyTree(child.gameObject, t, map);
			return go;
		}

		static readonly FieldInfo parentField = typeof(Transform).GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic);
		static void setParentRaw(Transform t, Transform parent) { parentField.SetValue(t, parent); }

		static void copyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
			bool script = src is MonoBehaviour;
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					// Only arrays are copied for the clone; a List or other class-typed value
					// stays one shared object between original and clone, whereas Unity's
					// Instantiate serializes and duplicates it. Public fields marked NonSerialized
					// are copied here as well, though Unity leaves them at their defaults.
					f.SetValue(dst, remap(f.GetValue(src), map));
				}
			}
		}

		static object remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) { Object to; return map.TryGetValue(o, out to) ? to : o; }
			if (value is Array arr && !(value is byte[]))
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(remap(arr.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}

	/// <summary>Built-in components that advance with the frame (animations).</summary>
	internal interface ITick { void Tick(float deltaTime); }
}
