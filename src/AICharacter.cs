/*
 * Drives a non-player fighter. Each frame it measures its own speed for the animator. Unless it is
 * a network copy, it then wanders or walks a waypoint path, sweeps a ray for an enemy, chases it
 * and swings once it touches it. Network copies (isClonePrefab) skip that logic and glide toward
 * positions handed to PerformMovement, while the owning instance broadcasts its position and
 * attacks as string arrays. Trigger callbacks set readyToAttack or switch target. KilledMechanism
 * ends the fighter and, mid-match, clones it as a respawn.
 */
using UnityEngine;

public class AICharacter : MonoBehaviour {
	[Header("ATTITUDE")]
	public bool aggressive = true;
	/// <summary>
	/// Length of the scan ray in DetectionMechanism and the leash in AttackMechanism: a target at
	/// this distance or farther is dropped.
	/// </summary>
	public float maxTreatDistance = 7;
	/// <summary>
	/// Half-width of the square around initialPos in which idle destinations and respawn points are
	/// picked.
	/// </summary>
	public float maxIdleDistance = 12;

	public Transform pathPrefab;
	public bool pathFollow;
	public bool repeatPath = true;
	public bool fastPathTravel;
	/// <summary>
	/// Set by OnTriggerStay when this fighter touches its target's solid collider and cleared by
	/// OnTriggerExit; while true AttackMechanism stands and swings instead of chasing.
	/// </summary>
	public bool readyToAttack;
	public Transform targetTreat;

	[HideInInspector] public WeaponCallback currentWeapon;
	[HideInInspector] public UserDataStorage userDataStorage;

    /// <summary>
    /// Stays true until Initialized is called. While true, Update skips all AI and SmoothMovement
    /// moves the object to positions received from the network.
    /// </summary>
    public bool isClonePrefab = true;

	private Animator animComponent;
	private AnimatorStateInfo animState;
	private NavMeshAgent navAgent;
	private Transform treatDetection;
	[SerializeField] private Vector3 initialPos;
	[HideInInspector] public float characterSpeed;
	private Vector3 previousPosition;
	/// <summary>
	/// Index of the waypoint child last sent to the agent.
	/// </summary>
	private int currentpath;
	/// <summary>
	/// Seconds left of the current attack animation; AttackMechanism waits for zero before the next
	/// swing.
	/// </summary>
	private float animTimer;

	//smooth over the network
    private float timeToCast = 0;
    /// <summary>
    /// timeToCast counts seconds since the last position broadcast. targetPosition is the last
    /// position received for a copy. speed is the copy's glide rate in units and turn factor per
    /// second.
    /// </summary>
    private float targetTime;
    private Vector3 targetPosition;
    private float speed = 3;

	void Start(){
		navAgent = GetComponent<NavMeshAgent>();
		animComponent = transform.Find("Model").GetComponent<Animator>();
		userDataStorage = GetComponent<UserDataStorage>();
		treatDetection = transform.Find("Detection");

		// Instantiate copies the killed fighter's state, so the kill flag, disabled agent, target
		// and zero health are reset here for a respawned copy.
		userDataStorage.isKilled = false;
		navAgent.enabled = true;
		targetTreat = null;
		// A respawned copy keeps the spawn point copied from the one killed, so its wander area
		// stays where it was.
		if(initialPos == Vector3.zero){
			initialPos = transform.position;
		}
		targetPosition = transform.position;
		
		// Puts the detector's first child maxTreatDistance ahead along world Z; as a child it
		// turns with the sweep and marks the end of the green scan line.
		treatDetection.GetChild(0).position = new Vector3(treatDetection.position.x, treatDetection.position.y, treatDetection.position.z + maxTreatDistance);
		userDataStorage.currentHealth = userDataStorage.maximumHealth;

        // E.g. smoothPerSec 10 gives targetTime 0.1 s, so SmoothMovement broadcasts about every
        // 0.2 s.
        targetTime = 1.0f / CustomRefereces.Access.userInterface.smoothPerSec;
	}

    public void Initialized(){
        isClonePrefab = false;
    }

