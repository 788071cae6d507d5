// The scene that the engine would load: the objects, names and settings that the scripts look up,
// with blank placeholders where art would be. It holds no game logic.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>Builds the scene and loads it (every active object wakes).</summary>
	public static void Load()
	{
		// Nodes made with no parent, like this one, sit at the scene root.
		Node("Terrain").AddComponent<TerrainCollider>();
		Transform ui = Node("UI").transform;
		UserInterface userInterface = ui.gameObject.AddComponent<UserInterface>();

		// MenuDisplay is the only display created active. Program.Look lists only the active
		// children of UI that carry a RefereceIdentity.
		GameObject menu = Display(ui, "MenuDisplay", true);
		GameObject signIn = Node("SignIn", menu.transform);
		signIn.AddComponent<Button>();
		Label(signIn.transform, "Text", "SIGN IN");
		// SpawnHero reads the name text and photo texture of a RefreshUserInfo for the local
		// hero's panel; the label starts as "GUEST" with no photo.
		RefreshUserInfo userInfo = Node("UserInfo", menu.transform).AddComponent<RefreshUserInfo>();
		userInfo.userName = Label(userInfo.transform, "Name", "GUEST");
		userInfo.userPhoto = Node("Photo", userInfo.transform).AddComponent<RawImage>();
		Transform local = Node("LocalSavedContent", menu.transform).transform;
		// A plain "Name" also matches the UserInfo label above, and Find returns whichever comes
		// first, so commands should use the suffix "LocalSavedContent/Name".
		foreach (string field in new[] { "Name", "Age", "Skills", "Note" }) Node(field, local).AddComponent<InputField>();
		// Option order gives the index that "type" sets: 0 is Male, 1 is Female.
		Choice(local, "Gender", "Male", "Female");
		Label(Node("CloudSavedContent", menu.transform).transform, "Content", string.Empty);
		// These option texts are the same ids given to ScriptInterface further down.
		Choice(menu.transform, "Achievements", "achievement_first_win", "achievement_veteran");
		Choice(menu.transform, "Leaderboards", "leaderboard_level");

		GameObject select = Display(ui, "SelectDisplay", false);
		// SpawnHero uses these values as indexes: heroChoice 1 picks the second hero prefab,
		// Ranger. weaponChoice is only read for a hero with more than one weapon, which here means
		// the Knight.
		Dropdown heroChoice = Choice(select.transform, "Character", "Knight", "Ranger");
		Dropdown weaponChoice = Choice(select.transform, "Weapon", "Sword", "Axe");

		GameObject game = Display(ui, "GameDisplay", false);
		// SpawnHero finds this label by the path "GameDisplay/Revived", so its name and parent
		// must stay as they are.
		Label(game.transform, "Revived", "YOU WERE KILLED! REVIVE?").gameObject.SetActive(false);
		UserActions actions = Node("Actions", game.transform).AddComponent<UserActions>();
		// attackList holds the Cooldown images, not the buttons, in the order Attack, SkillA to
		// SkillD.
		actions.attackList = new[] { "Attack", "SkillA", "SkillB", "SkillC", "SkillD" }.Select(action =>
		{
			GameObject button = Node(action, actions.transform);
			button.AddComponent<Button>();
			return Node("Cooldown", button.transform).AddComponent<Image>();
		}).ToArray();
		CustomChatbox chatbox = Node("Chatbox", game.transform).AddComponent<CustomChatbox>();
		foreach (string toggle in new[] { "Show", "Hide" })
		{
			GameObject button = Node(toggle, chatbox.transform);
			button.AddComponent<Image>().color = Color.grey;
			button.AddComponent<Animator>();
		}
		chatbox.chatContent = Label(chatbox.transform, "Content", string.Empty);
		chatbox.inputField = Node("Input", chatbox.transform).AddComponent<InputField>();

		Label(Node("Content", Display(ui, "FinishedDisplay", false).transform).transform, "Message", string.Empty);
		Label(Display(ui, "AuthDisplay", false).transform, "Message", "SIGNING IN...");
		Label(Node("Content", Display(ui, "InvitesDisplay", false).transform).transform, "Message", string.Empty);
		Label(Display(ui, "WaitingDisplay", false).transform, "Message", "WAITING FOR PLAYERS...");
		// Debug is a direct child of UI with no RefereceIdentity, so Look shows it only in its own
		// section, found as ui.Find("Debug") and cut to its first eight lines.
		Text debugDisplay = Label(ui, "Debug", string.Empty);

		Transform cameras = Node("Cameras").transform;
		cameras.gameObject.AddComponent<CustomCameras>();
		// Both cameras sit at local (0, 12, -14). With GameCamera off, MenuCamera is the one in
		// use until SwitchCamera turns on the child with the matching name. CustomCameras follows
		// the hero only while GameCamera is active.
		foreach (string camera in new[] { "MenuCamera", "GameCamera" })
			Node(camera, cameras).transform.localPosition = new Vector3(0, 12, -14);
		cameras.Find("GameCamera").gameObject.SetActive(false);

		CharacterSpawner spawner = Node("Spawner").AddComponent<CharacterSpawner>();
		// Team0 spawns at z -10 and every other team at z 10, as SpawnHero and SpawnMinion pick
		// index 0 or 1.
		spawner.teamSpawns = new[] { At(Node("Spawn0", spawner.transform), 0, -10), At(Node("Spawn1", spawner.transform), 0, 10) };
		spawner.heroChoice = heroChoice;
		spawner.weaponChoice = weaponChoice;
		Node("ServerInterface").AddComponent<ServerInterface>();
		Environment();

		ScriptInterface scriptInterface = Node("ScriptInterface").AddComponent<ScriptInterface>();
		scriptInterface.debugDisplay = debugDisplay;
		scriptInterface.unlockableAchievementsIds = new[] { "achievement_first_win", "achievement_veteran" };
		scriptInterface.incrementalAchievementsIds = new[] { "achievement_ten_matches" };
		scriptInterface.leaderboardIds = new[] { "leaderboard_level" };
		scriptInterface.consumableId = new[] { "potion" };
		scriptInterface.nonConsumableId = new[] { "no_ads" };
		scriptInterface.subscriptionId = new[] { "vip_monthly" };

		Transform damageEffect = Effect("DamageEffect", 1);
		Transform damageText = Effect("DamageText", 1);
		Label(damageText, "Text", string.Empty);
		Transform deathEffect = Effect("DeathEffect", 2);
		// Each weapon is a trigger capsule whose radius is its reach, for example Spear 0.8,
		// registered as an asset.
		Func<string, float, Transform> weapon = (name, reach) =>
		{
			GameObject blade = Node(name);
			blade.AddComponent<WeaponCallback>();
			CapsuleCollider hitBox = blade.AddComponent<CapsuleCollider>();
			hitBox.isTrigger = true;
			hitBox.radius = reach;
			return Asset(blade);
		};
		Func<string, string, Transform[], Transform> character = (name, tag, weapons) =>
		{
			GameObject body = Node(name);
			body.tag = tag;
			// Headmasters get a radius of 1.5 and every other character 0.5.
			body.AddComponent<CapsuleCollider>().radius = tag == "HeadMaster" ? 1.5f : 0.5f;
			UserDataStorage storage = body.AddComponent<UserDataStorage>();
			storage.damageEffectPrefab = damageEffect;
			storage.damageTextPrefab = damageText;
			storage.deathEffectPrefab = deathEffect;
			Animator model = Node("Model", body.transform).AddComponent<Animator>();
			// Clip names and lengths pair up by index, so AttackB lasts 1.6 seconds.
			model.clipNames = new[] { "Idle", "AttackA", "AttackB" };
			model.clipLengths = new[] { 1f, 1.2f, 1.6f };
			Transform sounds = Node("Sounds", body.transform).transform;
			foreach (string sound in new[] { "Spawn", "Moving", "Damage", "Killed", "Hazard", "Attack" }) Node(sound, sounds).AddComponent<AudioSource>();
			Node("Effects", body.transform);
			Transform status = Node("Status", body.transform).transform;
			status.gameObject.AddComponent<Animator>();
			Node("HealthValue", status).AddComponent<Image>();
			// Headmasters get no name, photo, level or exp fields, no NavMeshAgent and no weapon.
			if (tag != "HeadMaster")
			{
				Label(status, "NameValue", name);
				Node("PhotoValue", status).AddComponent<RawImage>();
				Label(status, "LevelValue", "1");
				Node("ExpValue", status).AddComponent<Image>();
				body.AddComponent<NavMeshAgent>();
				At(Node("Weapon", body.transform), 0, 0.6f).gameObject.AddComponent<WeaponScript>().weaponList = weapons;
			}
			status.gameObject.AddComponent<CharacterStatus>();
			return body.transform;
		};
		// Headmasters stand at z -20 and 20. InitializeCharacters copies each one at its prefab
		// position and gives the one at index i to Team i.
		spawner.headMasterPrefabs = new[] { At(character("HeadMaster0", "HeadMaster", null), 0, -20), At(character("HeadMaster1", "HeadMaster", null), 0, 20) };
		foreach (Transform headMaster in spawner.headMasterPrefabs) headMaster.GetComponent<UserDataStorage>().autoAdjust = false;
		spawner.heroPrefabs = new[] { "Knight", "Ranger" }.Select(name =>
		{
			Transform hero = character(name, "Player", name == "Knight"
				? new[] { weapon("Sword", 0.6f), weapon("Axe", 0.7f) } : new[] { weapon("Spear", 0.8f) });
			hero.gameObject.AddComponent<UserCharacter>();
			hero.GetComponent<UserDataStorage>().regeneration = true;
			GameObject cast = Node("Raycast", hero);
			cast.AddComponent<UserRaycast>();
			cast.AddComponent<SphereCollider>().isTrigger = true;
			At(Node("Forward", hero), 0, 1);
			return Asset(hero.gameObject);
		}).ToArray();
		// Team0's minions push along the lane to the enemy base; Team1's guard their own.
		Transform lane = Node("Lane").transform;
		// z runs -10, -5, 0, 5, 10, 15, making six waypoints. At sets y to 0, so each one is
		// raised afterwards and ends at (0, 5, z).
		for (int z = -10; z <= 15; z += 5) At(Node("Waypoint", lane), 0, z).localPosition += Vector3.up * 5;
		// SpawnMinion takes Minion0 for Team0 and Minion1 for any other team; only Minion0 follows
		// the lane.
		spawner.minionPrefabs = new[] { "Minion0", "Minion1" }.Select(name =>
		{
			Transform minion = character(name, "Untagged", new[] { weapon("Claw", 0.6f) });
			minion.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			AICharacter ai = minion.gameObject.AddComponent<AICharacter>();
			ai.maxIdleDistance = 4;
			ai.pathFollow = name == "Minion0";
			ai.repeatPath = false;
			ai.pathPrefab = lane;
			ai.fastPathTravel = true;
			Node("Line", Node("Detection", minion).transform);
			UserDataStorage minionData = minion.GetComponent<UserDataStorage>();
			minionData.autoAdjust = false;
			// Minions start at 200 of 200 health, with autoAdjust off.
			minionData.currentHealth = minionData.maximumHealth = 200;
			return Asset(minion.gameObject);
		}).ToArray();
		foreach (Transform headMaster in spawner.headMasterPrefabs) Asset(headMaster.gameObject);

		// Runs last, once every object, reference and asset above exists.
		EngineHost.Load();
	}

	/// <summary>Rocks and trees made of blank quads, for the mesh combiner.</summary>
	private static void Environment()
	{
		CustomMeshCombiner combiner = Node("Environment").AddComponent<CustomMeshCombiner>();
		// Two triangles, (0,1,2) and (0,2,3), cover the unit square in the XY plane.
		Mesh quad = new Mesh
		{
			vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) },
			triangles = new[] { 0, 1, 2, 0, 2, 3 }
		};
		combiner.targetPrefabs = new[] { "Rocks", "Trees" }.Select((group, g) =>
		{
			GameObject parent = Node(group, combiner.transform);
			for (int i = 0; i < 3; i++)
			{
				GameObject part = Node(group + i, parent.transform);
				// x is -8, -4 and 0 for the three parts; z is -5 for Rocks (g = 0) and 10 for
				// Trees (g = 1).
				At(part.transform, -8 + 4 * i, 15 * g - 5);
				part.AddComponent<MeshFilter>().sharedMesh = quad;
				part.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "Blank" } };
			}
			return parent;
		}).ToArray();
	}

	private static GameObject Node(string name, Transform parent = null)
	{
		GameObject node = new GameObject(name);
		if (parent != null) node.transform.parent = parent;
		return node;
	}

	/// <summary>
	/// y is always set to 0, which replaces any height the node had before.
	/// </summary>
	private static Transform At(Transform node, float x, float z)
	{
		node.localPosition = new Vector3(x, 0, z);
		return node;
	}

	private static Transform At(GameObject node, float x, float z) { return At(node.transform, x, z); }

	private static Transform Asset(GameObject prefab)
	{
		EngineHost.MakeAsset(prefab);
		return prefab.transform;
	}

	private static Text Label(Transform parent, string name, string text)
	{
		Text label = Node(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Options keep their given order, so an option's position is the value a Dropdown reports for
	/// it.
	/// </summary>
	private static Dropdown Choice(Transform parent, string name, params string[] options)
	{
		Dropdown choice = Node(name, parent).AddComponent<Dropdown>();
		choice.options = options.Select(option => new Dropdown.OptionData(option)).ToList();
		return choice;
	}

	/// <summary>
	/// identityName is set to the node's name, so the display is known by the same name in both
	/// places.
	/// </summary>
	private static GameObject Display(Transform ui, string name, bool shown)
	{
		GameObject display = Node(name, ui);
		display.AddComponent<RefereceIdentity>().identityName = name;
		display.SetActive(shown);
		return display;
	}

	/// <summary>
	/// The effect is added to the assets with an ObjectDestroyer whose time is set to the given
	/// number.
	/// </summary>
	private static Transform Effect(string name, float time)
	{
		GameObject effect = Node(name);
		effect.AddComponent<ObjectDestroyer>().time = time;
		return Asset(effect);
	}
}
