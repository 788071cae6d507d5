using System;
using UnityEngine;

/// <summary>
/// Holds one character's stats and handles damage, death, experience and respawn for characters, AI
/// and the headmaster.
/// </summary>
public class UserDataStorage : MonoBehaviour
{
	[HideInInspector] public Transform soundEffect;
	[HideInInspector] public CharacterStatus characterStatus;
	[HideInInspector] public UserCharacter userCharacter;
	
	[Header("CHARACTER DETAILS")]
	public string userName = string.Empty;
	public string teamName = string.Empty;
	public Texture2D userPhoto;
	public int healValue = 1;
	public int currentHealth = 1000;
	public int maximumHealth = 1000;
	
	[Header("DIFFICULTY VARIABLE")]
	public bool autoAdjust = true;
	/// <summary>
	/// level also scales the stats in CharacterStatus.AutoAdjust.
	/// </summary>
	[Range(1, 100)] public int level = 1;
	public int currentExp = 1;
	public int maximumExp = 1000;
	public int expValue = 49;
	
	[Header("DAMAGE VARIABLE")]
	public int minDamage = 12;
	public int maxDamage = 23;
	[HideInInspector] public int curDamage;
	
	[Header("HEALTH VARIABLE")]
	public bool regeneration;
	public bool isKilled;
	
	[Header("OBJECT REFERENCES")]
	public Transform damageEffectPrefab;
	public Transform damageTextPrefab;
	public Transform deathEffectPrefab;
	
	private void Awake()
	{
		characterStatus = transform.GetComponentInChildren<CharacterStatus>();
		soundEffect = transform.Find("Sounds");
		userCharacter = GetComponent<UserCharacter>();

		// Play the entered sound effect instantly if it is not auto spawned character.
		if (userCharacter != null || GetComponent<AICharacter>() != null)
		{
            soundEffect.Find("Spawn").GetComponent<AudioSource>().Play();
		}
	}
	
	private void Update()
	{
		// Mechanism used for playing continious sound effect on spawned character.
		if (!transform.tag.Contains("Finish") && userCharacter != null)
		{
			if (userCharacter.characterSpeed > 0.0f && soundEffect.Find("Moving").GetComponent<AudioSource>().isPlaying == false)
			{
				soundEffect.Find("Moving").GetComponent<AudioSource>().Play();
			}
		}
	}
	
	public void ReceiveDamage(bool fromLocal, string attacker, string receiver, int damage)
	{
		if (!isKilled)
		{
			currentHealth -= damage;
			// Slot 0 is filled only when sending; slot 1 is the attacker's object name and slot 2
			// the receiver's, both resolved later with GameObject.Find.
			string[] damageData = new string[] {string.Empty, attacker, receiver, Convert.ToString(damage)};	
			characterStatus.UpdateStatus(damage);
			
			// Only locally caused damage is sent out, so damage received from the network is not
			// sent back again.
			if (fromLocal && CustomRealTimeMP.Access.isRoomConnected)
			{
				damageData[0] = "Damage";
				CustomRefereces.Access.scriptInterface.RealTime_SendGameUpdates(damageData);
			}
			
			// Each handler checks its own component or tag, so only the one matching this object
			// acts.
			UserCharacter_DamageUpdate(fromLocal, damageData);
			HeadMaster_DamageUpdate(fromLocal, damageData);
			AICharacter_DamageUpdate(fromLocal, damageData);

			if (currentHealth > 0)
			{
				soundEffect.Find("Damage").GetComponent<AudioSource>().Play();
			}
			else
			{
				soundEffect.Find("Killed").GetComponent<AudioSource>().Play();
			}
		}
	}
	
	private void UserCharacter_DamageUpdate(bool fromLocal, string[] damageData)
	{
		// Checks if character is killed and executes mechanism on character controller.
		if (userCharacter != null && currentHealth <= 0)
		{
			userCharacter.KilledMechanism(GameObject.Find(damageData[2]).transform, false);

			// Adds to the attacker's experience value after killing a bot.
			if (fromLocal && userCharacter.isClonePrefab == true)
			{
				UserCharacter attacker = GameObject.Find(damageData[1]).GetComponent<UserCharacter>();
				// A minion's kill gives no hero experience.
				if (attacker == null) return;
				attacker.navAgent.Resume();
				attacker.userDataStorage.ReceiveExperience(expValue);
			}
		}
	}
	