	void Update(){
		// E.g. moving 0.02 units in a 0.016 s frame gives 0.02 × 1.5 / 0.016 = 1.875.
		Vector3 curMove = transform.position - previousPosition;
		characterSpeed = curMove.magnitude * 1.5f / Time.deltaTime;
		previousPosition = transform.position;
		animComponent.SetFloat("Speed", characterSpeed);

		if(!isClonePrefab){
			if(!userDataStorage.isKilled){
				if(targetTreat == null){
					// With no target, an agent stopped during a past fight is resumed before
					// wandering again.
					if(readyToAttack){
						readyToAttack = false;
						navAgent.Resume();
					}
					MovementMechanism();
				}else{
					// A dead target is dropped, which lets DetectionMechanism scan again in this
					// same frame.
					if(!targetTreat.GetComponent<UserDataStorage>().isKilled){
						AttackMechanism();
					}else{
						targetTreat = null;
					}
				}
				if(aggressive && targetTreat == null){
					DetectionMechanism();
				}
			}
		}
		SmoothMovement();
	}

	void MovementMechanism(){
		// A new destination is chosen only within 1.75 units of the current one, so each leg is
		// finished first.
		if(Vector3.Distance(transform.position, navAgent.destination) < 1.75f){
			if(pathFollow){
				if(pathPrefab != null){
					PathFollowMovement();
				}else{
					Debug.LogError("Please ASSIGN a pathPrefab in the inspector!");
				}
			}else{
				RandomIdleMovement();
			}
		}
	}

	void PathFollowMovement(){
		// currentpath is incremented before use, so the first waypoint taken is child 1. After the
		// last child, repeatPath starts over from child 1; without it no new destination is set.
		if(repeatPath && currentpath >= pathPrefab.childCount - 1){
			currentpath = 0;
		}
		if(currentpath < pathPrefab.childCount - 1){
			currentpath++;
			RaycastHit rayPathHit;
			// Sends the agent to the ground point found up to 12 units below the waypoint rather
			// than to the waypoint itself.
			Physics.Raycast(pathPrefab.GetChild(currentpath).position, Vector3.down, out rayPathHit, 12);
			if(fastPathTravel){
				Debug.DrawLine(pathPrefab.GetChild(currentpath).position, rayPathHit.point, Color.green, 1);
				navAgent.SetDestination(rayPathHit.point);
				navAgent.speed = 3;
			}else{
				Debug.DrawLine(pathPrefab.GetChild(currentpath).position, rayPathHit.point, Color.green, 1);
				navAgent.SetDestination(rayPathHit.point);
				navAgent.speed = 1.2f;
			}
		}
	}

	void RandomIdleMovement(){
		// E.g. initialPos (10, 0, 5) with maxIdleDistance 12 picks x in [-2, 22] and z in [-7,
		// 17].
		float randomPosX = Random.Range(initialPos.x - maxIdleDistance, initialPos.x + maxIdleDistance);
		float randomPosZ = Random.Range(initialPos.z - maxIdleDistance, initialPos.z + maxIdleDistance);
		Vector3 raycastPos = new Vector3(randomPosX, 7, randomPosZ);
		RaycastHit rayRandomHit;
		// The ray starts at y = 7 and reaches down to y = -5. A miss or a non-terrain hit sets no
		// destination, so MovementMechanism tries again next frame while the agent is still near
		// its old destination.
		Physics.Raycast(raycastPos, Vector3.down, out rayRandomHit, 12);
		if(rayRandomHit.collider == null || rayRandomHit.collider.GetComponent<TerrainCollider>() == null){
			Debug.DrawLine(raycastPos, rayRandomHit.point, Color.red, 1);
		}else{
			Debug.DrawLine(raycastPos, rayRandomHit.point, Color.green, 1);
			if(fastPathTravel){
				navAgent.SetDestination(rayRandomHit.point);
				navAgent.speed = 3;
			}else{
				navAgent.SetDestination(rayRandomHit.point);
				navAgent.speed = 1.2f;
			}
		}
	}

