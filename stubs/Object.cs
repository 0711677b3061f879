// Plain stand-in for Unity's object model (Object, GameObject, components, Transform): not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		internal bool dead;
		string _name = "";

		public virtual string name { get => _name; set => _name = value; }

		public static implicit operator bool(Object o) => o is not null && !o.dead;
		// Unity-style: a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.dead, bn = b is null || b.dead;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original) where T : Object => (T)copy(original, null, default);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)copy(original, position, rotation);

		// Destroys at once: the object (a GameObject with its components and children) is dead from here on.
		public static void Destroy(Object obj)
		{
			if (obj is GameObject g)
			{
				g.transform._parent?.children.Remove(g.transform);
				kill(g);
			}
			else if (obj is Component c)
			{
				c.dead = true;
				c.go.comps.Remove(c);
			}
			else if (obj is not null) obj.dead = true;
		}

		static void kill(GameObject g)
		{
			g.dead = true;
			foreach (var c in g.comps) c.dead = true;
			foreach (var t in g.transform.children) kill(t.go);
		}

		// Kept objects are roots flagged here; SceneManager.LoadScene spares them with their children.
		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.go;
			if (g is not null) g.kept = true;
		}

		static Object copy(Object o, Vector3? position, Quaternion rotation)
		{
			var src = o as GameObject ?? (o as Component)?.go;
			if (src is null)
			{
				var m = (Object)o.MemberwiseClone();
				m.name = o.name + "(Clone)";
				return m;
			}
			var map = new Dictionary<Object, Object>();
			var root = copyTree(src, null, map);
			root.name += "(Clone)";
			if (position.HasValue)
			{
				root.transform.localPosition = position.Value;
				root.transform.localRotation = rotation;
			}
			foreach (var p in map)
				if (p.Key is Component c && c is not Transform)
					foreach (var f in fields(c.GetType())) f.SetValue(p.Value, remap(f.GetValue(c), map));
			root.awaken();
			return map[o];
		}

		static GameObject copyTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name) { tag = s.tag };
			g.activeSelf = s.activeSelf;
			Transform st = s.transform, t = g.transform;
			map[s] = g;
			map[st] = t;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			if (parent is not null)
			{
				t._parent = parent;
				parent.children.Add(t);
			}
			foreach (var c in s.comps)
				if (c is not Transform)
				{
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					g.attach(n);
					map[c] = n;
				}
			foreach (var ch in st.children) copyTree(ch.go, t, map);
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		// Public and [SerializeField] instance fields, from the type down to Behaviour (Component's own are skipped).
		static List<FieldInfo> fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
			return fieldCache[type] = list;
		}

		// References into the copied hierarchy point at the copies; List<> and arrays are new containers.
		static object remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			if (v is Array a)
			{
				var na = (Array)a.Clone();
				if (a.Rank == 1)
					for (int i = 0; i < a.Length; i++) na.SetValue(remap(a.GetValue(i), map), i);
				return na;
			}
			var t = v?.GetType();
			if (t != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(remap(e, map));
				return nl;
			}
			return v;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool kept;

		public string tag = "Untagged";
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => !dead && activeSelf && (transform._parent is null || transform._parent.go.activeInHierarchy);
		public GameObject gameObject => this;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			transform = new Transform();
			attach(transform);
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			awaken();
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps)
				if (c is T t) return t;
			return default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			collect(list, includeInactive);
			return list.ToArray();
		}

		void collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in comps)
				if (c is T t) list.Add(t);
			foreach (var ch in transform.children) ch.go.collect(list, includeInactive);
		}

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			attach(c);
			awaken();
			return c;
		}

		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in comps.ToArray())
				if (!c.dead) PlayerLoop.message(c, methodName, value);
		}

		internal void attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			PlayerLoop.components.Add(c);
		}

		// Awake, once, for behaviours of this subtree that are now active in hierarchy.
		internal void awaken()
		{
			if (!activeInHierarchy) return;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour b && !b.awoken && !b.dead)
				{
					b.awoken = true;
					PlayerLoop.call(b, "Awake");
				}
			foreach (var t in transform.children.ToArray()) t.go.awaken();
		}
	}

	// Positions compose by addition only: rotation and scale are not inherited.
	public sealed class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Vector3 position
		{
			get => _parent is null ? localPosition : _parent.position + localPosition;
			set => localPosition = _parent is null ? value : value - _parent.position;
		}

		public Transform parent
		{
			get => _parent;
			set
			{
				var world = position;
				_parent?.children.Remove(this);
				_parent = value;
				value?.children.Add(this);
				position = world;
				go.awaken();
			}
		}

		public void Rotate(Vector3 eulers) => localRotation = Quaternion.Euler(localRotation.eulerAngles + eulers);

		public void Translate(Vector3 translation) => position += translation;
	}
}
