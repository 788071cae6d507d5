using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The start's scene, loaded once: the scripts' singletons outlive a scene, so every test begins at
/// the menu of the same scene and plays on from there.
/// </summary>
static class Game
{
	static Game()
	{
		Environment.SetEnvironmentVariable("GPG_PORT", "47831");
		Environment.SetEnvironmentVariable("GPG_PLAYER", null);
		Scene.Load();
	}

	public static UserInterface UI { get { return CustomRefereces.Access.userInterface; } }
	public static UserCharacter Hero { get { return UI.userCharacter; } }
	public static string Log { get { return CustomRefereces.Access.scriptInterface.debugDisplay.text; } }

	public static void Run(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds * 30)); i++) EngineHost.Frame(1f / 30);
	}

	/// <summary>Frames in real time, for a peer process, until the condition holds.</summary>
	public static void Until(Func<bool> condition, float seconds = 15)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			EngineHost.Frame(1f / 30);
			Thread.Sleep(15);
		}
	}

	public static void Menu()
	{
		UI.StartGameMatch(false);
		Run(0.1f);
	}

	/// <summary>From the menu to an offline match with the chosen hero and weapon.</summary>
	public static UserCharacter Offline(int hero = 0, int weapon = 0)
	{
		Menu();
		UI.StartCharSelect();
		Find("Character").GetComponent<UnityEngine.UI.Dropdown>().value = hero;
		Find("Weapon").GetComponent<UnityEngine.UI.Dropdown>().value = weapon;
		UI.StartGameMatch(true);
		Run(0.1f);
		return Hero;
	}

	public static void SignIn()
	{
		Environment.SetEnvironmentVariable("GPG_PLAYER", "Tess");
		if (!CustomAuthentication.Access.IsAuthenticated) CustomRefereces.Access.scriptInterface.Authentication_Initiate();
	}

	public static GameObject Find(string name)
	{
		return EngineHost.SceneObjects(true).First(g => g.name == name);
	}

	public static T[] All<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectsOfType<T>(); }

	public static string Shown()
	{
		return string.Join(",", Enumerable.Range(0, UI.transform.childCount).Select(UI.transform.GetChild)
			.Where(t => t.gameObject.activeSelf && t.GetComponent<RefereceIdentity>() != null).Select(t => t.name));
	}

	public static UserDataStorage Character(string name)
	{
		return All<UserDataStorage>().First(c => c.name == name && !c.isKilled);
	}
}
