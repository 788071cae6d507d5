/*
 * Drives the game through the Game helper, which loads one shared scene and starts every test from
 * its menu: tests call the scripts' public methods, feed input with EngineHost.SetAxis and
 * EngineHost.PressKey, step frames with Game.Run at 30 per second, and assert on the scene.
 * Because every test plays on in the same scene, tests that need a quiet field first destroy the
 * minions that a match spawns. Tests that add objects of their own to the scene also destroy them
 * before finishing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
	/// <summary>
	/// Walks menu, character select, match and back, checking which screen is shown and which
	/// characters exist at each step.
	/// </summary>
	[Fact]
	public void TheStartOpensAtTheMenuAndEachScreenLeadsOn()
	{
		// Game.Menu calls StartGameMatch(false) and runs 3 frames; the menu has exactly the two
		// headmasters alive.
		Game.Menu();
		Assert.Equal("MenuDisplay", Game.Shown());
		Assert.Equal(new[] { "HeadMaster0", "HeadMaster1" }, Game.All<UserDataStorage>().Select(c => c.name).OrderBy(n => n));

		Game.UI.StartCharSelect();
		Game.Run(0.1f);
		Assert.Equal("SelectDisplay", Game.Shown());
		// Character selection leaves no character alive in the scene.
		Assert.Empty(Game.All<UserDataStorage>());

		Game.UI.StartGameMatch(true);
		Game.Run(0.1f);
		Assert.Equal("GameDisplay", Game.Shown());
		Assert.True(Game.Find("GameCamera").activeSelf);
		// Kept so that the second match can show that returning to the menu left no camera offset
		// behind.
		float height = Game.Find("GameCamera").transform.position.y;

		Game.UI.StartGameMatch(false);
		Game.Run(0.1f);
		Assert.Equal("MenuDisplay", Game.Shown());
		// Back at the menu, the camera rig is reset to the origin and the menu camera replaces the
		// game camera.
		Assert.Equal(Vector3.zero, CustomRefereces.Access.customCameras.transform.position);
		Assert.True(Game.Find("MenuCamera").activeSelf && !Game.Find("GameCamera").activeSelf);
		Assert.Equal(2, Game.All<UserDataStorage>().Length);

		Game.Offline();
		Assert.True(height > 0, "above the field");
		// Compared as floats with no tolerance, so the second match must put the game camera at
		// exactly the same height.
		Assert.Equal(height, Game.Find("GameCamera").transform.position.y);
	}

	[Fact]
	public void AnOfflineMatchPutsTheChosenHeroAndTheMinionsOnTheField()
	{
		// The weapon choice is checked through its collider: index 1 gives radius 0.7.
		UserCharacter hero = Game.Offline(hero: 0, weapon: 1);

		Assert.Equal("Player", hero.name);
		Assert.False(hero.isClonePrefab);
		Assert.Equal("Team0", hero.userDataStorage.teamName);
		Assert.Same(hero, hero.userDataStorage.userCharacter);
		// The hero starts at (0, 0, -10); the Vector3 equality of the stub allows only about 1e-5
		// of difference.
		Assert.Equal(new Vector3(0, 0, -10), hero.transform.position);
		Assert.Equal(0.7f, hero.currentWeapon.currentWeapon.GetComponent<CapsuleCollider>().radius);
		AICharacter[] minions = Game.All<AICharacter>();
		// Two minions per team, none of them the prefab itself.
		Assert.Equal(2, minions.Count(m => m.GetComponent<UserDataStorage>().teamName == "Team0"));
		Assert.Equal(2, minions.Count(m => m.GetComponent<UserDataStorage>().teamName == "Team1"));
		Assert.All(minions, m => Assert.False(m.isClonePrefab));
	}

	[Fact]
	public void MovementInputWalksTheHeroAndTheCameraFollows()
	{
		UserCharacter hero = Game.Offline();
		// Full forward input for Run(1), which is 30 frames; from z = -10 the hero must pass -8,
		// so more than 2 units.
		EngineHost.SetAxis("Vertical", 1);
		Game.Run(1);
		Assert.True(hero.transform.position.z > -8, "walked ahead");
		Assert.True(hero.raycastObject.position.z > hero.transform.position.z, "cast marker ahead");

		EngineHost.SetAxis("Vertical", 0);
		Game.Run(2);
		Vector3 halted = hero.transform.position;
		// Precision 2 rounds both values to two decimals, so the marker must be at 1.20 after
		// rounding.
		Assert.Equal(1.2f, hero.raycastObject.position.y, 2);
		Game.Run(1);
		// Another 30 frames with no input must leave the hero exactly where it stood.
		Assert.Equal(halted, hero.transform.position);
		Transform cameras = CustomRefereces.Access.customCameras.transform;
		// The camera rig follows along z to within one decimal of the hero.
		Assert.Equal(halted.z, cameras.position.z, 1);
	}

	[Fact]
	public void TheHeroStopsOnTouchingAnEnemy()
	{
		UserCharacter hero = Game.Offline();
		// Without minions, HeadMaster1 is the only body in the way of a straight walk ahead.
		foreach (AICharacter minion in Game.All<AICharacter>()) Object.Destroy(minion.gameObject);
		EngineHost.SetAxis("Vertical", 1);
		Game.Run(12);
		EngineHost.SetAxis("Vertical", 0);
		float distance = Vector3.Distance(hero.transform.position, Game.Character("HeadMaster1").transform.position);
		// After 360 frames of walking the hero must stand 2 to 3.3 units from HeadMaster1, stopped
		// at contact instead of passing through.
		Assert.InRange(distance, 2, 3.3f);

		// Walking into two enemies, then one leaves: the hero stays halted until the other leaves too.
		hero = Game.Offline();
		foreach (AICharacter minion in Game.All<AICharacter>()) Object.Destroy(minion.gameObject);
		Transform[] enemies = { CustomRefereces.Access.characterSpawner.SpawnMinion("A", "Team1").transform, CustomRefereces.Access.characterSpawner.SpawnMinion("B", "Team1").transform };
		// Both enemies stand 2 units ahead of the hero's start, 1.2 apart, so the hero touches
		// both.
		enemies[0].position = new Vector3(-0.6f, 0, -8);
		enemies[1].position = new Vector3(0.6f, 0, -8);
		EngineHost.SetAxis("Vertical", 1);
		Game.Run(1);
		float halted = hero.transform.position.z;
		enemies[0].position = new Vector3(9, 0, 0);
		Game.Run(1);
		// With one enemy still touching, the hero may creep at most 0.3 in 30 frames.
		Assert.InRange(hero.transform.position.z, halted, halted + 0.3f);
		enemies[1].position = new Vector3(-9, 0, 0);
		Game.Run(1);
		EngineHost.SetAxis("Vertical", 0);
		// Once both are gone, 30 frames must carry the hero more than 1 unit past where it halted.
		Assert.True(hero.transform.position.z > halted + 1, "walks on");
	}

	[Fact]
	public void AttacksAndSkillsWaitForTheirCooldown()
	{
		UserCharacter hero = Game.Offline();
		Button attack = Game.Find("Attack").GetComponent<Button>();
		// Keypad5 starts the attack; after 3 frames the attack state and damage are checked.
		EngineHost.PressKey(KeyCode.Keypad5);
		Game.Run(0.1f);
		Assert.Equal("Attack", hero.animComp.currentState);
		// InRange is inclusive, so maxDamage - 1 as the upper bound requires curDamage to stay
		// below maxDamage.
		Assert.InRange(hero.userDataStorage.curDamage, hero.userDataStorage.minDamage, hero.userDataStorage.maxDamage - 1);
		Assert.False(attack.interactable);
		// Only 0.1 s into the cooldown, the button's fill must still be between half and full.
		Assert.InRange(Game.Find("Attack").GetComponentInChildren<Image>().fillAmount, 0.5f, 1);

		EngineHost.PressKey(KeyCode.Keypad4);
		Game.Run(0.1f);
		Assert.Equal("SkillA", hero.animComp.currentState);
		// After another 45 frames the attack is usable again while SkillA is still cooling down.
		Game.Run(1.5f);
		Assert.True(attack.interactable);
		Assert.False(Game.Find("SkillA").GetComponent<Button>().interactable);
	}

	[Fact]
	public void AWeaponHitDamagesTheEnemyAndShowsOnItsPanel()
	{
		UserCharacter hero = Game.Offline();
		foreach (AICharacter minion in Game.All<AICharacter>()) Object.Destroy(minion.gameObject);
		AICharacter target = CustomRefereces.Access.characterSpawner.SpawnMinion("Target", "Team1");
		// The target stands 1.5 units straight ahead of the hero, within reach of the skill.
		target.transform.position = hero.transform.position + new Vector3(0, 0, 1.5f);
		Game.Run(0.1f);

		Object.FindObjectOfType<UserActions>().SkillD();
		Game.Run(0.2f);
		UserDataStorage data = target.GetComponent<UserDataStorage>();
		// A target at 200 health must lose between 71 and 137 after 6 frames.
		Assert.InRange(200 - data.currentHealth, 4 * 12 + 23, 4 * 22 + 49);
		// The panel's fill equals the health fraction to three decimals; for example 129 of 200
		// gives 0.645.
		Assert.Equal(data.currentHealth / 200f, target.transform.Find("Status/HealthValue").GetComponent<Image>().fillAmount, 3);
		// Some Text in the scene must show the loss, such as "- 71".
		Assert.Contains(Game.All<Text>(), t => t.text == "- " + (200 - data.currentHealth));
		// Being hit makes the target take the hero as its threat.
		Assert.Same(hero.transform, target.targetTreat);
	}

	[Fact]
	public void MinionsDetectChaseAndAttackEnemies()
	{
		Game.Offline();
		foreach (AICharacter other in Game.All<AICharacter>()) Object.Destroy(other.gameObject);
		AICharacter guard = CustomRefereces.Access.characterSpawner.SpawnMinion("Guard", "Team1");
		guard.Initialized();
		// No wander: each new heading would turn the detection sweep, so the hero would be found late or by luck.
		guard.maxIdleDistance = 0;
		// The guard starts 4 units ahead of the hero, who stands at (0, 0, -10).
		guard.transform.position = new Vector3(0, 0, -6);
		// 240 frames to find, chase and hit the hero, whose health starts at 1000.
		Game.Run(8);
		Assert.Equal("Player", guard.targetTreat.name);
		Assert.True(Vector3.Distance(guard.transform.position, Game.Hero.transform.position) < 2, "chased");
		Assert.True(Game.Hero.userDataStorage.currentHealth < 1000, "attacked");

		// Its target killed, the guard walks back to its post.
		Game.Hero.userDataStorage.ReceiveDamage(false, "Guard", "Player", 1200);
		Game.Run(3);
		// Within 90 frames the guard must be back within 1 unit of (0, 0, -6).
		Assert.True(Vector3.Distance(guard.transform.position, new Vector3(0, 0, -6)) < 1, "back at its post");
	}

	[Fact]
	public void LaneMinionsMarchAndGuardsWanderNearHome()
	{
		foreach (string team in new[] { "Team0", "Team1" })
		{
			// Each pass starts a fresh match and keeps only that team's minions, so they meet no
			// enemy.
			Game.Offline();
			foreach (AICharacter other in Game.All<AICharacter>().Where(m => m.GetComponent<UserDataStorage>().teamName != team))
				Object.Destroy(other.gameObject);
			Game.Run(0.1f);
			AICharacter[] minions = Game.All<AICharacter>();
			Vector3[] start = minions.Select(m => m.transform.position).ToArray();
			float[] farthest = new float[minions.Length];
			// 180 single frames, six seconds, sampling every minion after each frame.
			for (int frame = 0; frame < 180; frame++)
			{
				Game.Run(1f / 30);
				for (int i = 0; i < minions.Length; i++)
				{
					Vector3 now = minions[i].transform.position;
					farthest[i] = System.Math.Max(farthest[i], Vector3.Distance(now, start[i]));
					// Team1's minions must stay between z 2.5 and 17.5 at every sampled frame.
					if (team == "Team1") Assert.InRange(now.z, 2.5f, 17.5f);
				}
			}
			for (int i = 0; i < minions.Length; i++)
				Assert.True(team == "Team0" ? minions[i].transform.position.z > 0 : farthest[i] > 1, "on the lane or wandering");
		}
	}

	[Fact]
	public void APatrolStartsOverAtItsEnd()
	{
		Game.Offline();
		foreach (AICharacter other in Game.All<AICharacter>()) Object.Destroy(other.gameObject);
		AICharacter walker = CustomRefereces.Access.characterSpawner.SpawnMinion("Walker", "Team0");
		walker.Initialized();
		// Not aggressive, so nothing but the path drives the walker during the test.
		walker.aggressive = false;
		walker.repeatPath = true;
		walker.pathPrefab = new GameObject("Patrol").transform;
		// Three waypoints along z at -12, -8 and -2, all at x = 5 and y = 5.
		foreach (float z in new[] { -12f, -8, -2 })
		{
			Transform waypoint = new GameObject("Waypoint").transform;
			waypoint.parent = walker.pathPrefab;
			waypoint.position = new Vector3(5, 5, z);
		}
		bool reachedEnd = false, cameBack = false;
		for (int frame = 0; frame < 300 && !cameBack; frame++)
		{
			Game.Run(1f / 30);
			// Past z = -4 counts as nearing the last waypoint; coming back below -6 afterwards
			// shows the path restarted.
			reachedEnd |= walker.transform.position.z > -4;
			cameBack |= reachedEnd && walker.transform.position.z < -6;
		}
		// The path object was created as a root of the shared scene, so it is removed before the
		// assertion can fail.
		Object.Destroy(walker.pathPrefab.gameObject);
		Assert.True(cameBack, "walked the patrol again");
	}

	[Fact]
	public void AKilledMinionRespawnsUnderItsName()
	{
		Game.Offline();
		foreach (AICharacter other in Game.All<AICharacter>().Where(m => m.name != "Enemy_Minion0")) Object.Destroy(other.gameObject);
		UserDataStorage minion = Game.Character("Enemy_Minion0");
		// 500 is above the minion's 200 health, so this kills it at once.
		minion.ReceiveDamage(true, "Player", minion.name, 500);
		Assert.True(minion.isKilled);
		Game.Run(0.1f);
		// After 3 frames a new live minion carries the same name, at full health and not the
		// prefab.
		UserDataStorage respawned = Game.Character("Enemy_Minion0");
		Assert.Equal(200, respawned.currentHealth);
		Assert.False(respawned.GetComponent<AICharacter>().isClonePrefab);

		// Updates for that name reach the respawned minion, not the body.
		string[] damage = { "Damage", "Player", "Enemy_Minion0", "50" };
		CustomRefereces.Access.serverInterface.ReceivedGeneralUpdates(true, true, new GooglePlayGames.BasicApi.Multiplayer.Participant("p_Bob", "Bob"), damage);
		// The update applies at once with no frame run: 200 - 50 leaves 150.
		Assert.Equal(150, respawned.currentHealth);
		// An announcement of a minion that lives makes no second one.
		string[] spawn = { "SpawnMinion", "Enemy_Minion0", "Team1" };
		CustomRefereces.Access.serverInterface.ReceivedGeneralUpdates(true, true, new GooglePlayGames.BasicApi.Multiplayer.Participant("p_Bob", "Bob"), spawn);
		Assert.Single(Game.All<UserDataStorage>(), c => c.name == "Enemy_Minion0" && !c.isKilled);
		Game.Run(4);
		// After 120 frames the killed body is destroyed, so it compares equal to null.
		Assert.True(minion == null, "the body is gone");

		// However often it dies, a guard comes back within its wander (4) of the point it was first
		// spawned at, itself within 3 of its team's spawn.
		Vector3 home = CustomRefereces.Access.characterSpawner.teamSpawns[1].position;
		// Forty deaths in a row would expose a respawn point that drifts from death to death.
		for (int i = 0; i < 40; i++)
		{
			respawned.ReceiveDamage(true, "Player", respawned.name, 500);
			Game.Run(0.1f);
			respawned = Game.Character("Enemy_Minion0");
			// 7 is the sum of 3 from the team spawn and 4 of wander, on each axis.
			Assert.InRange(respawned.transform.position.x - home.x, -7, 7);
			Assert.InRange(respawned.transform.position.z - home.z, -7, 7);
		}
	}

	[Fact]
	public void AKilledHeroRevivesAtItsSpawn()
	{
		UserCharacter hero = Game.Offline();
		// 1200 is above the hero's 1000 health; 3 frames later the revive panel is shown.
		hero.userDataStorage.ReceiveDamage(false, "Enemy_Minion0", "Player", 1200);
		Game.Run(0.1f);
		Assert.True(hero.userDataStorage.isKilled);
		Assert.True(Game.Find("Revived").activeSelf);

		Object.FindObjectOfType<UserActions>().Revived();
		Game.Run(0.1f);
		Assert.False(Game.Find("Revived").activeSelf);
		UserCharacter revived = Game.Hero;
		// Reviving makes a new hero object; the old one is destroyed.
		Assert.NotSame(hero, revived);
		Assert.True(hero == null, "the body is gone");
		Assert.Equal(1000, revived.userDataStorage.currentHealth);
		Assert.Equal(new Vector3(0, 0, -10), revived.transform.position);
		Assert.Same(revived, revived.userDataStorage.userCharacter);

		// Killed again and then a new match started: the revive panel must not carry over into it.
		revived.userDataStorage.ReceiveDamage(false, "Enemy_Minion0", "Player", 1200);
		Game.Offline();
		Assert.False(Game.Find("Revived").activeSelf);
	}

	[Fact]
	public void LowHealthSoundsTheAlarmAndRegenerationHeals()
	{
		UserCharacter hero = Game.Offline();
		AudioSource alarm = hero.transform.Find("Sounds/Hazard").GetComponent<AudioSource>();
		// 800 of 1000 leaves 200; after 63 frames health is 201 or 202 and the low-health alarm
		// plays.
		hero.userDataStorage.ReceiveDamage(false, "Enemy_Minion0", "Player", 800);
		Game.Run(2.1f);
		Assert.True(alarm.isPlaying);
		Assert.InRange(hero.userDataStorage.currentHealth, 201, 202);

		// Healing by 100 lifts health well clear, and the alarm stops within 3 frames.
		hero.userDataStorage.characterStatus.Regeneration(false, 100);
		Game.Run(0.1f);
		Assert.False(alarm.isPlaying);
	}

	[Fact]
	public void KillingABotGivesExperienceAndLevelsCarryOver()
	{
		UserCharacter hero = Game.Offline();
		// A second hero spawned in the scene; killing it with the player as killer gives the hero
		// 50 experience.
		UserCharacter bot = CustomRefereces.Access.characterSpawner.SpawnHero("Bot", "Bot", 1, false);
		bot.userDataStorage.ReceiveDamage(true, "Player", "Bot", 1000);
		Assert.True(bot.userDataStorage.isKilled);
		Assert.Equal(50, hero.userDataStorage.currentExp);

		// A minion's kill gives no hero experience and throws nothing.
		CustomRefereces.Access.characterSpawner.SpawnHero("Other", "Other", 1, false).userDataStorage.ReceiveDamage(true, "Player_Minion0", "Other", 1000);
		Assert.Equal(50, hero.userDataStorage.currentExp);

		// 50 + 980 makes 1030; the level rises to 2 and 30 is left over, so this level took 1000.
		hero.userDataStorage.ReceiveExperience(980);
		Game.Run(0.1f);
		Assert.Equal(2, hero.userDataStorage.level);
		Assert.Equal(30, hero.userDataStorage.currentExp);
		// At level 2 the hero's maximum health is 2000 and the level shows on its status panel.
		Assert.Equal(2000, hero.userDataStorage.maximumHealth);
		Assert.Equal("2", hero.transform.Find("Status/LevelValue").GetComponent<Text>().text);
	}

	[Fact]
	public void AFallenHeadmasterEndsTheMatch()
	{
		Game.Offline();
		Game.Character("HeadMaster1").ReceiveDamage(true, "Player", "HeadMaster1", 1000);
		// 18 frames after HeadMaster1 falls, the finished screen shows a win and every Team1
		// character is killed.
		Game.Run(0.6f);
		Assert.Equal("FinishedDisplay", Game.Shown());
		Assert.StartsWith("YOURE TEAM WON", Game.Find("FinishedDisplay").transform.Find("Content/Message").GetComponent<Text>().text);
		Assert.All(Game.All<UserDataStorage>().Where(c => c.teamName == "Team1"), c => Assert.True(c.isKilled));
		// The fallen headmaster is also gone from the scene, not merely killed.
		Assert.DoesNotContain(Game.All<UserDataStorage>(), c => c.name == "HeadMaster1");

		Game.Offline();
		Game.Character("HeadMaster0").ReceiveDamage(true, "Enemy_Minion0", "HeadMaster0", 1000);
		// No frames are run here, so the loss message must already be set when HeadMaster0 falls.
		Assert.StartsWith("YOUR TEAM LOST", Game.Find("FinishedDisplay").transform.Find("Content/Message").GetComponent<Text>().text);
		Assert.True(Game.Hero.userDataStorage.isKilled);
	}

	[Fact]
	public void PlayerStatsRefreshTheStatusPanel()
	{
		// SignIn sets the player name "Tess" through the environment and authenticates only if not
		// already signed in.
		Game.SignIn();
		UserCharacter hero = Game.Offline();
		Object.FindObjectOfType<UserActions>().ShowPlayerStats();
		Assert.Equal("Tess", hero.transform.Find("Status/NameValue").GetComponent<Text>().text);
		Texture photo = hero.transform.Find("Status/PhotoValue").GetComponentInChildren<RawImage>().texture;
		Assert.NotNull(photo);
		// The hero's photo must be the very texture shown on the first user info panel.
		Assert.Same(CustomRefereces.Access.refreshUserInfos[0].userPhoto.texture, photo);
	}

	[Fact]
	public void ChatIsEchoedAndReceivedMessagesAreMarked()
	{
		Game.Offline();
		CustomChatbox chat = Object.FindObjectOfType<CustomChatbox>();
		chat.inputField.text = "hi";
		chat.SendHumanMessage();
		// Own messages go on a new line prefixed "Me: ", and the input field is emptied.
		Assert.EndsWith("\nMe: hi", chat.chatContent.text);
		Assert.Equal(string.Empty, chat.inputField.text);

		chat.ReceiveHumanMessage("Bob", "hello");
		Assert.EndsWith("\nBob: hello", chat.chatContent.text);
		// The colours are compared by ToString, so each channel must match to three decimals.
		Assert.Equal(Color.red.ToString(), chat.transform.Find("Show").GetComponent<Image>().color.ToString());
	}
}
