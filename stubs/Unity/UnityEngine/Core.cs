// Stand-in for the Unity engine's object model and player loop: objects, components, lifecycle
// messages, coroutines, Instantiate/Destroy and scene loading, driven frame by frame by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override string ToString() { return name; }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			return (T)Host.Clone(source, parent)[original];
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj != null)
				Host.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			// This marks the hierarchy's root, so calling it on a child keeps the whole tree,
			// whereas Unity honours DontDestroyOnLoad only on root objects and warns otherwise.
			go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => c != null).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool keep;
		public Transform transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			// Every object gets a RectTransform here, while Unity gives objects made in code a
			// plain Transform.
			transform = AddComponent<RectTransform>();
			Host.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (transform != null && activeInHierarchy)
				Host.Enable(c);
			return c;
		}

		public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }

		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool was = activeInHierarchy;
			active = value;
			if (!was && activeInHierarchy)
				Host.Activate(this);
			else if (was && !activeInHierarchy)
				Host.Deactivate(this);
		}

		public static GameObject Find(string name) { return Host.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field, so setting it sends no OnEnable or OnDisable as Unity's property
		/// does; it only gates Start and Update in Host.Frame.
		/// </summary>
		public bool enabled = true;
		internal bool awoken, onEnabled, started;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }

		public Transform root { get { return _parent is null ? this : _parent.root; } }

		public Vector3 position
		{
			// Parent rotation and scale, which Unity applies, are not modelled: world position is
			// the parent's position plus the local offset.
			get { return _parent is null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent is null ? value : value - _parent.position; }
		}

		/// <summary>
		/// worldPositionStays is ignored, so localPosition is kept and the world position moves
		/// with the new parent, unlike Unity, whose default of true keeps it.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (_parent is object)
				_parent.children.Remove(this);
			_parent = newParent;
			if (newParent is object)
				newParent.children.Add(this);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed)) == null)
					return null;
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 offsetMin;
		public Vector2 offsetMax;

		public Vector2 anchoredPosition
		{
			// anchoredPosition mirrors localPosition, and rect is centred and built from sizeDelta
			// alone, while Unity derives both from anchors and pivot too.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : YieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal Behaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal bool done;

		bool Ready()
		{
			if (wait is WaitForSeconds)
				return Time.time >= resumeAt - 0.0001f;
			if (wait is CustomYieldInstruction)
				return !((CustomYieldInstruction)wait).keepWaiting;
			if (wait is Coroutine)
				return ((Coroutine)wait).done;
			return true;
		}

		internal void Step()
		{
			if (owner == null || !owner.gameObject.activeInHierarchy)
				done = true;
			if (done || !Ready())
				return;
			wait = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext())
				{
					stack.Pop();
					continue;
				}
				if (top.Current is IEnumerator)
				{
					stack.Push((IEnumerator)top.Current);
					continue;
				}
				wait = top.Current;
				if (wait is WaitForSeconds)
					resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
				return;
			}
			done = true;
		}
	}

	/// <summary>The player loop: the host (the player or a test) registers scenes and runs frames.</summary>
	public static class Host
	{
		public static event Action Tick;
		public static event Action Resetting;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static string ActiveScene;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static IEnumerable<GameObject> Objects { get { return objects.Where(g => g.activeInHierarchy).ToList(); } }

		public static void Reset()
		{
			if (Resetting != null)
				Resetting();
			foreach (GameObject g in objects.ToList())
				if (g.transform.parent is null)
					DestroyNow(g);
			objects.Clear();
			routines.Clear();
			pendingDestroy.Clear();
			Exceptions.Clear();
			Time.frame = 0;
			Input.keys.Clear();
			PlayerPrefs.Reset();
			RemoteSettings.Reset();
			Application.Reset();
		}

		/// <summary>
		/// The scene loads at once, before this returns, whereas Unity's SceneManager.LoadScene
		/// completes on the next frame.
		/// </summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToList())
				if (g.transform.parent is null && !g.keep)
					DestroyNow(g);
			ActiveScene = name;
			Scenes[name]();
		}

		/// <summary>Runs one frame of 1/60 s: Start, Update, coroutines, tweens, then due destroys.</summary>
		public static void Frame()
		{
			// Only Start and Update are sent here; Unity's FixedUpdate, LateUpdate and OnGUI are
			// never called.
			Time.frame++;
			if (Time.frame == 1)
				RemoteSettings.RaiseUpdated();
			List<MonoBehaviour> live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in live)
			{
				if (b.destroyed || b.started || !b.enabled || !b.gameObject.activeInHierarchy)
					continue;
				b.started = true;
				IEnumerator routine = Call(b, "Start") as IEnumerator;
				if (routine != null)
					StartCoroutine(b, routine);
			}
			foreach (MonoBehaviour b in live)
				if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			foreach (Coroutine c in routines.ToList())
				Guard(c.Step);
			routines.RemoveAll(c => c.done);
			if (Tick != null)
				Guard(Tick);
			foreach (KeyCode key in Input.keys.Where(k => k.Value <= Time.frame).Select(k => k.Key).ToList())
				Input.keys.Remove(key);
			foreach (KeyValuePair<Object, float> d in pendingDestroy.ToList())
				if (d.Value <= Time.time + 0.0001f)
				{
					pendingDestroy.Remove(d);
					DestroyNow(d.Key);
				}
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < (int)Math.Round(seconds * 60); i++)
				Frame();
		}

		/// <summary>Passes a pointer click on to the object's handlers and its Button, as the EventSystem does.</summary>
		public static void Click(GameObject go)
		{
			foreach (EventSystems.IPointerClickHandler h in go.components.OfType<EventSystems.IPointerClickHandler>().ToList())
				Guard(() => h.OnPointerClick(new EventSystems.PointerEventData()));
			UI.Button button = go.GetComponent<UI.Button>();
			if (button != null && button.enabled && button.interactable)
				Guard(button.onClick.Invoke);
		}

		public static void PointerDown(GameObject go)
		{
			foreach (EventSystems.IPointerDownHandler h in go.components.OfType<EventSystems.IPointerDownHandler>().ToList())
				Guard(() => h.OnPointerDown(new EventSystems.PointerEventData()));
		}

		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Report(e);
			}
		}

		/// <summary>Records an exception that a script threw; Unity logs it and goes on.</summary>
		public static void Report(Exception e)
		{
			if (e is TargetInvocationException)
				e = e.InnerException;
			Exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static object Call(Behaviour b, string message, params object[] args)
		{
			Type type = b.GetType();
			string key = type.FullName + "." + message;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != typeof(Behaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				methods[key] = m;
			}
			object result = null;
			if (m != null)
				Guard(() => result = m.Invoke(b, args));
			return result;
		}

		internal static Coroutine StartCoroutine(Behaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			routines.Add(c);
			Guard(c.Step);
			return c;
		}

		internal static void Enable(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled && !b.onEnabled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.onEnabled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Activate(GameObject g)
		{
			if (!g.activeInHierarchy)
				return;
			foreach (Component c in g.components.ToList())
				Enable(c);
			foreach (Transform child in g.transform.children.ToList())
				Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject g)
		{
			routines.RemoveAll(r => r.owner is object && r.owner.gameObject == g);
			foreach (Behaviour b in g.components.OfType<Behaviour>())
				if (b.onEnabled)
				{
					b.onEnabled = false;
					Call(b, "OnDisable");
				}
			foreach (Transform child in g.transform.children.ToList())
				if (child.gameObject.active)
					Deactivate(child.gameObject);
		}

		/// <summary>
		/// An enabled behaviour gets only OnDestroy here, while Unity sends OnDisable first.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject g = obj as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToList())
					DestroyNow(child.gameObject);
				g.transform.SetParent(null);
				objects.Remove(g);
				foreach (Component c in g.components.ToList())
					DestroyNow(c);
			}
			else
				((Component)obj).gameObject.components.Remove((Component)obj);
			obj.destroyed = true;
			Behaviour b = obj as Behaviour;
			if (b != null && b.awoken)
				Call(b, "OnDestroy");
		}

		/// <summary>Clones the hierarchy; every reference into the original then points at the clone's counterpart.</summary>
		internal static Dictionary<Object, Object> Clone(GameObject source, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			CopyTree(source, map);
			foreach (Object clone in map.Values.ToList())
				Remap(clone, map);
			GameObject root = (GameObject)map[source];
			root.transform._parent = null;
			root.transform.SetParent(parent);
			Activate(root);
			return map;
		}

		static void CopyTree(GameObject g, Dictionary<Object, Object> map)
		{
			// MemberwiseClone copies every field, private ones included, and keeps the name, while
			// Unity's Instantiate copies serialized fields only and adds (Clone) to the name.
			GameObject copy = (GameObject)g.Copy();
			copy.keep = false;
			map[g] = copy;
			objects.Add(copy);
			foreach (Component c in g.components)
			{
				Component cc = (Component)c.Copy();
				Behaviour b = cc as Behaviour;
				if (b != null)
					b.awoken = b.onEnabled = b.started = false;
				map[c] = cc;
			}
			foreach (Transform child in g.transform.children)
				CopyTree(child.gameObject, map);
		}

		/// <summary>
		/// Reference fields other than Unity objects, events, arrays and generic lists stay shared
		/// with the original, while Unity deep-copies serializable class fields.
		/// </summary>
		static void Remap(object target, Dictionary<Object, Object> map)
		{
			for (Type t = target.GetType(); t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.FieldType.IsValueType && f.FieldType != typeof(string))
						f.SetValue(target, RemapValue(f.GetValue(target), map));
		}

		static object RemapValue(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o is object)
				return map.ContainsKey(o) ? map[o] : o;
			Events.UnityEventBase e = value as Events.UnityEventBase;
			if (e != null)
			{
				e = e.CopyEvent();
				for (int i = 0; i < e.listeners.Count; i++)
				{
					Delegate d = e.listeners[i];
					Object owner = d.Target as Object;
					if (owner is object && map.ContainsKey(owner))
						e.listeners[i] = Delegate.CreateDelegate(d.GetType(), map[owner], d.Method);
				}
				return e;
			}
			Array array = value as Array;
			if (array != null)
			{
				array = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(RemapValue(array.GetValue(i), map), i);
				return array;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(RemapValue(item, map));
				return copy;
			}
			return value;
		}
	}
}
