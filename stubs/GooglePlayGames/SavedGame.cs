// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): saves kept in memory
// for the run; the selection "UI" prints them with Debug.Log and picks one itself.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using Status = GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
	public enum SelectUIStatus { SavedGameSelected = 1, UserClosedUI = 2, InternalError = -1, TimeoutError = -2, AuthenticationError = -3, BadInputError = -4 }

	public interface ISavedGameMetadata
	{
		bool IsOpen { get; }
		string Filename { get; }
		string Description { get; }
		DateTime LastModifiedTimestamp { get; }
	}

	public class SavedGameMetadataUpdate
	{
		internal string UpdatedDescription;

		/// <summary>
		/// Only the description can be set in this stub; the Play Games builder also updates the
		/// played time and a cover image.
		/// </summary>
		public class Builder
		{
			private string description;
			public Builder WithUpdatedDescription(string description) { this.description = description; return this; }
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = description }; }
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
		void Delete(ISavedGameMetadata metadata);
	}
}

namespace GooglePlayGames
{
	// A save. The client keeps closed ones and hands out copies; an open copy may be read or committed.
	internal class SavedGameMetadata : ISavedGameMetadata
	{
		public bool IsOpen { get; set; }
		public string Filename { get; set; }
		public string Description { get; set; } = "";
		public DateTime LastModifiedTimestamp { get; set; } = DateTime.Now;
		internal byte[] Data = new byte[0];
		internal SavedGameMetadata Copy(bool open) { SavedGameMetadata copy = (SavedGameMetadata)MemberwiseClone(); copy.IsOpen = open; return copy; }
	}

	internal class RunSavedGames : ISavedGameClient
	{
		private readonly PlayGamesPlatform platform;
		private readonly Dictionary<string, SavedGameMetadata> saves = new Dictionary<string, SavedGameMetadata>();

		internal RunSavedGames(PlayGamesPlatform platform) { this.platform = platform; }

		// The save behind an open metadata, and the status of a request on it.
		private Status Check(ISavedGameMetadata metadata, out SavedGameMetadata save)
		{
			save = null;
			if (!platform.SignedIn) return Status.AuthenticationError;
			return metadata != null && metadata.IsOpen && saves.TryGetValue(metadata.Filename ?? "", out save) ? Status.Success : Status.BadInputError;
		}

		/// <summary>
		/// The data source and conflict strategy are ignored here, since saves live in one
		/// in-memory dictionary and never conflict, unlike Play Games.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<Status, ISavedGameMetadata> callback)
		{
			SavedGameMetadata save;
			if (platform.SignedIn && !string.IsNullOrEmpty(filename) && !saves.ContainsKey(filename)) saves[filename] = new SavedGameMetadata { Filename = filename };
			Status status = Check(new SavedGameMetadata { Filename = filename, IsOpen = true }, out save);
			callback(status, save == null ? null : save.Copy(true));
		}

		// Picks "new save" (an empty Filename) when it may, else the latest save.
		public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
		{
			if (!platform.SignedIn) { callback(SelectUIStatus.AuthenticationError, null); return; }
			List<SavedGameMetadata> list = saves.Values.OrderByDescending(s => s.LastModifiedTimestamp).Take((int)maxDisplayedSavedGames).ToList();
			Debug.Log("[Play Games] " + uiTitle + ":" + (showCreateSaveUI ? " [new save]" : "") + string.Concat(list.Select(s => "\n  " + s.Filename + " (" + s.Description + ")")));
			if (showCreateSaveUI) callback(SelectUIStatus.SavedGameSelected, new SavedGameMetadata { Filename = "" });
			else if (list.Count > 0) callback(SelectUIStatus.SavedGameSelected, list[0].Copy(false));
			else callback(SelectUIStatus.UserClosedUI, null);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<Status, ISavedGameMetadata> callback)
		{
			SavedGameMetadata save;
			Status status = Check(metadata, out save);
			if (status == Status.Success && data == null) status = Status.BadInputError;
			if (status == Status.Success)
			{
				save.Data = (byte[])data.Clone();
				save.LastModifiedTimestamp = DateTime.Now;
				if (update != null && update.UpdatedDescription != null) save.Description = update.UpdatedDescription;
			}
			callback(status, status == Status.Success ? save.Copy(false) : null);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<Status, byte[]> callback)
		{
			SavedGameMetadata save;
			Status status = Check(metadata, out save);
			callback(status, save == null ? null : (byte[])save.Data.Clone());
		}

		public void Delete(ISavedGameMetadata metadata)
		{
			if (platform.SignedIn && metadata != null) saves.Remove(metadata.Filename ?? "");
		}
	}
}
