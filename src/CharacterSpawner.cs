using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the characters on the field: the headmasters, a hero per player and the minions. Team
/// names are "Team" + index; Team0 spawns at teamSpawns[0], the others at teamSpawns[1].
/// </summary>
public class CharacterSpawner : MonoBehaviour
{
	public Transform[] teamSpawns;
	[Header("PREFABS")]
	public Transform[] headMasterPrefabs;
	public Transform[] heroPrefabs;
	public Transform[] minionPrefabs;
	[Header("SELECTION")]
	public Dropdown heroChoice;
	public Dropdown weaponChoice;

	/// <summary>
	/// The headmasters at their places, the one at index i leading team i.
	/// </summary>
	public void InitializeCharacters()
	{
		for (int i = 0; i < headMasterPrefabs.Length; i++)
		{
			Transform headMaster = Instantiate(headMasterPrefabs[i], headMasterPrefabs[i].position, headMasterPrefabs[i].rotation);
			headMaster.name = headMasterPrefabs[i].name;
			headMaster.GetComponent<UserDataStorage>().teamName = "Team" + i;
		}
	}

	/// <summary>Deactivated at once, so that nothing finds them in the frame that removes them.</summary>
	public void DeleteAllCharacters()
	{
		foreach (UserDataStorage character in FindObjectsOfType<UserDataStorage>())
		{
			character.gameObject.SetActive(false);
			Destroy(character.gameObject);
		}
	}

	/// <summary>
	/// A hero of the team at its spawn, its panel showing its player. The local one is the hero and
	/// weapon chosen in SelectDisplay, shown with the signed-in player's name and photo; it is
	/// initialized, becomes the user's character, hides the revive prompt and brings its own minions,
	/// announced to the room so that the others make clones of them.
	/// </summary>
	public UserCharacter SpawnHero(string heroName, string playerName, int team, bool local)
	{
		Transform hero = Instantiate(heroPrefabs[local ? heroChoice.value : 0], teamSpawns[team == 0 ? 0 : 1].position, Quaternion.identity);
		hero.name = heroName;
		UserCharacter character = hero.GetComponent<UserCharacter>();
		RefreshUserInfo player = CustomRefereces.Access.refreshUserInfos[0];
		character.userDataStorage.userName = local ? player.userName.text : playerName;
		character.userDataStorage.userPhoto = local ? player.userPhoto.texture as Texture2D : null;
		character.userDataStorage.teamName = "Team" + team;
		character.userDataStorage.characterStatus.UpdateStatus(0);
		if (character.currentWeapon.weaponList.Length > 1)
			character.SetWeaponScript(local ? weaponChoice.value : 0);
		if (local)
		{
			character.Initialize();
			CustomRefereces.Access.userInterface.transform.Find("GameDisplay/Revived").gameObject.SetActive(false);
			CustomRefereces.Access.userInterface.userCharacter = character;
			for (int i = 0; i < CustomRefereces.Access.userInterface.minionsPerChar; i++)
			{
				AICharacter minion = SpawnMinion(heroName + "_Minion" + i, "Team" + team);
				minion.Initialized();
				CustomRefereces.Access.userInterface.SendGameData(new string[] { "SpawnMinion", minion.name, "Team" + team });
			}
		}
		return character;
	}

	/// <summary>
	/// A minion of the team near its spawn, from the minion prefab of that spawn; it stays a clone
	/// until Initialized.
	/// </summary>
	public AICharacter SpawnMinion(string minionName, string teamName)
	{
		int side = teamName.Contains("Team0") ? 0 : 1;
		Vector3 spawn = teamSpawns[side].position;
		Transform minion = Instantiate(minionPrefabs[side], spawn + new Vector3(Random.Range(-3f, 3f), 0, Random.Range(-3f, 3f)), Quaternion.identity);
		minion.name = minionName;
		minion.GetComponent<UserDataStorage>().teamName = teamName;
		return minion.GetComponent<AICharacter>();
	}
}
