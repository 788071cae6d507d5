// Stand-in for the Unity engine (UnityEngine): transforms in a hierarchy, with positions and
// rotations kept relative to the parent, so that children move with it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			get { return parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform is null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>Setting the parent keeps the world position and rotation, as the engine does.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if (parentTransform is null) EngineHost.roots.Remove(gameObject);
				else parentTransform.children.Remove(this);
				parentTransform = value;
				if (value is null) EngineHost.roots.Add(gameObject);
				else value.children.Add(this);
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		internal void Detach()
		{
			if (parentTransform is null) EngineHost.roots.Remove(gameObject);
			else parentTransform.children.Remove(this);
		}

		internal void AttachCopy(Transform copyParent)
		{
			parentTransform = copyParent;
			copyParent.children.Add(this);
		}

		public Transform root { get { return parentTransform is null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, Vector3.one); } }

		/// <summary>A child by name, inactive ones too, or by a path such as "Content/Message".</summary>
		public Transform Find(string path)
		{
			Transform found = this;
			foreach (string part in path.Split('/'))
			{
				found = found.children.FirstOrDefault(child => child.name == part);
				if (found is null) return null;
			}
			return found;
		}

		/// <summary>Turns about an axis of its own, by degrees.</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}
	}
}