	void DetectionMechanism(){
    	// Turns 7 degrees per frame, so a full sweep takes about 52 frames.
    	treatDetection.Rotate(Vector3.up, 7.0f);
		RaycastHit rayDetectHit;
		Debug.DrawLine(treatDetection.position, treatDetection.GetChild(0).position, Color.green);
		if(Physics.Raycast(treatDetection.position, treatDetection.forward, out rayDetectHit, maxTreatDistance)){
			// The hit counts as an enemy only if its team name does not contain this fighter's
			// team name.
			if(rayDetectHit.transform.GetComponent<UserDataStorage>()!=null && !rayDetectHit.transform.GetComponent<UserDataStorage>().teamName.Contains(userDataStorage.teamName)){
				animComponent.SetBool("Resting", false);
				Debug.DrawLine(treatDetection.position, rayDetectHit.point, Color.red, 1);
				// A HeadMaster-tagged hit is taken unconditionally; the later branches only assign
				// when no target is set yet.
				if(rayDetectHit.collider.tag.Contains("HeadMaster")){
					targetTreat = rayDetectHit.transform;
					navAgent.SetDestination(targetTreat.position);
					navAgent.speed = 3;
				}

				if(rayDetectHit.transform.GetComponent<UserCharacter>()!=null){
					if(targetTreat == null){
						targetTreat = rayDetectHit.transform;
						navAgent.SetDestination(targetTreat.position);
						navAgent.speed = 3;
					}
				}

				if(rayDetectHit.transform.GetComponent<AICharacter>()!=null){
					if(targetTreat == null){
						targetTreat = rayDetectHit.transform;
						navAgent.SetDestination(targetTreat.position);
						navAgent.speed = 3;
					}
				}
			}else{
				Debug.DrawLine(treatDetection.position, rayDetectHit.point, Color.yellow);
			}
		}
	}

