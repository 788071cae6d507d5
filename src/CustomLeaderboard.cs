/*
 * Wraps the leaderboard calls of Play Games and Unity's Social API, each of them gated by a
 * sign-in check. The only score reported is the level of the local hero, sent to the leaderboard
 * id picked by index. The show calls open the platform's own UI. Loading writes a header line and
 * then one debug line per score.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

#region Class: CustomLeaderboard
/// <summary>
/// Lazily created singleton. index must be valid for scriptInterface.leaderboardIds. Does nothing but
/// log when the user is not signed in.
/// </summary>
public class CustomLeaderboard
{
	private CustomLeaderboard(){
	}

	private static CustomLeaderboard access = null;
	// STATIC PROPERTIES
	public static CustomLeaderboard Access
	{
		get
		{
			if (access == null)
			{
				access = new CustomLeaderboard();
			}
			return access;
		}
	}

	private void UpdateDebugMessage(string newMessage)
	{
		CustomRefereces.Access.scriptInterface.UpdateDebugMessage(newMessage);
	}

	private bool CheckAuthenticated()
	{
		if (!CustomAuthentication.Access.IsAuthenticated)
		{
			UpdateDebugMessage("Sign in to use the leaderboards!");
		}
		return CustomAuthentication.Access.IsAuthenticated;
	}

	/// <summary>
	/// The score is the level of the local hero.
	/// </summary>
	public void ReportScoreLeaderboard(int index)
	{
		if (CheckAuthenticated())
		{
			// CharacterSpawner.SpawnHero sets this for the local hero, so it is null until a match
			// has started.
			UserCharacter hero = CustomRefereces.Access.userInterface.userCharacter;
			if (hero == null)
			{
				UpdateDebugMessage("Play a match to get a score!");
				return;
			}
			string leaderboardId = CustomRefereces.Access.scriptInterface.leaderboardIds[index];
			// The level is widened to long for ReportScore; a hero at level 3 reports a score of
			// 3.
			long score = hero.userDataStorage.level;
			Social.ReportScore(score, leaderboardId, (bool success) => {
				if (success)
				{
					UpdateDebugMessage("You successfully reported a score of " + score + "!");
				}
				else
				{
					UpdateDebugMessage("Failed in reporting a score!");
				}
			});
		}
	}

	public void ShowSingleLeaderboard(int index)
	{
		if (CheckAuthenticated())
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI(CustomRefereces.Access.scriptInterface.leaderboardIds[index]);
			// The message is written just after the UI is requested, not once the UI has appeared.
			UpdateDebugMessage("Preparing to show a leaderboard. Please Wait...");
		}
	}

	public void LoadSingleLeaderboard(int index)
	{
		if (CheckAuthenticated())
		{
			string leaderboardId = CustomRefereces.Access.scriptInterface.leaderboardIds[index];
			Social.LoadScores(leaderboardId, (IScore[] scores) => {
				// An empty result still writes the header line, as "Loaded 0 score(s) of ...", and
				// nothing more.
				UpdateDebugMessage("Loaded " + scores.Length + " score(s) of " + leaderboardId + ":");
				foreach (IScore score in scores)
				{
					UpdateDebugMessage("     User: " + score.userID + " Score: " + score.value + " Rank: " + score.rank);
				}
			});
		}
	}

	public void ShowAllLeaderboard()
	{
		if (CheckAuthenticated())
		{
			Social.ShowLeaderboardUI();
			UpdateDebugMessage("Preparing to show all leaderboards. Please Wait...");
		}
	}
}
#endregion
