// Stand-in for the Unity engine (UnityEngine): the scene and the frame loop, the part that the
// engine itself plays and that the host program (example/) drives. Not an engine API: the host
// builds the scene, marks its prefabs as assets, loads it and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
		private static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();
		private static bool loaded;

		/// <summary>What scripts threw; the engine logs it and goes on, as Unity does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>A prefab: kept out of the scene, not found, not updated, only copied.</summary>
		public static void MakeAsset(GameObject prefab)
		{
			prefab.asset = true;
			roots.Remove(prefab);
		}

		/// <summary>Loads the scene that was built: Awake for every active object.</summary>
		public static void Load()
		{
			loaded = true;
			foreach (GameObject root in roots.ToArray()) AwakeTree(root);
		}

		public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }
		public static void SetAxis(string axisName, float value) { Input.axes[axisName] = value; }

		/// <summary>Every object of the scene, depth first; inactive ones only when asked.</summary>
		public static IEnumerable<GameObject> SceneObjects(bool includeInactive)
		{
			return roots.ToArray().Where(root => includeInactive || root.activeSelf).SelectMany(root => root.Tree(includeInactive));
		}

		internal static IEnumerable<Component> SceneComponents(bool includeInactive)
		{
			return SceneObjects(includeInactive).SelectMany(g => g.components.ToArray());
		}

		/// <summary>One frame: Start, triggers, Update, coroutines, the built-in components, then the
		/// objects whose destruction is due. What was destroyed between frames, as by a click, is gone
		/// before the frame.</summary>
		public static void Frame(float deltaTime)
		{
			DestroyDue();
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.frameCount++;
			List<Component> live = SceneComponents(false).ToList();
			foreach (MonoBehaviour script in live.OfType<MonoBehaviour>())
				if (Running(script) && !script.started) { script.started = true; Send(script, "Start", null); }
			StepTriggers();
			foreach (MonoBehaviour script in live.OfType<MonoBehaviour>())
				if (Running(script)) Send(script, "Update", null);
			foreach (MonoBehaviour script in live.OfType<MonoBehaviour>())
				foreach (MonoBehaviour.Routine routine in script.routines.ToArray())
					if (Running(script) && routine.frame < Time.frameCount && Time.time >= routine.resumeAt && !Guard(() => MonoBehaviour.Step(routine)))
						script.routines.Remove(routine);
			foreach (Component component in live)
				if (!component.destroyed && (!(component is Behaviour) || ((Behaviour)component).enabled) && component.gameObject.activeInHierarchy)
					component.EngineUpdate(deltaTime);
			Input.keysDown.Clear();
			DestroyDue();
		}

		private static void DestroyDue()
		{
			foreach (KeyValuePair<Object, float> due in doomed.Where(d => d.Value <= Time.time).ToArray())
			{
				doomed.Remove(due);
				DestroyNow(due.Key);
			}
		}

		private static bool Running(MonoBehaviour script)
		{
			return !script.destroyed && script.enabled && script.gameObject.activeInHierarchy;
		}

		/// <summary>Calls a script's message by name, private ones too, if its class has it.</summary>
		private static void Send(Component target, string message, object argument)
		{
			MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null || method.GetParameters().Length != (argument == null ? 0 : 1)) return;
			Guard(() => method.Invoke(target, argument == null ? null : new[] { argument }));
		}

		private static bool Guard(Func<object> call)
		{
			try { return call() as bool? ?? false; }
			catch (Exception thrown)
			{
				Exception cause = thrown is TargetInvocationException ? thrown.InnerException : thrown;
				exceptions.Add(cause);
				Debug.LogError(cause);
				return false;
			}
		}

		internal static void AwakeComponent(Component component)
		{
			if (!loaded || component.awoken || component.gameObject.isAsset || !component.gameObject.activeInHierarchy) return;
			component.awoken = true;
			if (component is MonoBehaviour) Send(component, "Awake", null);
		}

		internal static void AwakeTree(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			foreach (GameObject g in root.Tree(false).ToArray())
				foreach (Component component in g.components.ToArray()) AwakeComponent(component);
		}

		/// <summary>OnTriggerEnter, Stay and Exit, sent to the scripts of both objects, while a
		/// trigger overlaps a collider of another hierarchy. A collider turned off in between stops
		/// its messages, so a weapon that switches itself off after a hit lands once.</summary>
		private static void StepTriggers()
		{
			Collider[] colliders = SceneComponents(false).OfType<Collider>().Where(c => c.enabled && !(c is TerrainCollider)).ToArray();
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root
						&& Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
					{
						long key = a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id;
						now[key] = new[] { a, b };
					}
				}
			foreach (KeyValuePair<long, Collider[]> pair in now) SendPair(pair.Value, touching.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<long, Collider[]> pair in touching.Where(p => !now.ContainsKey(p.Key))) SendPair(pair.Value, "OnTriggerExit");
			touching = now;
		}

		private static void SendPair(Collider[] pair, string message)
		{
			Collider a = pair[0], b = pair[1];
			if (a == null || b == null || !a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) return;
			foreach (Component script in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(script, message, b);
			foreach (Component script in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(script, message, a);
		}

		internal static void Destroy(Object target, float delay)
		{
			if (!(target is null)) doomed.Add(new KeyValuePair<Object, float>(target, Time.time + delay));
		}

		private static void DestroyNow(Object target)
		{
			if (target.destroyed) return;
			GameObject g = target as GameObject;
			if (g is null)
			{
				Component component = (Component)target;
				component.gameObject.components.Remove(component);
				component.destroyed = true;
				return;
			}
			g.transform.Detach();
			foreach (GameObject part in g.Tree(true).ToArray())
			{
				part.destroyed = true;
				foreach (Component component in part.components) component.destroyed = true;
			}
		}

		/// <summary>Copies the object's hierarchy with the fields that the engine saves (public ones
		/// and [SerializeField] ones); references into the copied hierarchy point at their copies.
		/// The copy joins the scene and wakes.</summary>
		internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, copies);
			foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
				for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute)))
							field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = position ?? source.transform.position;
			copy.transform.localRotation = rotation ?? source.transform.rotation;
			roots.Add(copy);
			AwakeTree(copy);
			return (T)copies[original];
		}

		private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name, false) { tag = source.tag };
			copy.SetActiveQuietly(source.activeSelf);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				Component made = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.Attach(made);
				copies[component] = made;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, copies).transform.AttachCopy(copy.transform);
			return copy;
		}

		private static object Remap(object value, Dictionary<Object, Object> copies)
		{
			Object reference = value as Object;
			if (!(reference is null)) return copies.TryGetValue(reference, out Object copy) ? copy : reference;
			if (value is Array array)
			{
				Array copied = (Array)array.Clone();
				for (int i = 0; i < array.Length; i++) copied.SetValue(Remap(array.GetValue(i), copies), i);
				return copied;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copied = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copied.Add(Remap(item, copies));
				return copied;
			}
			return value;
		}
	}
}