	void AttackMechanism(){
    	// Turns toward the target each frame at a Slerp factor of deltaTime × 7.
    	Quaternion targetRotation = Quaternion.LookRotation(targetTreat.position - transform.position);
    	transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 7.0f);
		float distance = Vector3.Distance(transform.position, targetTreat.position);
		if(distance < maxTreatDistance){
			// Not yet touching the target: keep chasing its current position.
			if(!readyToAttack){
				navAgent.Resume();
				navAgent.SetDestination(targetTreat.position);
				navAgent.speed = 3;
			}else if(animTimer > 0){
				animTimer -= Time.deltaTime;
			}else{
				// Touching and the last swing has finished: stop and pick an attack index from 0
				// to 6.
				navAgent.Stop();
				PerformAttack(Random.Range(0, 7));
			}
		}else{
			targetTreat = null;
		}
	}

	public void PerformAttack(int attack){
		// When connected, only the owning instance broadcasts the attack and arms its weapon;
		// copies just animate.
		if(CustomRealTimeMP.Access.isRoomConnected){
			if(!isClonePrefab){
                // The message carries a tag, this object's name and the attack index.
                string[] attackInformations = {"EneAct", transform.name, System.Convert.ToString(attack)};
                CustomRefereces.Access.scriptInterface.RealTime_SendGameUpdates(attackInformations);

                // Half of a roll between minDamage and maxDamage becomes curDamage, which
                // WeaponCallback adds to the weapon's own roll.
                userDataStorage.curDamage = Random.Range(userDataStorage.minDamage, userDataStorage.maxDamage) / 2;
                currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = true;
			}
		}else{
			userDataStorage.curDamage = Random.Range(userDataStorage.minDamage, userDataStorage.maxDamage) / 2;
  			 currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = true;
		}

		// Indices 0 and 1 (2 of 7) play AttackA; 2 to 6 play AttackB.
		if(attack < 2){ 
			animComponent.SetTrigger("AttackA");
		}else{
			animComponent.SetTrigger("AttackB");
		}
		
		// The length of layer 0's current state becomes animTimer, which AttackMechanism counts
		// down.
		animState = animComponent.GetCurrentAnimatorStateInfo(0);
		animTimer = animState.length;
	}

	public void PerformMovement(Vector3 destination){
		// Received positions are stored only for copies while a room is connected.
		if(isClonePrefab){
			if(CustomRealTimeMP.Access.isRoomConnected){
        		targetPosition = destination;
	        }
	    }
	}

    void SmoothMovement(){
        // Counts up to twice targetTime, then the owner sends its position and the counter resets.
        if (timeToCast < targetTime * 2.0f){
        	timeToCast += Time.deltaTime;
        }else{
			if(!isClonePrefab){
				if(CustomRealTimeMP.Access.isRoomConnected){
	                string[] movementStrings = {"EneMove", transform.name, System.Convert.ToString(transform.position.x), System.Convert.ToString(transform.position.y), System.Convert.ToString(transform.position.z)};
	        		CustomRefereces.Access.scriptInterface.RealTime_SendGameUpdates(movementStrings);
	     		}
	        }
        	timeToCast = 0;
        }

    	// E.g. at speed 3 and 60 frames per second, a copy moves 0.05 units a frame toward the
    	// received position.
    	if(isClonePrefab){
    		if(CustomRealTimeMP.Access.isRoomConnected){
				if(Vector3.Distance(transform.position, targetPosition) > 0){
	    			Quaternion targetRotation = Quaternion.LookRotation(targetPosition - transform.position);
		    		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, speed * Time.deltaTime);
					transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
				}
			}
		}
    }

    void OnTriggerEnter(Collider targetCol){
		// A rival weapon trigger entering while fighting can switch the target to that weapon's
		// root. Here team names must match exactly.
		if(targetTreat != null){
			WeaponCallback weapon = targetCol.GetComponent<WeaponCallback>();
			if(targetCol.isTrigger && weapon!=null && !weapon.transform.root.GetComponent<UserDataStorage>().teamName.Equals(userDataStorage.teamName)){
				float currentTarget = Vector3.Distance(transform.position, targetTreat.position);
				float newTarget = Vector3.Distance(transform.position, targetCol.transform.position);
				// Switches when the newcomer is nearer: a current target at 6 and a newcomer at 3
				// give 2, so it switches. Equal distances don't.
				if(currentTarget/newTarget > 1){
					targetTreat = targetCol.transform.root;
				}
			}
		}
    }

    void OnTriggerStay(Collider targetCol){
		// The target is matched by name. Offline, or on the owning instance, touching it stops the
		// agent and arms the attack.
		if(!targetCol.isTrigger && targetTreat != null && targetCol.name.Equals(targetTreat.name)){
			if(!CustomRealTimeMP.Access.isRoomConnected){
				navAgent.Stop();
				readyToAttack = true;
			}else{
				if(!isClonePrefab){
					navAgent.Stop();
					readyToAttack = true;
				}
			}
		}
    }

    void OnTriggerExit(Collider targetCol){
		if(!targetCol.isTrigger && targetTreat != null && targetCol.name.Equals(targetTreat.name)){
			if(!CustomRealTimeMP.Access.isRoomConnected){
				navAgent.Resume();
				readyToAttack = false;
			}else{
				if(!isClonePrefab){
					navAgent.Resume();
					readyToAttack = false;
				}
			}
		}
    }

    public void KilledMechanism(Transform attacker, bool matchFinished){
		// Guarded by isKilled, so repeated calls after death do nothing.
		if(!userDataStorage.isKilled){
			userDataStorage.isKilled = true;
			userDataStorage.currentHealth = 0;
			targetTreat = null;
			navAgent.enabled = false;

			animComponent.CrossFade("Killed", 0.25f);
			Instantiate(userDataStorage.deathEffectPrefab, transform.position, Quaternion.identity);
			transform.Find("Sounds").Find("Killed").GetComponent<AudioSource>().Play();
			currentWeapon.GetComponentInChildren<CapsuleCollider>().enabled = false;

			// Mid-match, a copy of this object is spawned. Off a path it lands at a random point
			// in the idle square at initialPos height; on a path it lands at initialPos.
			if(!matchFinished){
				if(!pathFollow){
					Vector3 randomPos = new Vector3(Random.Range(initialPos.x - maxIdleDistance, initialPos.x + maxIdleDistance), initialPos.y, Random.Range(initialPos.z - maxIdleDistance, initialPos.z + maxIdleDistance));
					// The copy keeps this name, which trigger matching compares and outgoing
					// messages carry.
					Instantiate(gameObject, randomPos, Quaternion.identity).name = gameObject.name;
				}else{
					Instantiate(gameObject, initialPos, Quaternion.identity).name = gameObject.name;
				}
				Destroy(gameObject, 3.5f);
			}

			// Colliders are disabled only after the copy is made, so the copy is cloned with them
			// enabled.
			foreach(Collider col in GetComponents<Collider>()){
				col.enabled = false;
			}	
		}
    }
}
