/*
 * Saves and loads the game's stats through Play Games saved games. Both the auto and the manual
 * path open a save by name, keeping the copy with the longest playtime when versions conflict.
 * Saving commits the text that CallbackCloudSave writes to the PlayerPrefs key "UserGameStats";
 * loading reads the bytes back and hands them on, split at colons. Every public call first checks
 * sign-in through CustomAuthentication, and all outcomes go only to the debug display of
 * ScriptInterface. The work finishes in the library's callbacks, so a public call returns before
 * the save or load is done.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Text;
using UnityEngine;

#region Class: CustomCloudSave
/// <summary>
/// Lazily created singleton. Saves the text that CallbackCloudSave puts into the PlayerPrefs key
/// "UserGameStats" and hands loaded text back to it, prefixed with the save's name. Does nothing but
/// log when the user is not signed in.
/// </summary>
public class CustomCloudSave
{
	private const string AutoSaveName = "AutoSave";

	private CustomCloudSave(){
	}

	/// <summary>
	/// Stays null until the first read of Access; after that every caller shares the one instance,
	/// which holds no other state.
	/// </summary>
	private static CustomCloudSave access = null;
	// STATIC PROPERTIES
	public static CustomCloudSave Access
	{
		get
		{
			if (access == null)
			{
				access = new CustomCloudSave();
			}
			return access;
		}
	}

	private void UpdateDebugMessage(string newMessage)
	{
		CustomRefereces.Access.scriptInterface.UpdateDebugMessage(newMessage);
	}

	private ISavedGameClient SavedGame
	{
		get { return PlayGamesPlatform.Instance.SavedGame; }
	}

	private bool CheckAuthenticated()
	{
		if (!CustomAuthentication.Access.IsAuthenticated)
		{
			UpdateDebugMessage("Sign in to use the cloud save!");
		}
		return CustomAuthentication.Access.IsAuthenticated;
	}

	public void Initialize()
	{
		UpdateDebugMessage("Custom cloud save initialized...");
	}

	public void InitiateAutoSyncData(bool toSave)
	{
		if (CheckAuthenticated())
		{
			OpenSavedGame(AutoSaveName, toSave);
		}
	}

	/// <summary>
	/// The selection UI allows creating and deleting saves only when saving. A new save is named
	/// ManualSave with a timestamp.
	/// </summary>
	public void InitiateManualSyncData(bool toSave)
	{
		if (CheckAuthenticated())
		{
			SavedGame.ShowSelectSavedGameUI(toSave ? "Save game" : "Load game", 5, toSave, toSave, (status, metadata) => {
				if (status == SelectUIStatus.SavedGameSelected)
				{
					// When the chosen metadata has no filename, a new save is named "ManualSave"
					// plus fourteen digits of local time, from the year down to the second.
					string filename = string.IsNullOrEmpty(metadata.Filename) ? "ManualSave" + DateTime.Now.ToString("yyyyMMddHHmmss") : metadata.Filename;
					OpenSavedGame(filename, toSave);
				}
				else
				{
					UpdateDebugMessage("No saved game selected: " + status);
				}
			});
		}
	}

	public void DeleteAutoSavedGame()
	{
		if (CheckAuthenticated())
		{
			// The save has to be opened first because Delete takes the metadata that the open
			// returns; a failed open deletes nothing.
			SavedGame.OpenWithAutomaticConflictResolution(AutoSaveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) => {
				if (status == SavedGameRequestStatus.Success)
				{
					SavedGame.Delete(metadata);
					UpdateDebugMessage("Auto saved game deleted!");
				}
				else
				{
					UpdateDebugMessage("Failed to open the auto saved game: " + status);
				}
			});
		}
	}

	private void OpenSavedGame(string filename, bool toSave)
	{
		SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) => {
			if (status != SavedGameRequestStatus.Success)
			{
				UpdateDebugMessage("Failed to open the saved game " + filename + ": " + status);
			}
			else if (toSave)
			{
				SaveGame(metadata);
			}
			else
			{
				LoadGame(metadata);
			}
		});
	}

	private void SaveGame(ISavedGameMetadata metadata)
	{
		// This must run before the PlayerPrefs read below, since it is what fills the key; if the
		// key is missing, GetString gives an empty string and zero bytes are committed.
		CallbackCloudSave.Access.Process_LocalDataToCloud();
		byte[] data = Encoding.UTF8.GetBytes(PlayerPrefs.GetString("UserGameStats"));
		SavedGameMetadataUpdate update = new SavedGameMetadataUpdate.Builder()
			.WithUpdatedDescription("Saved at " + DateTime.Now).Build();
		SavedGame.CommitUpdate(metadata, update, data, (status, saved) => {
			if (status == SavedGameRequestStatus.Success)
			{
				UpdateDebugMessage("Successfully saved your data to " + saved.Filename + "!");
			}
			else
			{
				UpdateDebugMessage("Failed to save your data: " + status);
			}
		});
	}

	/// <summary>
	/// Process_CloudDataToGame reads elements 1 to 5, so the save's name goes first.
	/// </summary>
	private void LoadGame(ISavedGameMetadata metadata)
	{
		SavedGame.ReadBinaryData(metadata, (status, data) => {
			if (status != SavedGameRequestStatus.Success)
			{
				UpdateDebugMessage("Failed to load your data: " + status);
			}
			else if (data == null || data.Length == 0)
			{
				UpdateDebugMessage("No saved data found!");
			}
			else
			{
				// The name is joined with a colon and everything is split again, so a save
				// "AutoSave" holding "x:y" arrives as {"AutoSave", "x", "y"}; any colon inside the
				// data also splits.
				string[] cloudData = (metadata.Filename + ":" + Encoding.UTF8.GetString(data)).Split(':');
				CallbackCloudSave.Access.Process_CloudDataToGame(cloudData);
				UpdateDebugMessage("Successfully loaded your data from " + metadata.Filename + "!");
			}
		});
	}
}
#endregion
