using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// This process is one copy of the game (Tess, Team0 by the order of the ids); the other copy is the
/// start in a child process (Zed), played through its standard input on the same loopback port.
/// </summary>
public class MultiplayerTests
{
	private sealed class Copy : IDisposable
	{
		private readonly Process process;
		private readonly StringBuilder output = new StringBuilder();

		public Copy(string player)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
			{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			start.Environment["GPG_PLAYER"] = player;
			start.Environment["GPG_PORT"] = Environment.GetEnvironmentVariable("GPG_PORT");
			process = Process.Start(start);
			process.OutputDataReceived += (sender, line) => { lock (output) output.AppendLine(line.Data); };
			process.BeginOutputReadLine();
		}

		public void Say(string command) { process.StandardInput.WriteLine(command); }

		/// <summary>Runs both copies until the condition holds, the other one a little at a time.</summary>
		public void Until(Func<bool> condition)
		{
			Stopwatch asked = Stopwatch.StartNew();
			Game.Until(() =>
			{
				if (condition()) return true;
				if (asked.ElapsedMilliseconds > 300)
				{
					Say("wait 0.2");
					Say("look");
					asked.Restart();
				}
				return false;
			});
		}

		/// <summary>Until what the other copy shows matches and the match is accepted.</summary>
		public void Expect(string pattern, Func<Match, bool> accept = null)
		{
			lock (output) output.Clear();
			Until(() =>
			{
				Match found;
				lock (output) found = Regex.Matches(output.ToString(), pattern).LastOrDefault();
				return found != null && (accept == null || accept(found));
			});
		}

		/// <summary>Until the other copy shows the pattern, this copy standing still.</summary>
		public void Await(string pattern)
		{
			lock (output) output.Clear();
			Say("wait 0.5");
			Say("look");
			Assert.True(SpinWait.SpinUntil(() => { lock (output) return Regex.IsMatch(output.ToString(), pattern); }, 15000));
		}

		public void Dispose() { process.Kill(); }
	}

	private static ScriptInterface Hub { get { return CustomRefereces.Access.scriptInterface; } }

	private static Copy JoinLobby()
	{
		Game.Menu();
		Game.SignIn();
		Copy zed = new Copy("Zed");
		zed.Say("click ScriptInterface Authentication_Initiate");
		zed.Expect("Authentication succeeded!");
		return zed;
	}

