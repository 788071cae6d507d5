/*
 * Turns the object to face world back and destroys it after time seconds.
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour 
{
	public float time;
	private void Awake() 
	{
		transform.rotation = Quaternion.LookRotation(Vector3.back);
		Destroy(gameObject, time);
	}
}
