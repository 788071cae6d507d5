// Stand-in for the Unity engine (UnityEngine): the built-in components the scripts use. Agents
// walk straight to their destination, animators switch to the state that a trigger names, and
// sounds play until stopped; there is no renderer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Moves its object toward the destination at its speed each frame, facing the way it
	/// goes, until Stop; a disabled agent doesn't move.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		private Vector3 target;
		private bool hasTarget, stopped;

		public Vector3 destination { get { return hasTarget ? target : transform.position; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 point) { target = point; hasTarget = true; return true; }
		public void Stop() { stopped = true; }
		public void Resume() { stopped = false; }

		internal override void EngineUpdate(float deltaTime)
		{
			if (stopped || !hasTarget) return;
			Vector3 way = target - transform.position;
			if (way == Vector3.zero) return;
			transform.position = Vector3.MoveTowards(transform.position, target, speed * deltaTime);
			way.y = 0;
			if (way != Vector3.zero) transform.rotation = Quaternion.LookRotation(way);
		}
	}

	public struct AnimatorStateInfo
	{
		public float length;
	}

	/// <summary>A controller in which each trigger leads, on the next frame, to the state of its
	/// name; the state lengths are the clips' that the scene gives (1 second otherwise).</summary>
	public class Animator : Behaviour
	{
		public string[] clipNames = new string[0];
		public float[] clipLengths = new float[0];
		private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		private readonly List<string> triggers = new List<string>();
		public string currentState { get; private set; } = "Idle";

		public void SetFloat(string parameter, float value) { parameters[parameter] = value; }
		public void SetBool(string parameter, bool value) { parameters[parameter] = value; }
		public void SetTrigger(string trigger) { triggers.Add(trigger); }
		public void Play(string state) { currentState = state; }
		public void CrossFade(string state, float transitionDuration) { currentState = state; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			int clip = Array.IndexOf(clipNames, currentState);
			return new AnimatorStateInfo { length = clip < 0 ? 1f : clipLengths[clip] };
		}

		internal override void EngineUpdate(float deltaTime)
		{
			foreach (string trigger in triggers) currentState = trigger;
			triggers.Clear();
		}
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	/// <summary>Colliders are spheres of radius around their object; a terrain collider is the
	/// ground plane at its object's height.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public float radius = 0.5f;
	}
	public class CapsuleCollider : Collider { }
	public class SphereCollider : Collider { }
	public class TerrainCollider : Collider { }

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
		public Transform transform { get { return collider is null ? null : collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>The nearest collider, triggers left out, that the ray enters within maxDistance.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float nearest = maxDistance;
			foreach (Collider collider in EngineHost.SceneComponents(false).OfType<Collider>())
			{
				if (!collider.enabled || collider.isTrigger) continue;
				float distance;
				if (collider is TerrainCollider)
				{
					if (d.y == 0) continue;
					distance = (collider.transform.position.y - origin.y) / d.y;
				}
				else
				{
					Vector3 fromCenter = origin - collider.transform.position;
					float along = Vector3.Dot(fromCenter, d), outside = fromCenter.sqrMagnitude - collider.radius * collider.radius;
					if (outside <= 0 || along * along - outside < 0) continue;
					distance = -along - (float)Math.Sqrt(along * along - outside);
				}
				if (distance < 0 || distance > nearest) continue;
				nearest = distance;
				hitInfo = new RaycastHit { point = origin + d * distance, collider = collider };
			}
			return !(hitInfo.collider is null);
		}
	}
}
