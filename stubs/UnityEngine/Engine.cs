// Stand-in for Unity's player loop: the frame loop (Awake/OnEnable, Start, Update, coroutines, Invoke, LateUpdate, destroys),
// the scene table that stands in for the scene files, and the filling of serialized references that stands in for scene and prefab data.
// The host program (host/) fills Scenes, PersistentRoots and ArrayLengths and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Scene name → the root objects of that scene, each given by its components.</summary>
		public static readonly Dictionary<string, Type[][]> Scenes = new Dictionary<string, Type[][]>();
		/// <summary>The objects that the game keeps across scenes, each given by its components; they come with the first scene loaded.</summary>
		public static Type[][] PersistentRoots = new Type[0][];
		/// <summary>(class, serialized array field) → the number of blank elements the code reads.</summary>
		public static readonly Dictionary<(Type, string), int> ArrayLengths = new Dictionary<(Type, string), int>();
		/// <summary>(class, field) → true where a field of a project component type is a live object of the scene (its blank object is active),
		/// false where a GameObject field is a prefab (a blank prefab, not in the scene). Else a project component field is a prefab and a GameObject field a live object.</summary>
		public static readonly Dictionary<(Type, string), bool> LiveFields = new Dictionary<(Type, string), bool>();
		/// <summary>(class, field) → true where the scene data keeps the field's object inactive until the code shows it.</summary>
		public static readonly Dictionary<(Type, string), bool> StartInactive = new Dictionary<(Type, string), bool>();
		/// <summary>(class, field) → the component type that the field's object holds in the scene or prefab data, where it is a subclass of the field's type.</summary>
		public static readonly Dictionary<(Type, string), Type> FieldTypes = new Dictionary<(Type, string), Type>();
		/// <summary>(class, field) → the size of the field's object in the scene data, where the code lays out by it.</summary>
		public static readonly Dictionary<(Type, string), Vector2> Sizes = new Dictionary<(Type, string), Vector2>();
		/// <summary>(class, path) → the component that the child at that path holds in the scene data (null: a plain object).</summary>
		public static readonly Dictionary<(Type, string), Type> Children = new Dictionary<(Type, string), Type>();
		/// <summary>Plain objects that every scene holds, by name and components (such as the canvas that modals open in).</summary>
		public static (string name, Type[] types)[] SceneObjects = new (string, Type[])[0];
		/// <summary>(class, field) → the name the scene data gives the field's object ((class, "") names a scene's root object); else the field's (class's) name.</summary>
		public static readonly Dictionary<(Type, string), string> ObjectNames = new Dictionary<(Type, string), string>();
		/// <summary>(class, button field) → the method of the class that the scene data wires the button's onClick to ("Method(arg)" passes one argument;
		/// "Scene:field": in that scene alone; "": the button of the object itself, where the scene data holds that object);
		/// a method that takes the value of a slider or toggle listens to its change, a slider's method without it to its release ("A, B": both).</summary>
		public static readonly Dictionary<(Type, string), string> Wiring = new Dictionary<(Type, string), string>();
		/// <summary>(class, serialized field.member) → the value the scene data gives that field or property of the field's object, or of each element of an array, in order (one value: every element).</summary>
		public static readonly Dictionary<(Type, string), string[]> FieldValues = new Dictionary<(Type, string), string[]>();
		/// <summary>(class, prefab name) → true where the blank prefab of that name holds the class's component from load.</summary>
		public static readonly Dictionary<(Type, string), bool> PrefabComponents = new Dictionary<(Type, string), bool>();
		/// <summary>Folders searched by Resources.Load, as Unity's Resources folders.</summary>
		public static readonly List<string> ResourceFolders = new List<string>();
		/// <summary>Exceptions that game code threw inside a frame (logged, as Unity does, and kept for tests).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal static readonly List<GameObject> Objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static string pendingScene;
		internal static string activeScene = "";
		internal static bool inFrame;

		public const double FrameTime = 1.0 / 30.0;

		/// <summary>Clears every object, timer and setting table of the engine (for a fresh start in tests).</summary>
		public static void Reset()
		{
			foreach (var go in Objects.ToArray())
			{
				go.destroyed = true;
				foreach (var c in go.components) c.destroyed = true;
			}
			Objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); Exceptions.Clear();
			pendingScene = null; activeScene = "";
			AndroidJavaObject.JavaClasses.Clear();
			Time.Reset();
			PlayerPrefs.Reload();
		}

		/// <summary>Runs one frame of 1/30 s.</summary>
		public static void Step()
		{
			inFrame = true;
			try
			{
				Time.Advance(FrameTime);
				var live = Behaviours().ToList();
				foreach (var b in live) if (!b.started && b.isActiveAndEnabled) { b.started = true; CallStart(b); }
				foreach (var b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
				RunCoroutines(false);
				RunInvokes();
				foreach (var b in live) if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
				RunCoroutines(true);
				RunDestroys();
			}
			finally { inFrame = false; }
			if (pendingScene != null) { var s = pendingScene; pendingScene = null; BuildScene(s); }
		}

		/// <summary>Runs the frames of the given seconds of game time.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0, n = (int)Math.Round(seconds / FrameTime); i < n; i++) Step();
		}

		/// <summary>Every active object in the scene, roots first, in tree order.</summary>
		public static IEnumerable<GameObject> AllObjects() => Objects.Where(g => g.transform.parent == null && !g.destroyed).ToList().SelectMany(Tree);
		static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

		static IEnumerable<MonoBehaviour> Behaviours() => Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed).ToList();

		// ---- scenes ----
		internal static void LoadScene(string name)
		{
			if (inFrame) pendingScene = name;
			else BuildScene(name);
		}

		static void BuildScene(string name)
		{
			foreach (var go in Objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) DestroyNow(go);
			coroutines.RemoveAll(c => c.owner.destroyed);
			activeScene = name;
			foreach (var types in PersistentRoots)
			{
				if (Objects.Any(g => !g.destroyed && g.components.Any(c => c.GetType() == types[0]))) continue;
				Root(types).keep = true;
			}
			foreach (var o in SceneObjects) new GameObject(o.name, o.types);
			if (!Scenes.TryGetValue(name, out var roots))
			{
				Debug.Log("[Engine] scene \"" + name + "\" is not part of this code: an empty scene is loaded");
				return;
			}
			foreach (var types in roots) Root(types);
		}

		static GameObject Root(Type[] types)
		{
			var go = new GameObject(ObjectNames.TryGetValue((types[0], ""), out var n) ? n : types[0].Name);
			foreach (var t in types) go.AddComponent(t);
			return go;
		}

		// ---- components ----
		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			Fill(c, new HashSet<Type> { type });
			MakeChildren(c);
			Wire(c);
			if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
			return c;
		}

		static void MakeChildren(Component c)
		{
			for (var t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (var child in Children.Where(e => e.Key.Item1 == t))
				{
					var go = c.gameObject;
					foreach (var part in child.Key.Item2.Split('/'))
						go = go.transform.children.Select(x => x.gameObject).FirstOrDefault(g => g.name == part) ?? Child(go, part);
					if (child.Value != null && go.GetComponents<Component>().All(x => !child.Value.IsInstanceOfType(x))) AddComponent(go, child.Value);
				}
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (b is MonoBehaviour mb) Call(mb, enabled ? "OnEnable" : "OnDisable");
		}

		internal static void EnterScene(GameObject go)
		{
			foreach (var g in Tree(go).ToList())
			{
				if (g.inScene) continue;
				g.inScene = true;
				Objects.Add(g);
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (var g in Tree(go).ToList())
			{
				if (g != go && !g.activeSelfValue) continue;
				foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (b.destroyed) continue;
					if (nowActive) Wake(b);
					else
					{
						if (b.enabled) Call(b, "OnDisable");
						StopCoroutines(b, c => true);
					}
				}
			}
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name, args)] = m;
		}

		static object Call(MonoBehaviour b, string name, object arg = null, bool withArg = false)
		{
			var m = FindMethod(b.GetType(), name, withArg ? 1 : 0);
			if (m == null) return null;
			try { return m.Invoke(b, withArg ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return null;
		}

		static void CallStart(MonoBehaviour b)
		{
			if (Call(b, "Start") is IEnumerator routine) StartCoroutine(b, routine, "Start");
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (FindMethod(b.GetType(), name, 1) != null) Call(b, name, value, true);
				else Call(b, name);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var c = new Coroutine(owner, routine, method);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (Ready(c, endOfFrame)) Advance(c);
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			switch (c.waiting)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				case null: return !endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.time >= c.waitUntil - 0.0001f;
				case Coroutine other: return !endOfFrame && other.done;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				case WWW www: return !endOfFrame && www.isDone;
				case IEnumerator e: return !endOfFrame && !e.MoveNext();
				default: return !endOfFrame;
			}
		}

		static void Advance(Coroutine c)
		{
			c.waiting = null;
			while (c.stack.Count > 0)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); more = false; c.stack.Clear(); break; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				var y = top.Current;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
				if (y is CustomYieldInstruction custom && !custom.keepWaiting) continue;
				c.waiting = y;
				if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
				return;
			}
			c.done = true;
			coroutines.Remove(c);
		}

		// ---- Invoke ----
		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) => invokes.Add((owner, method, Time.time + time, repeat));
		internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

		static void RunInvokes()
		{
			foreach (var i in invokes.ToList())
			{
				if (i.at > Time.time + 0.0001f || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (i.owner.destroyed) continue;
				if (i.repeat >= 0f) invokes.Add((i.owner, i.method, i.at + Math.Max(i.repeat, (float)FrameTime), i.repeat));
				if (i.owner.isActiveAndEnabled) Call(i.owner, i.method);
			}
		}

		// ---- destroy ----
		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (t <= 0f && !inFrame) DestroyNow(obj);
			else destroys.Add((obj, Time.time + t));
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.ToList())
			{
				if (d.at > Time.time + 0.0001f) continue;
				destroys.Remove(d);
				DestroyNow(d.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToList()) DestroyComponent(c, active);
				go.destroyed = true;
				go.transform.parent?.children.Remove(go.transform);
				Objects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour b)
			{
				if (active && b.enabled) Call(b, "OnDisable");
				if (b.awoken) Call(b, "OnDestroy");
				StopCoroutines(b, x => true);
				CancelInvoke(b, null);
			}
			c.destroyed = true;
		}

		// ---- serialized references ----
		static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) yield return f;
		}

		static bool SerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsSerializable && t.Assembly != typeof(Engine).Assembly && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t);

		static void Fill(Component c, HashSet<Type> chain) => Fill(c, c.gameObject, chain);

		static void Fill(object target, GameObject owner, HashSet<Type> chain)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				var ft = f.FieldType;
				if (f.GetValue(target) != null) continue;
				var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				bool live = Lookup(LiveFields, target, f, out var l) ? l : !Project(et ?? ft);
				bool hidden = Lookup(StartInactive, target, f, out _);
				if (ft == typeof(string)) f.SetValue(target, "");
				else if (et != null && (typeof(Object).IsAssignableFrom(et) || SerializableClass(et)))
				{
					Lookup(ArrayLengths, target, f, out int n);
					var items = Enumerable.Range(0, n).Select(i => Blank(owner, et, Name(target, f) + i, chain, live, false, hidden)).ToArray();
					SetValues(target, f, items);
					if (ft.IsArray)
					{
						var arr = Array.CreateInstance(et, n);
						for (int i = 0; i < n; i++) arr.SetValue(items[i], i);
						f.SetValue(target, arr);
					}
					else
					{
						var list = (IList)Activator.CreateInstance(ft);
						foreach (var item in items) list.Add(item);
						f.SetValue(target, list);
					}
				}
				else if (et != null)
				{
					Lookup(ArrayLengths, target, f, out int n);
					var arr = Array.CreateInstance(et, n);
					f.SetValue(target, ft.IsArray ? arr : Activator.CreateInstance(ft, arr));
				}
				else if (typeof(Object).IsAssignableFrom(ft) || SerializableClass(ft))
				{
					var value = Blank(owner, Lookup(FieldTypes, target, f, out var sub) ? sub : ft, Name(target, f), chain, live, true, hidden);
					SetValues(target, f, new[] { value });
					if (ft == typeof(GameObject) && value is Component held) value = held.gameObject;
					if (Lookup(Sizes, target, f, out var size) && ((value as Component)?.transform ?? (value as GameObject)?.transform) is RectTransform rt) rt.sizeDelta = size;
					f.SetValue(target, value);
				}
			}
		}

		static void SetValues(object target, FieldInfo f, object[] items)
		{
			foreach (var v in FieldValues.Where(v => v.Key.Item1.IsInstanceOfType(target) && v.Key.Item2.StartsWith(f.Name + ".")))
				for (int i = 0; i < items.Length; i++) SetValue(items[i], v.Key.Item2.Substring(f.Name.Length + 1), v.Value[v.Value.Length == 1 ? 0 : i]);
		}

		static void SetValue(object item, string member, string text)
		{
			var f = item?.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			var p = f == null ? item?.GetType().GetProperty(member) : null;
			var type = f?.FieldType ?? p?.PropertyType;
			if (type == null) return;
			var value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			if (f != null) f.SetValue(item, value);
			else p.SetValue(item, value);
		}

		static string Name(object target, FieldInfo f) => Lookup(ObjectNames, target, f, out var n) ? n : f.Name;

		/// <summary>A table's entry for the field, by the class of the object that holds it or any class up to the field's own;
		/// an entry "Scene:field" holds in that scene alone, as its scene data does.</summary>
		static bool Lookup<V>(Dictionary<(Type, string), V> table, object target, FieldInfo f, out V value)
		{
			for (var t = target.GetType(); t != null && t != f.DeclaringType.BaseType; t = t.BaseType)
				if (table.TryGetValue((t, activeScene + ":" + f.Name), out value) || table.TryGetValue((t, f.Name), out value)) return true;
			value = default(V);
			return false;
		}

		static bool Project(Type type) => typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Engine).Assembly;

		static object Blank(GameObject owner, Type type, string name, HashSet<Type> chain, bool live, bool shared, bool hidden)
		{
			if (type.IsAbstract || type.IsInterface) return null;
			// a type is not nested inside itself: the field points at the object above that holds it
			if (chain.Contains(type)) return owner.GetComponentInParent(type);
			if (SerializableClass(type))
			{
				var value = Activator.CreateInstance(type, true);
				Fill(value, owner, new HashSet<Type>(chain) { type });
				return value;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				bool project = Project(type);
				// the scene's one object of that name and type, when another component of the scene already refers to it
				if (shared && project)
				{
					var same = Tree(owner.transform.root.gameObject).FirstOrDefault(g => g.filled && g.name == name.Split('/').Last() && g.components.Any(type.IsInstanceOfType));
					if (same != null) return same.components.First(type.IsInstanceOfType);
				}
				if (!live && !project) return type == typeof(GameObject) ? Assets.Blank(type, name) : ((GameObject)Assets.Blank(typeof(GameObject), name)).GetComponent(type);
				// a name with a path places the object under the objects of that path, as the scene data does
				var parent = owner;
				foreach (var part in name.Split('/').SkipLast(1)) parent = parent.transform.Find(part)?.gameObject ?? Child(parent, part);
				// a bare object that a path already placed there is the field's own object; one that holds the type already is that object's component
				var go = parent.transform.children.Select(t => t.gameObject).FirstOrDefault(g => g.filled && g.name == name.Split('/').Last() && (g.components.Count == 1 || g.components.Skip(1).Any(type.IsInstanceOfType)));
				if (go?.components.Skip(1).FirstOrDefault(type.IsInstanceOfType) is Component named) return named;
				if (go == null)
				{
					go = new GameObject(name.Split('/').Last(), owner.inScene) { filled = true, fromField = !live, blankPrefab = true };
					if (!live || hidden) go.activeSelfValue = false;
					go.transform.SetParent(parent.transform, false);
				}
				if (type == typeof(GameObject)) return go;
				if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
				var c = (Component)Activator.CreateInstance(type, true);
				c.gameObject = go;
				go.components.Add(c);
				if (c is UI.Image image) image.sprite = new Sprite { name = name };
				Fill(c, new HashSet<Type>(chain) { type });
				MakeChildren(c);
				Wire(c);
				if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
				return c;
			}
			return Assets.Blank(type, name);
		}

		/// <summary>A blank child object, as the scene or prefab data would have held it.</summary>
		internal static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name, parent.inScene) { filled = true, blankPrefab = true };
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		/// <summary>The buttons that the scene data wires to a method of the component: (class, button field) → method.</summary>
		internal static void Wire(Component c)
		{
			for (var t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (var w in Wiring.Where(w => w.Key.Item1 == t))
				{
					var path = w.Key.Item2;
					if (path.Contains(':') && !path.StartsWith(activeScene + ":") || path == "" && !c.gameObject.filled) continue;
					path = path.Substring(path.IndexOf(':') + 1);
					object v = c;
					foreach (var part in path.Split('.'))
						v = v?.GetType().GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(v);
					if (v == c && !path.Contains('.')) v = null;
					if (v == null && t.GetField(path, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
						v = path == "" ? c.gameObject : c.transform.Find(path)?.gameObject ?? Child(c.gameObject, path);
					var go = v as GameObject ?? (v as Component)?.gameObject;
					foreach (var method in w.Value.Split(", "))
					{
						var call = method.TrimEnd(')').Split('(');
						var m = FindMethod(c.GetType(), call[0], call.Length - 1) ?? FindMethod(c.GetType(), call[0], 1);
						if (go == null || m == null) continue;
						var args = call.Length == 1 ? null : new[] { Convert.ChangeType(call[1], m.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
						void Run(object[] a) { try { m.Invoke(c, a); } catch (TargetInvocationException e) { Report(e.InnerException); } }
						var slider = go.GetComponents<UI.Slider>().FirstOrDefault();
						if (args == null && m.GetParameters().Length == 1)
						{
							if (slider != null) slider.onValueChanged.AddListener(x => Run(new object[] { x }));
							else go.GetComponents<UI.Toggle>().FirstOrDefault()?.onValueChanged.AddListener(x => Run(new object[] { x }));
						}
						else if (slider != null)
						{
							var entry = new EventSystems.EventTrigger.Entry { eventID = EventSystems.EventTriggerType.PointerUp };
							entry.callback.AddListener(_ => Run(args));
							(go.GetComponents<EventSystems.EventTrigger>().FirstOrDefault() ?? go.AddComponent<EventSystems.EventTrigger>()).triggers.Add(entry);
						}
						else go.GetComponent<UI.Button>().onClick.AddListener(() => Run(args));
					}
				}
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, Vector3? position)
		{
			if (original is Component comp)
			{
				var go = (GameObject)Clone(comp.gameObject, parent, position);
				return go.components[comp.gameObject.components.IndexOf(comp)];
			}
			if (!(original is GameObject source)) return Assets.Copy(original);
			var map = new Dictionary<Object, Object>();
			var copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			if (source.fromField || !source.inScene) copy.activeSelfValue = true;
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) Wire((Component)pair.Value);
			if (parent != null) copy.transform.SetParent(parent, false);
			if (position.HasValue) copy.transform.position = position.Value;
			if (copy.transform.parent == null || copy.transform.parent.gameObject.inScene) EnterScene(copy);
			if (copy.activeInHierarchy) ActiveChanged(copy, true);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, blankPrefab = source.blankPrefab, filled = source.filled, activeSelfValue = source.activeSelfValue };
			map[source] = go;
			map[source.transform] = go.transform;
			var st = (RectTransform)source.transform;
			var rt = (RectTransform)go.transform;
			rt.localPosition = st.localPosition; rt.localScale = st.localScale; rt.localRotation = st.localRotation;
			rt.sizeDelta = st.sizeDelta; rt.pivot = st.pivot; rt.anchorMin = st.anchorMin; rt.anchorMax = st.anchorMax;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = go;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (var child in source.transform.children)
				if (!child.destroyed) CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(MonoBehaviour)) continue;
					if (t.Assembly != typeof(Engine).Assembly && !Serialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var b = (Array)a.Clone();
				for (int i = 0; i < b.Length; i++) b.SetValue(CopyValue(b.GetValue(i), map), i);
				return b;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var l = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) l.Add(CopyValue(e, map));
				return l;
			}
			if (v != null && SerializableClass(v.GetType()))
			{
				var copy = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, copy, map);
				return copy;
			}
			if (v != null && v.GetType().IsClass && v.GetType().Assembly == typeof(Engine).Assembly) return Activator.CreateInstance(v.GetType(), true);
			return v;
		}
	}
}
