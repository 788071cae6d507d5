/*
 * Drives the menu's service buttons through the shared ScriptInterface in a single game copy:
 * sign-in, achievements, leaderboards, cloud save, purchases, ads, the debug display and the mesh
 * combiner. Each test reads its outcome from Game.Log, where the newest message comes first, so
 * most checks use StartsWith. Most tests begin from Game.Menu(). Because Authentication_Initiate
 * signs out when already signed in, tests that need a signed-out start call it only when
 * IsAuthenticated holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
	private static ScriptInterface Hub { get { return CustomRefereces.Access.scriptInterface; } }

	private static Dropdown Choice(string name) { return Game.Find(name).GetComponent<Dropdown>(); }

	[Fact]
	public void SignInNeedsAPlayerAndShowsTheirNameAndPhoto()
	{
		Game.Menu();
		// Initiate toggles the sign-in state, so this puts the test in a signed-out state whatever
		// earlier tests left.
		if (CustomAuthentication.Access.IsAuthenticated) Hub.Authentication_Initiate();
		// With GPG_PLAYER cleared there is no player to sign in as, so the next attempt fails and
		// the button keeps reading SIGN IN.
		Environment.SetEnvironmentVariable("GPG_PLAYER", null);
		Hub.Authentication_Initiate();
		Assert.StartsWith("> Authentication failed!", Game.Log);
		Assert.Equal("SIGN IN", Game.Find("SignIn").GetComponentInChildren<Text>().text);

		Game.SignIn();
		Assert.Contains("> Authentication succeeded!", Game.Log);
		Assert.Contains("> Successfully inquired your User Stats!", Game.Log);
		Assert.Equal("SIGN OUT", Game.Find("SignIn").GetComponentInChildren<Text>().text);
		Assert.Equal("Tess", CustomRefereces.Access.refreshUserInfos[0].userName.text);
		Texture photo = CustomRefereces.Access.refreshUserInfos[0].userPhoto.texture;
		Assert.Equal(8, photo.width);
		// The photo is checked by width and by the first two bytes of its converted form, not
		// pixel by pixel.
		Assert.Equal(new byte[] { 0xFF, 0xD8 }, CustomTexture.Access.ConvertToBytes((Texture2D)photo).Take(2));
		Assert.Equal("True", PlayerPrefs.GetString("PlayerStats_Validity"));

		// A second Initiate while signed in signs out and resets the button text.
		Hub.Authentication_Initiate();
		Assert.StartsWith("> Deauthentication succeeded!", Game.Log);
		Assert.Equal("SIGN IN", Game.Find("SignIn").GetComponentInChildren<Text>().text);
	}

	[Fact]
	public void AchievementsAreReportedOnlyWhenSignedIn()
	{
		Game.Menu();
		if (CustomAuthentication.Access.IsAuthenticated) Hub.Authentication_Initiate();
		Hub.Achievement_Unlock(Choice("Achievements"));
		string before = Game.Log;
		Hub.Achievemnt_Increment(Choice("Achievements"));
		// Signed out, reporting adds no message, so the log after the increment equals the log
		// captured before it.
		Assert.Equal(before, Game.Log);

		Game.SignIn();
		Hub.Achievement_Unlock(Choice("Achievements"));
		Assert.StartsWith("> You successfully report a regular achievement!", Game.Log);
		Hub.Achievemnt_Increment(Choice("Achievements"));
		Assert.StartsWith("> You successfully report a incremental achievement!", Game.Log);
		Hub.Achievement_ShowSingle(Choice("Achievements"));
		Assert.StartsWith("> Successfully shown an achievements!", Game.Log);
		Hub.Achievement_ShowMulti();
		Assert.StartsWith("> Preparing to show all achievements", Game.Log);
	}

	[Fact]
	public void ScoresAreReportedAndLoaded()
	{
		Game.SignIn();
		// The reported score comes from the offline character's level: level 3 gives "score of 3",
		// and loading lists p_Tess with score 3 at rank 1.
		Game.Offline().userDataStorage.level = 3;
		Hub.Leaderboard_ReportScore(0);
		Assert.StartsWith("> You successfully reported a score of 3!", Game.Log);
		Hub.Leaderboard_LoadScores(Choice("Leaderboards"));
		Assert.StartsWith("> " + "     User: p_Tess Score: 3 Rank: 1", Game.Log);
		Hub.Leaderboard_ShowSingle(Choice("Leaderboards"));
		Hub.Leaderboard_ShowMulti();
		Assert.StartsWith("> Preparing to show all leaderboards", Game.Log);
	}

	[Fact]
	public void TheFormIsSavedToTheCloudAndReadBack()
	{
		Game.Menu();
		Game.SignIn();
		Transform form = Game.Find("LocalSavedContent").transform;
		Text shown = Game.Find("CloudSavedContent").transform.Find("Content").GetComponent<Text>();
		// Gender option 1 is written as "Female" in the read-back sentence, and the other fields
		// read back as their name plus "1".
		Action<string> fill = name =>
		{
			foreach (string field in new[] { "Name", "Age", "Skills", "Note" }) form.Find(field).GetComponent<InputField>().text = field == "Name" ? name : field + "1";
			form.Find("Gender").GetComponent<Dropdown>().value = 1;
		};

		fill("Auto");
		// true saves and false loads; the auto and manual slots are separate, so loading auto
		// after the manual save still shows "Auto".
		Hub.CloudSave_AutoIniteractions(true);
		fill("Manual");
		Hub.CloudSave_ManualInteraction(true);
		Hub.CloudSave_AutoIniteractions(false);
		Assert.Contains("Your name is Auto with the age of Age1. You are a Female, having the skill of Skills1. You also noted that Note1.", shown.text);
		Hub.CloudSave_ManualInteraction(false);
		Assert.Contains("Your name is Manual", shown.text);

		// After the auto slot is deleted, loading it reports that nothing was saved.
		Hub.CloudSave_AutoDelete();
		Hub.CloudSave_AutoIniteractions(false);
		Assert.StartsWith("> No saved data found!", Game.Log);
	}

	[Fact]
	public void PurchasesOfTheButtonsProductEndUnpaid()
	{
		Game.Menu();
		Hub.InApp_BuyConsumable(0);
		Assert.StartsWith("> IAP purchase failed: potion, reason: PaymentDeclined", Game.Log);
		// Approval covers only the next purchase; without it the consumable above is declined.
		StoreStandIn.ApproveNextPurchaseForTest();
		Hub.InApp_BuySubscription(0);
		Assert.StartsWith("> IAP purchase succeeded: vip_monthly", Game.Log);
	}

	[Fact]
	public void EveryAdButtonShowsItsOutcome()
	{
		Game.Menu();
		// Exceptions recorded by EngineHost are counted before and after, so a throwing ad
		// callback fails the test even when its messages appear.
		int thrown = EngineHost.exceptions.Count;
		Hub.AdsAdmob_BannerviewShow();
		Assert.StartsWith("> HandleAdLoaded event received.", Game.Log);
		Hub.AdsAdmob_BannerviewDestroy();
		Hub.AdsAdmob_InterstitiaShow();
		Assert.Contains("> HandleInterstitialClosed event received\n> HandleInterstitialOpened event received\n", Game.Log);
		Hub.AdsAdmob_ShowRewardVideo();
		Assert.Contains("> HandleRewardBasedVideoRewarded event received for 1 coins", Game.Log);
		Hub.AdsUnity_ShowSkippedVideoAds();
		// Another message follows the success message, so it is the second line of the log, not
		// the first.
		Assert.Contains("> The skipped video ads was successfully shown.", Game.Log.Split('\n')[1]);
		Hub.AdsUnity_ShowRewardVideoAds();
		Assert.Contains("> The reward video ads was successfully shown.", Game.Log.Split('\n')[1]);
		Assert.Equal(thrown, EngineHost.exceptions.Count);
	}

	[Fact]
	public void AnInterstitialOffersTheSettingsProductWhichEndsUnpaid()
	{
		Game.Menu();
		Hub.debugDisplay.text = string.Empty;
		// Purchase progress is written to the console, not the log, so the console is captured;
		// the finally block restores it and clears the variable for later tests.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			Environment.SetEnvironmentVariable("ADMOB_IAP_SKU", "other.sku");
			Hub.AdsAdmob_InterstitiaShow();
			Assert.Contains("> SKU has not been found! SKU: other.sku", Game.Log);
			Environment.SetEnvironmentVariable("ADMOB_IAP_SKU", "android.test.purchased");
			Hub.AdsAdmob_InterstitiaShow();
			Assert.Contains("Purchase of android.test.purchased not paid", output.ToString());
			Assert.DoesNotContain("Purchase Succeeded!", Game.Log);

			// Without this approval the purchase ends unpaid, as the second show proved.
			GoogleMobileAds.Api.InterstitialAd.ApproveNextPurchaseForTest();
			Hub.AdsAdmob_InterstitiaShow();
			Assert.Contains("> Purchase Succeeded! Credit user here.", Game.Log);
			Assert.Contains("Purchase of android.test.purchased finished.", output.ToString());
		}
		finally
		{
			Console.SetOut(console);
			Environment.SetEnvironmentVariable("ADMOB_IAP_SKU", null);
		}
	}

	[Fact]
	public void TheDebugDisplayClearsPast68Messages()
	{
		Game.Menu();
		Hub.debugDisplay.text = string.Empty;
		// Sixty-eight messages still fit: the newest, "> message 68", leads the display.
		for (int i = 1; i <= 68; i++) Hub.UpdateDebugMessage("message " + i);
		Assert.StartsWith("> message 68\n", Game.Log);
		// The 69th clears the display, leaving only that message and the clearing notice, neither
		// with a "> " prefix.
		Hub.UpdateDebugMessage("message 69");
		Assert.Equal("message 69\nDebug message had been clear!", Game.Log);
	}

	[Fact]
	public void TheMeshCombinerMergesEachTargetInWorldSpace()
	{
		Game.Menu();
		Game.Find("Environment").GetComponent<CustomMeshCombiner>().CombineMultiMesh();
		// Only direct children of Environment are the combined meshes, one per combine target,
		// hence two.
		MeshFilter[] merged = Game.Find("Environment").GetComponentsInChildren<MeshFilter>()
			.Where(f => f.transform.parent.name == "Environment").ToArray();
		Assert.Equal(2, merged.Length);
		Mesh rocks = merged[0].sharedMesh;
		Assert.Equal(12, rocks.vertices.Length);
		// Indices are offset by the vertices merged before them: the part starting at vertex 8 has
		// local indices 0,1,2,0,2,3 shifted by 8, giving 8,9,10,8,10,11.
		Assert.Equal(new[] { 8, 9, 10, 8, 10, 11 }, rocks.triangles.Skip(12));
		// Vertices are stored in world space, so positions include each source's transform.
		Assert.Equal(new Vector3(-8, 0, -5), rocks.vertices[0]);
		Assert.Equal(new Vector3(-3, 1, 10), merged[1].sharedMesh.vertices[6]);
	}
}