	private void HeadMaster_DamageUpdate(bool fromLocal, string[] damageData)
	{
		// Checks if headmaster is destroyed, and execute end-game scenario.
		if (transform.tag.Contains("HeadMaster") && currentHealth <= 0)
		{
			GetComponent<CapsuleCollider>().enabled = false;
			isKilled = true;
			
			// Display the endgame display & kills enemies if their headmaster is destroyed.
			UserDataStorage[] characters = FindObjectsOfType<UserDataStorage>();
			for (int i = 0; i < characters.Length; i++)
			{
				// Contains is a substring test, so team names must not contain one another;
				// "Team1" would match "Team10".
				if (characters[i].teamName.Contains(teamName))
				{
					if (characters[i].GetComponent<UserCharacter>() != null)	
						characters[i].GetComponent<UserCharacter>().KilledMechanism(transform, true);
					if (characters[i].GetComponent<AICharacter>() != null)	
						characters[i].GetComponent<AICharacter>().KilledMechanism(transform, true);
				}
			}

			// Displays the proper messages if user lost or won the game.
			if (teamName.Contains(CustomRefereces.Access.userInterface.userCharacter.userDataStorage.teamName))
			{
				CustomRefereces.Access.SelectMainDisplay("FinishedDisplay")
                    .transform.Find("Content").Find("Message")
                    .GetComponent<UnityEngine.UI.Text>()
                    .text = "YOUR TEAM LOST THE BATTLE! \nBETTER LUCK NEXT TIME WARRIOR.";
			}
			else
			{
				CustomRefereces.Access.SelectMainDisplay("FinishedDisplay")
                    .transform.Find("Content").Find("Message")
                    .GetComponent<UnityEngine.UI.Text>()
                    .text = "YOURE TEAM WON THE BATTLE. \nWOW! THAT WAS PRETTY IMPRESSIVE.";
			}
			
            Instantiate(deathEffectPrefab, transform.position, Quaternion.identity);
			CustomRefereces.Access.serverInterface.OnMatchFinished();

			// Destroys the headmaster prefab.
			Destroy(gameObject, 0.5f);
		}
	}

	private void AICharacter_DamageUpdate(bool fromLocal, string[] damageData)
	{
		// Checks if AI is attacked & killed, and execute mechanism on AI character.
        if (GetComponent<AICharacter>() != null)
        {
            AICharacter character = GetComponent<AICharacter>();

			// If the character is alive, the attacker becomes the target enemy of AI.
			// Otherwise the attacker resumes moving and the AI is killed.
            if (currentHealth > 0)
            {
                character.targetTreat = GameObject.Find(damageData[1]).transform;
            }
            else
            {
				GameObject.Find(damageData[1]).GetComponent<NavMeshAgent>().Resume();
                character.KilledMechanism(character.targetTreat, false);
            }
        }
	}
	
	/// <summary>
	/// revived[1] is the team spawn index as a string. The new instance takes the old name so
	/// GameObject.Find keeps resolving it.
	/// </summary>
	public void ReceivedRevivedData(string[] revived)
	{
		if (isKilled)
		{
			// Spawns the controlled character on the desired spawn point.
			Vector3 spawnPoint = CustomRefereces.Access.characterSpawner.teamSpawns[Convert.ToInt32(revived[1])].position;
            Transform clone = Instantiate(userCharacter.transform, spawnPoint, Quaternion.identity);
            clone.name = userCharacter.name; clone.GetComponent<CapsuleCollider>().enabled = true;

			// Set up the basic stats / mechanism on respawn & deletes old character.
			UserDataStorage clonedDataStorage = clone.GetComponent<UserDataStorage>();
			clonedDataStorage.currentHealth = clonedDataStorage.maximumHealth;
			clonedDataStorage.characterStatus.UpdateStatus(0);
			clonedDataStorage.isKilled = false;

			// Reassign the character to use the respawned character if it is user.
			UserInterface userInterface = FindObjectOfType<UserInterface>();
			if (userCharacter.isClonePrefab == false)
			{
				userInterface.userCharacter = clone.GetComponent<UserCharacter>();
				userInterface.transform.Find("GameDisplay/Revived").gameObject.SetActive(false);
			}
			// The old object is destroyed only after the user interface points to the clone.
			Destroy(userCharacter.gameObject);
		}
	}
	
	public void ReceiveExperience (int experience)
	{
		// Increases user level by gaining sufficent experience.
		if (currentExp + experience >= maximumExp)
		{
			level ++;
			// Only one level is gained per call; surplus experience carries over. 900 + 100 with
			// maximum 1000 gives the next level and 0.
			currentExp = (currentExp + experience) - maximumExp;
		}
		else
		{
			currentExp += experience;
		}
		characterStatus.UpdateStatus(0);
	}
}