	[Fact]
	public void TwoCopiesPlayAQuickGameToItsEnd()
	{
		using (Copy zed = JoinLobby())
		{
			Hub.RealTime_StartQuickGame();
			zed.Say("click ScriptInterface RealTime_StartQuickGame");
			zed.Until(() => CustomRealTimeMP.Access.isRoomConnected && GameObject.Find("p_Zed") != null);
			Assert.Equal("GameDisplay", Game.Shown());
			Assert.True(GameObject.Find("p_Zed").GetComponent<UserCharacter>().isClonePrefab);
			Assert.Equal("Zed", GameObject.Find("p_Zed").transform.Find("Status/NameValue").GetComponent<Text>().text);
			zed.Expect("p_Tess Team0");
			zed.Until(() => GameObject.Find("p_Zed_Minion0") != null);
			AICharacter minion = GameObject.Find("p_Zed_Minion0").GetComponent<AICharacter>();
			Vector3 appeared = minion.transform.position;
			Assert.True(minion.isClonePrefab);
			zed.Until(() => Vector3.Distance(minion.transform.position, appeared) > 0.5f);
			Assert.Equal(new Vector3(0, 0, 10), GameObject.Find("p_Zed").transform.position);

			Action samePlace = () => zed.Expect(@"p_Tess Team0 .* at \((\S+), \S+, (\S+)\)", position =>
				Math.Abs(float.Parse(position.Groups[1].Value) - Game.Hero.transform.position.x) < 0.2f
				&& Math.Abs(float.Parse(position.Groups[2].Value) - Game.Hero.transform.position.z) < 0.2f);
			// Stopping before the centre, the hero coasts across it: the clone turns from the opposite side.
			EngineHost.SetAxis("Vertical", 1);
			zed.Until(() => Game.Hero.transform.position.z > -1);
			EngineHost.SetAxis("Vertical", 0);
			samePlace();
			Assert.True(Game.Hero.transform.position.z > 1);
			// Moving while attacking: both copies keep the hero in the same place.
			EngineHost.PressKey(KeyCode.Keypad5);
			EngineHost.SetAxis("Horizontal", 1);
			Game.Run(0.9f);
			EngineHost.SetAxis("Horizontal", 0);
			zed.Expect(@"p_Tess Team0 .* Attack\b");
			samePlace();

			Game.Character("p_Zed").ReceiveDamage(true, "p_Tess", "p_Zed", 1200);
			Assert.Equal(50, Game.Hero.userDataStorage.currentExp);
			zed.Expect("p_Zed Team1 health 0/1000 .* killed");
			zed.Say("click Actions Revived");
			zed.Until(() => Game.All<UserDataStorage>().Any(c => c.name == "p_Zed" && !c.isKilled));

			zed.Say("type Chatbox/Input hello");
			zed.Say("click Chatbox SendHumanMessage");
			Text chat = UnityEngine.Object.FindObjectOfType<CustomChatbox>().chatContent;
			zed.Until(() => chat.text.EndsWith("Zed: hello"));
			UnityEngine.Object.FindObjectOfType<CustomChatbox>().inputField.text = "hi";
			UnityEngine.Object.FindObjectOfType<CustomChatbox>().SendHumanMessage();
			zed.Expect("Tess: hi");

			Game.Character("p_Tess_Minion0").GetComponent<AICharacter>().PerformAttack(3);
			zed.Expect(@"p_Tess_Minion0 Team0 .* AttackB");

			// Zed leaves and quick-games again: the minions already running reach his copy.
			zed.Say("click ScriptInterface RealTime_QuitCurrentGame");
			zed.Until(() => GameObject.Find("p_Zed") == null);
			zed.Say("click ScriptInterface RealTime_StartQuickGame");
			zed.Until(() => GameObject.Find("p_Zed") != null);
			zed.Expect(@"p_Tess_Minion0 Team0");
			zed.Expect(@"p_Tess_Minion1 Team0");

			Game.Character("HeadMaster1").ReceiveDamage(true, "p_Tess", "HeadMaster1", 1000);
			Assert.Equal("FinishedDisplay", Game.Shown());
			zed.Expect("YOUR TEAM LOST");
			zed.Until(() => !CustomRealTimeMP.Access.isRoomConnected);
		}
	}

	[Fact]
	public void AnInvitationCanBeDeclinedOrAccepted()
	{
		using (Copy zed = JoinLobby())
		{
			zed.Say("click ScriptInterface RealTime_StartCustomGame");
			zed.Until(() => Game.Shown() == "InvitesDisplay");
			Assert.Equal("YOU HAD BEEN INVITED TO A MATCH \nWITH Zed", Game.Find("InvitesDisplay").transform.Find("Content/Message").GetComponent<Text>().text);
			Hub.RealTime_AcceptInvitation(false);
			Assert.Equal("MenuDisplay", Game.Shown());
			zed.Expect("Tess had declined your invitation!");

			zed.Say("click ScriptInterface RealTime_StartCustomGame");
			zed.Until(() => Game.Shown() == "InvitesDisplay");
			Hub.RealTime_AcceptInvitation(true);
			zed.Until(() => GameObject.Find("p_Zed_Minion1") != null);
			zed.Expect("p_Tess Team0");

			// Taken from the inbox, the invitation is used up: a later accept leaves the match alone.
			// The room and Zed's minions arrive in one frame, on a field still holding their old clones.
			Hub.RealTime_QuitCurrentGame();
			zed.Say("click ScriptInterface RealTime_StartCustomGame");
			zed.Until(() => Game.Shown() == "InvitesDisplay");
			Assert.NotNull(GameObject.Find("p_Zed_Minion1"));
			Hub.RealTime_ShowInvitations();
			zed.Await("display GameDisplay");
			Game.Run(0.1f);
			zed.Until(() => CustomRealTimeMP.Access.isRoomConnected && GameObject.Find("p_Zed_Minion0") != null && GameObject.Find("p_Zed_Minion1") != null);
			Hub.RealTime_AcceptInvitation(true);
			Game.Run(0.5f);
			Assert.True(CustomRealTimeMP.Access.isRoomConnected);
			Assert.Equal("GameDisplay", Game.Shown());
			Hub.RealTime_QuitCurrentGame();
			Assert.Equal("FinishedDisplay", Game.Shown());
		}
	}
}
