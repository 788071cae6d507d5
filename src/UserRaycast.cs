/*
 * Stops the root character's NavMeshAgent while an enemy is inside this trigger. Entering and each
 * stay frame stop the agent, stay frames also turn the root toward the enemy, and exit resumes the
 * agent. A collider counts as an enemy if it is not a trigger, has a UserDataStorage, and its team
 * name is not a substring of this character's team name.
 */
using UnityEngine;

public class UserRaycast : MonoBehaviour 
{
    private UserCharacter userCharacter;
	
	private void Awake()
	{
		// Found once; both storages are looked up again on every callback.
		userCharacter = transform.root.GetComponent<UserCharacter>();
	}
	
	private void OnTriggerEnter(Collider hitCollider)
	{
		UserDataStorage currentStorage = transform.root.GetComponent<UserDataStorage>();
		UserDataStorage hittedStorage = hitCollider.GetComponent<UserDataStorage>();

		// Trigger colliders are skipped, so other detection zones don't stop movement.
		if (!hitCollider.isTrigger && hittedStorage != null)
			if (!currentStorage.teamName.Contains(hittedStorage.teamName))
				userCharacter.navAgent.Stop();
	}
	
	private void OnTriggerStay(Collider hitCollider)
	{
		UserDataStorage currentStorage = transform.root.GetComponent<UserDataStorage>();
		UserDataStorage hittedStorage = hitCollider.GetComponent<UserDataStorage>();
		
		if (!hitCollider.isTrigger && hittedStorage != null)
		{
			if (!currentStorage.teamName.Contains(hittedStorage.teamName))
			{
				// Halts again each frame, so one enemy leaving doesn't free the character while
				// another is still in range.
				userCharacter.navAgent.Stop();
				// A turn rate of 24·deltaTime (about 0.4 per frame at 60 fps) points the character
				// at the enemy within a few frames.
				Quaternion newRotation = Quaternion.LookRotation(hittedStorage.transform.position - currentStorage.transform.position);
				currentStorage.transform.rotation = Quaternion.Slerp(currentStorage.transform.rotation, newRotation, 24.0f * Time.deltaTime);
			}
		}
	}
	
	private void OnTriggerExit(Collider hitCollider)
	{
		UserDataStorage currentStorage = transform.root.GetComponent<UserDataStorage>();
		UserDataStorage hittedStorage = hitCollider.GetComponent<UserDataStorage>();
		
		if (!hitCollider.isTrigger && hittedStorage != null)
			if (!currentStorage.teamName.Contains(hittedStorage.teamName))
				userCharacter.navAgent.Resume();
	}
}
