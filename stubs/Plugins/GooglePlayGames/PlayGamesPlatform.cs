// Stand-in for the Google Play Games plug-in for Unity (namespaces GooglePlayGames, .BasicApi, .BasicApi.SavedGame).
// A stand-in written from the game's calls in src/ (SaveManager, TableOfResults), not a copy of the plug-in. A sign-in
// service: it never signs in by itself, and while signed out every call answers failure. Only a test signs it in
// (SignInForTest); then saved games open, read and commit in memory, and achievements are kept in memory,
// all for the life of the process (across scene loads). Callbacks are answered at once, within the call.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        readonly Dictionary<string, int> achievementSteps = new Dictionary<string, int>();

        PlayGamesPlatform() => SavedGame = new MemorySavedGameClient(this);

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public ISavedGameClient SavedGame { get; }

        public bool IsAuthenticated() => SignedIn;

        /// <summary>Asks to sign in: nobody can sign in here, so it answers whether a test has signed in already.</summary>
        public void Authenticate(Action<bool> callback) => callback?.Invoke(SignedIn);

        /// <summary>Stand-in only, called by tests alone: signs the player in.</summary>
        public void SignInForTest() => SignedIn = true;

        /// <summary>Stand-in only, called by tests alone: signs the player out (what was saved stays).</summary>
        public void SignOutForTest() => SignedIn = false;

        internal bool SignedIn { get; private set; }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            if (!SignedIn || string.IsNullOrEmpty(achievementID)) { callback?.Invoke(false); return; }
            achievementSteps.TryGetValue(achievementID, out int done);
            achievementSteps[achievementID] = done + steps;
            callback?.Invoke(true);
        }
    }

    /// <summary>The saved games, kept in memory for the life of the process.</summary>
    sealed class MemorySavedGameClient : ISavedGameClient
    {
        sealed class Metadata : ISavedGameMetadata
        {
            public Metadata(string filename, TimeSpan totalTimePlayed, bool isOpen)
            {
                Filename = filename; TotalTimePlayed = totalTimePlayed; IsOpen = isOpen;
            }
            public string Filename { get; }
            public TimeSpan TotalTimePlayed { get; }
            public bool IsOpen { get; set; }
        }

        static readonly Dictionary<string, (byte[] data, TimeSpan played)> files = new Dictionary<string, (byte[], TimeSpan)>();
        readonly PlayGamesPlatform platform;

        public MemorySavedGameClient(PlayGamesPlatform platform) => this.platform = platform;

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!platform.SignedIn) { callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (string.IsNullOrEmpty(filename)) { callback?.Invoke(SavedGameRequestStatus.BadInputError, null); return; }
            files.TryGetValue(filename, out var file);
            callback?.Invoke(SavedGameRequestStatus.Success, new Metadata(filename, file.played, true));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!platform.SignedIn) { completedCallback?.Invoke(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (!(metadata is Metadata open) || !open.IsOpen) { completedCallback?.Invoke(SavedGameRequestStatus.BadInputError, null); return; }
            byte[] data = files.TryGetValue(open.Filename, out var file) ? (byte[])file.data.Clone() : new byte[0];
            completedCallback?.Invoke(SavedGameRequestStatus.Success, data);
        }

        /// <summary>Writes the data and closes the opened metadata; the callback gets the saved game's new metadata.</summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!platform.SignedIn) { callback?.Invoke(SavedGameRequestStatus.AuthenticationError, null); return; }
            if (!(metadata is Metadata open) || !open.IsOpen || updatedBinaryData == null)
            {
                callback?.Invoke(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            open.IsOpen = false;
            TimeSpan played = updateForMetadata.UpdatedPlayedTime ?? open.TotalTimePlayed;
            files[open.Filename] = ((byte[])updatedBinaryData.Clone(), played);
            callback?.Invoke(SavedGameRequestStatus.Success, new Metadata(open.Filename, played, false));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, AuthenticationError = -3, BadInputError = -4 }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    /// <summary>The changes a commit makes to a saved game's metadata, made with its Builder.</summary>
    public struct SavedGameMetadataUpdate
    {
        SavedGameMetadataUpdate(TimeSpan? playedTime) => UpdatedPlayedTime = playedTime;

        public TimeSpan? UpdatedPlayedTime { get; }

        public struct Builder
        {
            TimeSpan? playedTime;

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate(playedTime);
        }
    }
}
