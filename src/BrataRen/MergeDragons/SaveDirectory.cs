using System.IO;
using UnityEngine;
using System;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Save directory changing mechanism. A change is made by using
    /// Change(newFolderFullPath), which stores the new folder name as the
    /// current save folder and keeps the previous one. The previous folder
    /// key can be removed with DeletePrevious(), and Clear() resets the save
    /// directory to default.
    /// </summary>
    public static class GGSaveDirectory
    {
        private const string SAVE_CURRENT_FOLDER_KEY = "gg_save_folder_path";
        private const string SAVE_PREVIOUS_FOLDER_KEY = "gg_save_previous_folder_path";

        /// <summary>
        /// Gets the save root.
        /// </summary>
        /// <value>The save root.</value>
        public static string root { get { return Application.persistentDataPath; } }

        /// <summary>
        /// Gets the current active save folder.
        /// </summary>
        /// <value>The save path.</value>
        public static string current
        {
            get
            {
                // Never returns null: a missing key reads as an empty string.
                string saveFileName = GGServices.GetDB().GetString(SAVE_CURRENT_FOLDER_KEY);
                if (saveFileName == null)
                {
                    return string.Empty;
                }
                    
                return saveFileName;
            }
        }
        
        /// <summary>
        /// Gets the previous save folder that used to be active. This can be
        /// null or empty string if there were no save directory changes. When
        /// there is a change in progress, this value can be same with save path.
        /// </summary>
        /// <value>The previous save path.</value>
        public static string previous
        {
            get
            {
                return GGServices.GetDB().GetString(SAVE_PREVIOUS_FOLDER_KEY);
            }
        }

        /// <summary>
        /// Ask for a save directory change.
        /// </summary>
        public static void Change(string newFolderFullPath)
        {
            if (IsFullPath(newFolderFullPath))
            {
                // Only the folder name is kept for current, so it stays valid if the root path
                // differs later.
                newFolderFullPath = ExtractSaveDirectoryNameFromFullPath(newFolderFullPath);
            }

            // This must run before the current key is overwritten, because it reads the old
            // current value. It is stored as a full path; an empty current gives root.
            GGServices.GetDB().SetString(SAVE_PREVIOUS_FOLDER_KEY, GetFullPath(current));
            GGServices.GetDB().SetString(SAVE_CURRENT_FOLDER_KEY, newFolderFullPath);
            GGServices.GetDB().PersistData();
        }

        /// <summary>
        /// Deletes the previous save directory key.
        /// </summary>
        public static void DeletePrevious()
        {
            GGServices.GetDB().SetString(SAVE_PREVIOUS_FOLDER_KEY, null);
            GGServices.GetDB().PersistData();
        }

        /// <summary>
        /// Resets the save directory to default.
        /// </summary>
        public static void Clear()
        {
            GGServices.GetDB().Remove(SAVE_PREVIOUS_FOLDER_KEY);
            GGServices.GetDB().Remove(SAVE_CURRENT_FOLDER_KEY);
            GGServices.GetDB().PersistData();
        }

        public static string GetNewName()
        {
            // ToFileTime uses local time, in 100-nanosecond ticks, so names look like
            // save_131508933232016911.
            return string.Format("save_{0}", DateTime.UtcNow.ToFileTime());
        }

        /// <summary>
        /// Changes current save directory key value from full path to
        /// save directory name (if its persisted as a full path), so that
        /// backup import and debugging functionalities get unaffected.
        /// </summary>
        public static void FixPersistedSaveDirectoryFullPaths()
        {
            //Fix current save folder name if its a full path
            string currentDirectory = GGServices.GetDB().GetString(SAVE_CURRENT_FOLDER_KEY);
            if (!string.IsNullOrEmpty(currentDirectory) && IsFullPath(currentDirectory))
            {
                // Each key is rewritten and persisted only when it holds a rooted path. Null,
                // empty and plain names are left alone.
                GGServices.GetDB().SetString(SAVE_CURRENT_FOLDER_KEY, ExtractSaveDirectoryNameFromFullPath(currentDirectory));
                GGServices.GetDB().PersistData();   
            }

            //Fix previous save folder key value if its a fullpath
            string prevDirectory = GGServices.GetDB().GetString(SAVE_PREVIOUS_FOLDER_KEY);
            if (!string.IsNullOrEmpty(prevDirectory) && IsFullPath(prevDirectory))
            {
                GGServices.GetDB().SetString(SAVE_PREVIOUS_FOLDER_KEY, ExtractSaveDirectoryNameFromFullPath(prevDirectory));
                GGServices.GetDB().PersistData();   
            }
        }

        /// <summary>
        /// Extracts save directory name from full path.
        /// e.g.: /var/mobile/Containers/Data/Application/9D80D7A8-2D50-4C6D-8BDC-4DE01A15C1A5/save_131508933232016911/ => save_131508933232016911
        /// </summary>
        private static string ExtractSaveDirectoryNameFromFullPath(string fullPath)
        {
            // The trailing separator is trimmed first; otherwise GetFileName would return an empty
            // string for a path ending in a separator.
            return Path.GetFileName(Path.GetFullPath(fullPath).TrimEnd(Path.DirectorySeparatorChar));
        }

        private static bool IsFullPath(string path)
        {
            return Path.IsPathRooted(path);
        }

        private static string CombinePaths(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        private static string GetFullPath(string folder)
        {
            // Path.Combine returns folder unchanged when it is already rooted.
            return CombinePaths(root, folder);
        }
    }
}
