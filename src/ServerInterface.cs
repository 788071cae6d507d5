using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;

/// <summary>
/// Runs the online match for CallbackRealTimeMP: a hero per participant, named by its id, and each
/// received update handed to its receiver.
/// </summary>
public class ServerInterface : MonoBehaviour
{
	public void ShowCustomWaitingUI()
	{
		CustomRefereces.Access.SelectMainDisplay("WaitingDisplay").SetActive(true);
	}

	/// <summary>
	/// The field again with every participant's hero; only the local hero is initialized, and it
	/// brings its own minions.
	/// </summary>
	public void OnMatchStarted(List<Participant> participants)
	{
		CustomRefereces.Access.characterSpawner.DeleteAllCharacters();
		CustomRefereces.Access.characterSpawner.InitializeCharacters();
		foreach (Participant participant in participants) SpawnParticipant(participant);
		CustomRefereces.Access.customCameras.SwitchCamera("GameCamera");
		CustomRefereces.Access.SelectMainDisplay("GameDisplay").SetActive(true);
	}

	public void OnMatchFailed()
	{
		CustomRefereces.Access.userInterface.StartGameMatch(false);
	}

	/// <summary>
	/// Leaves the room while one is open (leaving calls this again), and shows the finished display.
	/// </summary>
	public void OnMatchFinished()
	{
		if (CustomRealTimeMP.Access.isRoomConnected) CustomRealTimeMP.Access.QuitThisGame();
		CustomRefereces.Access.SelectMainDisplay("FinishedDisplay").SetActive(true);
	}

	/// <summary>
	/// Players who join later get their hero, and this player's living minions are announced again
	/// so that they make clones of them.
	/// </summary>
	public void ConnectParticipant(List<Participant> participants)
	{
		foreach (Participant participant in participants)
			if (GameObject.Find(participant.ParticipantId) == null) SpawnParticipant(participant);
		foreach (AICharacter minion in FindObjectsOfType<AICharacter>())
			if (!minion.isClonePrefab && !minion.GetComponent<UserDataStorage>().isKilled)
				CustomRefereces.Access.userInterface.SendGameData(new string[] { "SpawnMinion", minion.name, minion.GetComponent<UserDataStorage>().teamName });
	}

	/// <summary>
	/// The heroes and minions of the players who left are removed.
	/// </summary>
	public void DisconnectParticipant(List<Participant> participants)
	{
		foreach (Participant participant in participants)
			foreach (UserDataStorage character in FindObjectsOfType<UserDataStorage>())
				if (character.name == participant.ParticipantId || character.name.StartsWith(participant.ParticipantId + "_Minion"))
					Destroy(character.gameObject);
	}

	/// <summary>
	/// Teams follow the order of the connected participants' ids, so every player agrees on them.
	/// </summary>
	private void SpawnParticipant(Participant participant)
	{
		List<string> ids = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants()
			.Select(connected => connected.ParticipantId).OrderBy(id => id, StringComparer.Ordinal).ToList();
		bool local = participant.ParticipantId == CustomRealTimeMP.Access.GetParticipantSelf().ParticipantId;
		CustomRefereces.Access.characterSpawner.SpawnHero(participant.ParticipantId, participant.DisplayName, ids.IndexOf(participant.ParticipantId) % 2, local);
	}

	/// <summary>
	/// The two flags tell the kind of update as CustomRealTimeMP sends it: game updates (message and
	/// primary), chat (message), movement (primary) and actions (neither).
	/// </summary>
	public void ReceivedGeneralUpdates(bool isMessage, bool isPrimary, Participant sender, string[] updates)
	{
		// A killed hero is still found by its sender's id: its revive arrives while it is killed.
		GameObject senderObject = GameObject.Find(sender.ParticipantId);
		UserCharacter senderHero = senderObject == null ? null : senderObject.GetComponent<UserCharacter>();
		if (!isMessage && senderHero != null)
		{
			if (isPrimary)
				senderHero.ReceivedMovementData(Convert.ToBoolean(updates[0]), ReadVector(updates, 1), ReadVector(updates, 4));
			else
				senderHero.ReceivedActionData(updates);
		}
		else if (isMessage && !isPrimary)
		{
			CustomChatbox chatbox = FindObjectOfType<CustomChatbox>();
			if (chatbox != null) chatbox.ReceiveHumanMessage(sender.DisplayName, updates[1]);
		}
		else if (isMessage)
		{
			if (updates[0] == "Damage" && Receiver<UserDataStorage>(updates[2]) != null)
				Receiver<UserDataStorage>(updates[2]).ReceiveDamage(false, updates[1], updates[2], Convert.ToInt32(updates[3]));
			if (updates[0] == "Revived" && senderHero != null)
				senderHero.userDataStorage.ReceivedRevivedData(updates);
			if (updates[0] == "EneAct" && Receiver<AICharacter>(updates[1]) != null)
				Receiver<AICharacter>(updates[1]).PerformAttack(Convert.ToInt32(updates[2]));
			if (updates[0] == "EneMove" && Receiver<AICharacter>(updates[1]) != null)
				Receiver<AICharacter>(updates[1]).PerformMovement(ReadVector(updates, 2));
			if (updates[0] == "SpawnMinion" && Receiver<AICharacter>(updates[1]) == null)
				CustomRefereces.Access.characterSpawner.SpawnMinion(updates[1], updates[2]);
		}
	}

	/// <summary>
	/// The living character of that name: a killed one lingers until it is destroyed, beside the one
	/// respawned under its name.
	/// </summary>
	private T Receiver<T>(string objectName) where T : Component
	{
		foreach (UserDataStorage character in FindObjectsOfType<UserDataStorage>())
			if (character.name == objectName && !character.isKilled) return character.GetComponent<T>();
		return null;
	}

	private Vector3 ReadVector(string[] updates, int start)
	{
		return new Vector3(Convert.ToSingle(updates[start]), Convert.ToSingle(updates[start + 1]), Convert.ToSingle(updates[start + 2]));
	}
}
