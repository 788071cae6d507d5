// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and scripts.
// Only the members that the project's scripts and its start call. The scene and the frame loop
// are kept by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;

		public virtual string name { get; set; }

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return id; }
		/// <summary>
		/// Unity's ToString gives the name followed by the type in parentheses; this stub gives the
		/// bare name.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return EngineHost.Instantiate(original, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return EngineHost.Instantiate(original, position, rotation);
		}
		public static void Destroy(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }

		public static Object FindObjectOfType(Type type) { return EngineHost.SceneComponents(false).FirstOrDefault(type.IsInstanceOfType); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.SceneComponents(false).OfType<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		private bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			if (inScene) EngineHost.roots.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool isAsset { get { return transform.root.gameObject.asset; } }

		/// <summary>Awake runs for the scripts of an object when it is first activated.</summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value) EngineHost.AwakeTree(this);
			else foreach (MonoBehaviour script in GetComponentsInChildren<MonoBehaviour>(true)) script.routines.Clear();
		}

		internal void SetActiveQuietly(bool value) { active = value; }

		internal void Attach(Component component)
		{
			component.go = this;
			components.Add(component);
		}

		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			Attach(component);
			EngineHost.AwakeComponent(component);
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return new T[0];
			return Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			// This walk also searches inactive objects and parents, whereas Unity's
			// GetComponentInParent with no arguments returns only components on active
			// GameObjects.
			for (Transform t = transform; !(t is null); t = t.parent)
				foreach (T found in t.gameObject.components.OfType<T>()) return found;
			return default(T);
		}

		internal IEnumerable<GameObject> Tree(bool includeInactive)
		{
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				if (includeInactive || child.gameObject.active)
					foreach (GameObject g in child.gameObject.Tree(includeInactive)) yield return g;
		}

		/// <summary>An active object of the scene by name, or by a path such as "Root/Child".</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject root = EngineHost.roots.FirstOrDefault(r => r.active && r.name == parts[0]);
				Transform found = root is null ? null : root.transform.Find(parts[1]);
				return found is null || !found.gameObject.activeInHierarchy ? null : found.gameObject;
			}
			return EngineHost.SceneObjects(false).FirstOrDefault(g => g.name == name);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		/// <summary>The engine's own per-frame work of a built-in component (agents, animators).</summary>
		internal virtual void EngineUpdate(float deltaTime) { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction { }

	/// <summary>Scripts: the engine calls Awake, Start, Update and the trigger messages by name.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal sealed class Routine { public IEnumerator steps; public float resumeAt; public int frame; }
		internal readonly List<Routine> routines = new List<Routine>();

		/// <summary>Runs to the first yield now; the rest resumes in later frames.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Routine started = new Routine { steps = routine };
			if (Step(started)) routines.Add(started);
			return new Coroutine();
		}

		internal static bool Step(Routine routine)
		{
			if (!routine.steps.MoveNext()) return false;
			// Only WaitForSeconds delays a routine here; any other yielded value, a Coroutine
			// included, resumes at the next chance, whereas Unity waits for a yielded Coroutine to
			// finish.
			WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
			routine.resumeAt = Time.time + (wait == null ? 0 : wait.seconds);
			routine.frame = Time.frameCount;
			return true;
		}
	}
}
