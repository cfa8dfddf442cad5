// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): each saved game is a file under Application.persistentDataPath.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4
    }

    /// <summary>
    /// Has none of the plug-in's metadata properties, such as IsOpen or Filename; the path and open
    /// flag live only on the private class below.
    /// </summary>
    public interface ISavedGameMetadata
    {
    }

    public class SavedGameMetadataUpdate
    {
        SavedGameMetadataUpdate()
        {
        }

        public class Builder
        {
            /// <summary>
            /// The update carries nothing, because this builder has none of the plug-in's setters
            /// for description, played time or cover image, so a commit changes no metadata.
            /// </summary>
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    // One copy only (no cloud here), so there is never a conflict to resolve.
    class SavedGameFiles : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string path;
            public bool isOpen;
        }

        static readonly Regex ValidName = new Regex("^[a-zA-Z0-9._~-]{1,100}$");
        readonly PlayGamesPlatform platform;

        internal SavedGameFiles(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// The data source is ignored here, and the local file is read whatever is asked.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            SavedGameRequestStatus status = platform.Readiness;
            if (status == SavedGameRequestStatus.Success && (filename == null || !ValidName.IsMatch(filename)))
            {
                status = SavedGameRequestStatus.BadInputError;
            }
            if (status != SavedGameRequestStatus.Success)
            {
                callback(status, null);
                return;
            }
            string folder = Path.Combine(Application.persistentDataPath, "playgames-saves");
            Directory.CreateDirectory(folder);
            callback(status, new Metadata { path = Path.Combine(folder, filename), isOpen = true });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            Metadata file = metadata as Metadata;
            SavedGameRequestStatus status = Check(file);
            if (status != SavedGameRequestStatus.Success)
            {
                completedCallback(status, null);
                return;
            }
            // A saved game never written holds no data.
            completedCallback(status, File.Exists(file.path) ? File.ReadAllBytes(file.path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Metadata file = metadata as Metadata;
            SavedGameRequestStatus status = Check(file);
            if (status == SavedGameRequestStatus.Success && (updateForMetadata == null || updatedBinaryData == null))
            {
                status = SavedGameRequestStatus.BadInputError;
            }
            if (status != SavedGameRequestStatus.Success)
            {
                callback(status, null);
                return;
            }
            File.WriteAllBytes(file.path, updatedBinaryData);
            // A commit closes the saved game: it must be opened again before the next read or commit.
            file.isOpen = false;
            callback(status, new Metadata { path = file.path });
        }

        SavedGameRequestStatus Check(Metadata file)
        {
            SavedGameRequestStatus status = platform.Readiness;
            if (status == SavedGameRequestStatus.Success && (file == null || !file.isOpen))
            {
                status = SavedGameRequestStatus.BadInputError;
            }
            return status;
        }
    }
}
