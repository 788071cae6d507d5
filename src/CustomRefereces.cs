using UnityEngine;

#region Class: CustomRefereces
/// <summary>
/// Lazily created singleton holding the scene's references. They are looked up on first Access,
/// so any script's Awake can use them, and again by Initialized.
/// </summary>
public class CustomRefereces
{
	public ScriptInterface scriptInterface;
	public UserInterface userInterface;
	public ServerInterface serverInterface;
	public CharacterSpawner characterSpawner;
	public CustomCameras customCameras;
	public RefreshUserInfo[] refreshUserInfos;

	private CustomRefereces()
	{
		Initialized();
	}

	private static CustomRefereces access = null;
	// STATIC PROPERTIES
	public static CustomRefereces Access
	{
		get
		{
			if (access == null)
			{
				access = new CustomRefereces();
			}
			return access;
		}
	}

	public void Initialized()
	{
		scriptInterface = Object.FindObjectOfType<ScriptInterface>();
		userInterface = Object.FindObjectOfType<UserInterface>();
		serverInterface = Object.FindObjectOfType<ServerInterface>();
		characterSpawner = Object.FindObjectOfType<CharacterSpawner>();
		customCameras = Object.FindObjectOfType<CustomCameras>();
		// The user infos sit in displays that may be hidden.
		refreshUserInfos = userInterface.GetComponentsInChildren<RefreshUserInfo>(true);
	}

	/// <summary>
	/// The displays are the children of the UI root that carry a RefereceIdentity. Every display
	/// but the named one is hidden; the caller shows the one returned.
	/// </summary>
	public GameObject SelectMainDisplay(string displayName)
	{
		GameObject selected = null;
		for (int i = 0; i < userInterface.transform.childCount; i++)
		{
			RefereceIdentity identity = userInterface.transform.GetChild(i).GetComponent<RefereceIdentity>();
			if (identity == null) continue;
			if (identity.identityName == displayName) selected = identity.gameObject;
			else identity.gameObject.SetActive(false);
		}
		return selected;
	}

	/// <summary>
	/// Starts the offline match: the field again, the hero chosen in SelectDisplay for the local
	/// player in Team0 with its minions, as many Team1 minions against them, the game camera and
	/// GameDisplay.
	/// </summary>
	public void SelectedCharacter()
	{
		characterSpawner.DeleteAllCharacters();
		characterSpawner.InitializeCharacters();
		characterSpawner.SpawnHero("Player", string.Empty, 0, true);
		for (int i = 0; i < userInterface.minionsPerChar; i++)
			characterSpawner.SpawnMinion("Enemy_Minion" + i, "Team1").Initialized();
		customCameras.SwitchCamera("GameCamera");
		SelectMainDisplay("GameDisplay").SetActive(true);
	}
}
#endregion
