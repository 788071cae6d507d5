using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#region Class: CustomRealTimeMP
/// <summary>
/// Lazily created singleton and the listener of the real-time room; every room event goes on to
/// CallbackRealTimeMP. Updates travel as one UTF-8 message: their kind, then the entries, joined by a
/// separator that typed text can't hold. The kind gives the two flags of ReceivedGameUpdates.
/// </summary>
public class CustomRealTimeMP : RealTimeMultiplayerListener
{
	private const char Separator = '\u001f';
	private const string GameKind = "G", MessageKind = "H", MovementKind = "M", ActionKind = "A";
	// The last invitation received, answered by AcceptInvitation or DeclineInvitation.
	private Invitation invitation;

	private CustomRealTimeMP(){
	}

	private static CustomRealTimeMP access = null;
	// STATIC PROPERTIES
	public static CustomRealTimeMP Access
	{
		get
		{
			if (access == null)
			{
				access = new CustomRealTimeMP();
			}
			return access;
		}
	}

	private void UpdateDebugMessage(string newMessage)
	{
		CustomRefereces.Access.scriptInterface.UpdateDebugMessage(newMessage);
	}

	private IRealTimeMultiplayerClient RealTime
	{
		get { return PlayGamesPlatform.Instance.RealTime; }
	}

	public void Initialize()
	{
		UpdateDebugMessage("Custom real time multiplayer initialized...");
	}

	public bool isRoomConnected
	{
		get { return RealTime.IsRoomConnected(); }
	}

	public Participant GetParticipantSelf()
	{
		return RealTime.GetSelf();
	}

	/// <summary>
	/// The invitation delegate handed to Play Games by CustomAuthentication.
	/// </summary>
	public void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
	{
		this.invitation = invitation;
		UpdateDebugMessage("Invitation received from " + invitation.Inviter.DisplayName + "!");
		if (shouldAutoAccept)
		{
			CallbackRealTimeMP.Access.ShowAutoInvitesAccept(invitation);
			RealTime.AcceptInvitation(invitation.InvitationId, this);
		}
		else
		{
			CallbackRealTimeMP.Access.ShowManualInvitesAccept(invitation);
		}
	}

	public void CreateQuickGame()
	{
		UpdateDebugMessage("Looking for a quick game...");
		RealTime.CreateQuickGame(1, 1, 0, this);
	}

	public void CreateCustomGame()
	{
		UpdateDebugMessage("Inviting a player to a game...");
		RealTime.CreateWithInvitationScreen(1, 1, 0, this);
	}

	public void QuitThisGame()
	{
		RealTime.LeaveRoom();
	}

	/// <summary>
	/// The inbox takes the newest invitation, the one kept here, which is then used up.
	/// </summary>
	public void ShowInvitations()
	{
		invitation = null;
		RealTime.AcceptFromInbox(this);
	}

	public void AcceptInvitation()
	{
		if (invitation == null)
		{
			UpdateDebugMessage("There is no invitation to accept!");
			return;
		}
		CallbackRealTimeMP.Access.HideManualInvitation();
		RealTime.AcceptInvitation(invitation.InvitationId, this);
		invitation = null;
	}

	public void DeclineInvitation()
	{
		if (invitation != null)
		{
			RealTime.DeclineInvitation(invitation.InvitationId);
			UpdateDebugMessage("You declined the invitation of " + invitation.Inviter.DisplayName + "!");
			invitation = null;
		}
		CallbackRealTimeMP.Access.HideManualInvitation();
		CustomRefereces.Access.SelectMainDisplay("MenuDisplay").SetActive(true);
	}

	public void SendMessageUpdates(string[] updates)
	{
		Send(true, MessageKind, updates);
	}

	public void SendGameUpdates(string[] updates)
	{
		Send(true, GameKind, updates);
	}

	public void SendMovementUpdates(string[] updates)
	{
		Send(false, MovementKind, updates);
	}

	public void SendActionUpdates(string[] updates)
	{
		Send(true, ActionKind, updates);
	}

	private void Send(bool reliable, string kind, string[] updates)
	{
		string message = kind;
		foreach (string update in updates)
		{
			message += Separator + update;
		}
		RealTime.SendMessageToAll(reliable, Encoding.UTF8.GetBytes(message));
	}

	// LISTENER: Play Games calls these on the main thread.
	public void OnRoomSetupProgress(float percent)
	{
		CallbackRealTimeMP.Access.OnSetupRoomProgress();
	}

	public void OnRoomConnected(bool success)
	{
		CallbackRealTimeMP.Access.OnRoomConnected(success, RealTime.GetConnectedParticipants());
	}

	public void OnLeftRoom()
	{
		CallbackRealTimeMP.Access.OnLeftRoom();
	}

	public void OnParticipantLeft(Participant participant)
	{
		CallbackRealTimeMP.Access.OnParticipantLeft(participant);
	}

	public void OnPeersConnected(string[] participantIds)
	{
		CallbackRealTimeMP.Access.OnPeerConnected(Participants(participantIds));
	}

	public void OnPeersDisconnected(string[] participantIds)
	{
		CallbackRealTimeMP.Access.OnPeerDisconnected(Participants(participantIds));
	}

	// Participants the client no longer knows are made from their ids.
	private Participant FindParticipant(string participantId)
	{
		return RealTime.GetParticipant(participantId) ?? new Participant(participantId, participantId);
	}

	private List<Participant> Participants(string[] participantIds)
	{
		return participantIds.Select(FindParticipant).ToList();
	}

	public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
	{
		string[] entries = Encoding.UTF8.GetString(data).Split(Separator);
		string kind = entries[0];
		bool isMessage = kind == GameKind || kind == MessageKind;
		bool isPrimary = kind == GameKind || kind == MovementKind;
		CallbackRealTimeMP.Access.ReceivedGameUpdates(isMessage, isPrimary, FindParticipant(senderId), entries.Skip(1).ToArray());
	}
}
#endregion
