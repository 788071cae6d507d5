/*
 * Moves, animates and handles combat for one hero. Initialize marks the user's own hero by
 * clearing isClonePrefab. Every other copy stays a clone, and Update eases it toward the position
 * and facing received through ReceivedMovementData. ReceivedActionData plays the action's trigger
 * and, on the user's hero only, stores the damage and turns the weapon collider on for the given
 * number of seconds. KilledMechanism runs once per death; after it sets isKilled on the shared
 * UserDataStorage, later movement and action data are ignored.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserCharacter : MonoBehaviour 
{
	[HideInInspector] public UserDataStorage userDataStorage;
	[HideInInspector] public WeaponScript currentWeapon;
	[HideInInspector] public Animator animComp;
	/// <summary>
	/// Child "Raycast"; ReceivedMovementData moves it.
	/// </summary>
	[HideInInspector] public Transform raycastObject;
	[HideInInspector] public Transform forwardObject;
	[HideInInspector] public NavMeshAgent navAgent;
	/// <summary>
	/// Units per second from this frame's movement; it drives the "Speed" parameter, and
	/// UserDataStorage uses it for the moving sound.
	/// </summary>
	[HideInInspector] public float characterSpeed;
	/// <summary>
	/// Starts at the world origin, so the first frame's speed reflects the distance from there.
	/// </summary>
	private Vector3 previousPosition;
	private bool charOnIdle = true;
	
	[HideInInspector] public Vector3 newDirection;
	/// <summary>
	/// World point a clone slides toward; Awake starts it at the spawn point.
	/// </summary>
	[HideInInspector] public Vector3 newPosition;
	/// <summary>
	/// True while the weapon collider is on; it stops new nav destinations until DisableCollider
	/// clears it.
	/// </summary>
	[HideInInspector] public bool isAttacking;
	/// <summary>
	/// Stays true unless Initialize is called.
	/// </summary>
	public bool isClonePrefab = true;
	
	private void Awake()
	{
		navAgent = GetComponent<NavMeshAgent>();
		userDataStorage = GetComponent<UserDataStorage>();
		// A clone stays where it appears until movement data arrives.
		newPosition = transform.position;
		animComp = transform.Find("Model").GetComponent<Animator>();
		raycastObject = transform.Find("Raycast");
		forwardObject = transform.Find("Forward");
	}
	
	public void Initialize ()
	{
		isClonePrefab = false;
	}
	
	public void SetWeaponScript (int weapon)
	{
		currentWeapon.SetUpWeapon(weapon);
	}
	
	private void Update()
	{
		// Calculate how fast is moving and applies it to animation.
		Vector3 curMove = transform.position - previousPosition;
		// Moving 0.05 units in a 0.01 s frame gives a speed of 5.
		characterSpeed = curMove.magnitude / Time.deltaTime;
		previousPosition = transform.position;
        animComp.SetFloat("Speed", characterSpeed);

		// Applies the necessary movement direction on the character if it is not user.
        if (isClonePrefab && charOnIdle && Vector3.Distance(transform.position, newPosition) > 0)
        {
            // newDirection is a world point to look at, so the facing comes from the vector from
            // this position to it.
            Quaternion newRotation = Quaternion.LookRotation(newDirection - transform.position);
            // A factor of 3·deltaTime (0.05 at 60 fps) closes a share of the gap each frame,
            // slowing as it nears.
            transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, 3f * Time.deltaTime);

            // Position easing stops within 0.1 units, but rotation keeps easing.
            if (Vector3.Distance(transform.position, newPosition) > 0.1f)
            {
                transform.position = Vector3.Slerp(transform.position, newPosition, 3f * Time.deltaTime);
            }
        }
	}

	public void ReceivedMovementData(bool onIdle, Vector3 directions, Vector3 positions)
	{
		// Data is dropped for characters without an agent or already dead.
		if (navAgent != null && userDataStorage.isKilled == false)
		{
            charOnIdle = onIdle;
            newDirection = directions;
            newPosition = positions;

            if (onIdle == true)
            {
                // When idle, the raycast object is pulled back toward the body, with its height
                // fixed at 1.2.
                raycastObject.position = Vector3.Lerp(raycastObject.position, transform.position, 12.0f * Time.deltaTime);
                raycastObject.position = new Vector3(raycastObject.position.x, 1.2f, raycastObject.position.z);
            }
            else
            {
                // When moving, the agent heads to directions and the raycast object jumps to
                // positions; both are skipped during an attack window.
                if (isAttacking == false)
                {
                    navAgent.SetDestination(directions);
                    raycastObject.position = positions;
                }
            }
		}
	}

	/// <summary>
	/// The isKilled check makes this run once, even if several sources report the death.
	/// </summary>
	public void KilledMechanism(Transform attacker, bool matchFinished)
    {
        if (userDataStorage.isKilled == false)
        {
            // Displays the revival UI for user controlled character.
            if (isClonePrefab == false)
            {
                CustomRefereces.Access.SelectMainDisplay("GameDisplay").transform.Find("Revived").gameObject.SetActive(true);
            }
			
			// Set up necessary variables and animation for character dying.
			navAgent.Stop(); userDataStorage.currentHealth = 0;
            animComp.SetTrigger("Killed");
            Instantiate(userDataStorage.deathEffectPrefab, transform.position, Quaternion.identity);
            // Turning off the body and weapon colliders stops the dead character from being hit or
            // dealing damage.
            GetComponent<CapsuleCollider>().enabled = false;
            transform.Find("Sounds").Find("Killed").GetComponent<AudioSource>().Play();
			currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = false;
            userDataStorage.isKilled = true;
        }
    }
	
	public void ReceivedActionData(string[] actions)
	{
		if (!userDataStorage.isKilled)
		{
			// actions[0] must name an animator trigger.
			animComp.SetTrigger(actions[0]);
			userDataStorage.soundEffect.Find("Attack").GetComponent<AudioSource>().Play();

			// Initiate character attack to enemies if it is user.
			if (isClonePrefab == false)
			{
				isAttacking = true;
				// Convert.ToInt32 throws FormatException if the damage text isn't numeric.
				userDataStorage.curDamage = Convert.ToInt32(actions[1]);
				currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = true;
				float time = Convert.ToSingle(actions[2]);
				StartCoroutine(DisableCollider(time));
			}
		}
	}

	/// <summary>
	/// Waits the given seconds, then turns off the weapon collider and ends the attack window.
	/// </summary>
	IEnumerator DisableCollider (float time)
	{
		yield return new WaitForSeconds(time);
		currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = false;
		isAttacking = false;
	}
}
