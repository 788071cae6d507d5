// Stand-in for Google Play Games services (GooglePlayGames): sign-in of the player named by GPG_PLAYER,
// stats of this run, achievements and leaderboards kept for the run and "shown" with Debug.Log, saved
// games (SavedGame.cs) and loopback real-time rooms (RealTime.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

	public enum CommonStatusCodes { SuccessCached = -1, Success = 0, SignInRequired = 4, NetworkError = 7, InternalError = 8 }

	// -1 is "not known".
	public class PlayerStats
	{
		public bool Valid;
		public int NumberOfPurchases = -1, DaysSinceLastPlayed = -1, NumberOfSessions = -1;
		public float AvgSessonLength = -1;
		public bool HasNumberOfPurchases() { return NumberOfPurchases != -1; }
		public bool HasDaysSinceLastPlayed() { return DaysSinceLastPlayed != -1; }
	}

	public class PlayGamesClientConfiguration
	{
		internal InvitationReceivedDelegate InvitationDelegate;

		public class Builder
		{
			private readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();
			public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate) { config.InvitationDelegate = invitationDelegate; return this; }
			public Builder RequireGooglePlus() { return this; }
			/// <summary>
			/// EnableSavedGames does nothing in this stub, which opens saved games anyway; in the
			/// plugin, saved games need it.
			/// </summary>
			public Builder EnableSavedGames() { return this; }
			public PlayGamesClientConfiguration Build() { return config; }
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		private readonly PlayGamesPlatform platform;
		private int sessions;
		private double endedMinutes;
		private DateTime sessionStart;

		internal PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

		public bool authenticated { get; private set; }
		public string userName { get; private set; } = "";
		public string id { get; private set; } = "";

		// Signs in the player named by GPG_PLAYER; fails when it is unset or empty.
		public void Authenticate(Action<bool> callback)
		{
			string name = Environment.GetEnvironmentVariable("GPG_PLAYER");
			if (!authenticated && !string.IsNullOrEmpty(name))
			{
				userName = name;
				id = "p_" + name;
				authenticated = true;
				sessions++;
				sessionStart = DateTime.Now;
				platform.Loopback.Join(new Participant(id, name));
			}
			if (!authenticated) Debug.Log("[Play Games] Sign-in failed: GPG_PLAYER is not set.");
			// The callback runs at once on the caller's thread; in Play Games, sign-in completes
			// later and may show its own UI.
			if (callback != null) callback(authenticated);
		}

		internal void SignOut()
		{
			if (authenticated) endedMinutes += (DateTime.Now - sessionStart).TotalMinutes;
			authenticated = false;
			userName = id = "";
		}

		public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
		{
			double minutes = endedMinutes + (DateTime.Now - sessionStart).TotalMinutes;
			// Purchases and days since last played are fixed at zero here, where Play Games
			// reports them from the player's history.
			callback(authenticated ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired, !authenticated ? new PlayerStats() : new PlayerStats
			{
				Valid = true, NumberOfPurchases = 0, DaysSinceLastPlayed = 0, NumberOfSessions = sessions, AvgSessonLength = (float)(minutes / sessions)
			});
		}
	}

	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform instance;
		private static bool activated;
		internal PlayGamesClientConfiguration Config;
		internal readonly LoopbackRealTime Loopback;
		private readonly PlayGamesLocalUser user;
		private readonly RunSavedGames savedGames;
		private readonly Dictionary<string, double> achievements = new Dictionary<string, double>();  // percent, or steps
		private readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

		private PlayGamesPlatform(PlayGamesClientConfiguration config)
		{
			Config = config;
			user = new PlayGamesLocalUser(this);
			Loopback = new LoopbackRealTime(this);
			savedGames = new RunSavedGames(this);
		}

		public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform(new PlayGamesClientConfiguration())); } }
		public static void InitializeInstance(PlayGamesClientConfiguration config) { Instance.Config = config; }

		// Makes Play Games the Social platform and adds the object whose Update runs the room callbacks.
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			if (!activated)
			{
				activated = true;
				new GameObject("PlayGamesDispatcher").AddComponent<PlayGamesDispatcher>();
			}
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }
		public IRealTimeMultiplayerClient RealTime { get { return Loopback; } }
		public ISavedGameClient SavedGame { get { return savedGames; } }
		internal bool SignedIn { get { return user.authenticated; } }

		public void Authenticate(ILocalUser localUser, Action<bool> callback) { localUser.Authenticate(callback); }
		public string GetUserDisplayName() { return user.userName; }

		/// <summary>
		/// A local placeholder file takes the place of the player's avatar, which Play Games serves
		/// from its own servers.
		/// </summary>
		public string GetUserImageUrl() { return SignedIn ? new Uri(Path.Combine(AppContext.BaseDirectory, "placeholder.png")).AbsoluteUri : null; }
		public void SignOut() { Loopback.Quit(); user.SignOut(); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Achieve(achievementID, old => Math.Min(100, Math.Max(old, progress)), callback);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Achieve(achievementID, old => old + steps, callback);
		}

		private void Achieve(string achievementID, Func<double, double> change, Action<bool> callback)
		{
			bool ok = SignedIn && !string.IsNullOrEmpty(achievementID);
			double old;
			achievements.TryGetValue(achievementID ?? "", out old);
			if (ok) achievements[achievementID] = change(old);
			if (callback != null) callback(ok);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[Play Games] Achievements of " + user.userName + ":" + string.Concat(achievements.Select(a => "\n  " + a.Key + ": " + a.Value)));
		}

		// A board keeps each player's best score.
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = SignedIn && !string.IsNullOrEmpty(board);
			if (ok)
			{
				Dictionary<string, long> scores;
				if (!boards.TryGetValue(board, out scores)) boards[board] = scores = new Dictionary<string, long>();
				long old;
				// A higher score always wins here; a Play Games leaderboard may instead be set to
				// rank lower scores first.
				if (!scores.TryGetValue(user.id, out old) || score > old) scores[user.id] = score;
			}
			if (callback != null) callback(ok);
		}

		public void LoadScores(string leaderboardID, Action<IScore[]> callback)
		{
			callback(SignedIn ? Scores(leaderboardID) : new IScore[0]);
		}

		private IScore[] Scores(string board)
		{
			Dictionary<string, long> scores;
			if (board == null || !boards.TryGetValue(board, out scores)) return new IScore[0];
			return scores.OrderByDescending(s => s.Value)
				.Select((s, i) => (IScore)new Score { leaderboardID = board, userID = s.Key, value = s.Value, rank = i + 1 }).ToArray();
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("[Play Games] Leaderboards: " + boards.Count);
			foreach (string board in boards.Keys) ShowLeaderboardUI(board);
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			Debug.Log("[Play Games] Leaderboard " + leaderboardId + ":" + string.Concat(Scores(leaderboardId).Select(s => "\n  #" + s.rank + " " + s.userID + " " + s.value)));
		}

		private class Score : IScore
		{
			public string leaderboardID { get; set; }
			public long value { get; set; }
			public string userID { get; set; }
			public int rank { get; set; }
		}
	}
}
