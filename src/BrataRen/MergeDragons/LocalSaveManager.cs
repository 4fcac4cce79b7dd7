/*
 * Stores named binary blobs as files in a folder under the app's persistent data path, writing
 * each one through a temp copy to limit damage from an interrupted save. A save writes the name
 * with SUFFIX_TEMP and the extension, deletes the main file, then moves the temp into place.
 * Loading reads the main file and falls back to the temp, promoting it to the main name when it is
 * used. The listing and bulk-load methods treat a temp file with no matching main file as a
 * surviving save. EXTENSION and SUFFIX_TEMP are public and mutable, and every path helper reads
 * them, so changing either changes which files are found.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GGLocalSaveManager
    {
        /// <summary>
        /// Folder name relative to Application.persistentDataPath; it is combined with that root on
        /// every path lookup rather than cached.
        /// </summary>
        public readonly string saveDirectory;
        public string EXTENSION = "txt";             // To filter valid files.
        public string SUFFIX_TEMP = "_TEMP";         // Used to add a temporary file while saving.

        public GGLocalSaveManager(string saveDirectory)
        {
            this.saveDirectory = saveDirectory;
        }

        #region Save Operations

        /// <summary>
        /// Creates the save folder on demand. Returns false when writing the temp or moving it
        /// fails. If the move fails, the old main file is already deleted and the new data sits
        /// only in the temp file, which LoadBinaryData falls back to and promotes.
        /// </summary>
        public bool SaveBinaryData(byte[] data, string name)
        {
            if (!GGFileHandler.ExistsFolder(GetSavePath()))
            {
                Debug.Log("[Local Save] Creating save folder.");
                GGFileHandler.CreateFolder(GetSavePath());
            }

            string tempFile = GetTempPath(name);
            string saveFile = GetFilePath(name);
            bool saveFileExists = GGFileHandler.Exists(saveFile);
            bool tempFileExists = GGFileHandler.Exists(tempFile);
            // If there is no save file but a temporary file exists, directly create a new save file.
            if (!saveFileExists && tempFileExists)
            {
                Debug.Log("[Local Save] There is no save file or temp. Saving directly.");
                return GGFileHandler.Write(saveFile, data);
            }

            // If there is a temporary file, delete it.
            GGFileHandler.Delete(tempFile);

            // Otherwise, write a new temp file & move the save.
            if (!GGFileHandler.Write(tempFile, data))
            {
                Debug.LogError("[Local Save] Save operation failed for " + name + ".");
                return false;
            }

            // Then, overwrite the old save data with the new one by using moving.
            // Remove the old file.
            GGFileHandler.Delete(saveFile);

            // Move the temporary file to file location removing the temp flag.
            if (!GGFileHandler.Move(tempFile, saveFile))
            {
                Debug.LogError("[Local Save] Move operation failed for " + name + ".");
                return false;
            }
            return true;
        }

        /// <summary>
        /// A main file that exists but reads as null drops through to the temp fallback. Null comes
        /// back when neither file exists, or when the main file fails and the temp read also yields
        /// nothing.
        /// </summary>
        public byte[] LoadBinaryData(string name)
        {
            // First try to read from the normal location.
            string saveFile = GetFilePath(name);
            if (GGFileHandler.Exists(saveFile))
            {
                byte[] saveData = GGFileHandler.Read(saveFile);
                if (saveData != null)
                {
                    return saveData;
                }
            }

            // Otherwise fall back to the temporary file.
            string tempFile = GetTempPath(name);
            if (!GGFileHandler.Exists(tempFile))
            {
                // Both files are broken or missing. Return null.
                return null;
            }

            // Read operation is completed already. So it is safe to move.
            byte[] tempData = GGFileHandler.Read(tempFile);
            // The temp data is returned even if promoting it to the main name fails, so the caller
            // still gets the loaded bytes.
            if (!GGFileHandler.Move(tempFile, saveFile))
            {
                Debug.LogError("[Local Save] Moving operation failed while loading for " + name + ".");
            }
            return tempData;
        }

        /// <summary>
        /// Main files are listed first; _BACKUP files are excluded. A temp file adds its name, with
        /// the suffix removed, only when no main file already supplied it, so each save name
        /// appears once.
        /// </summary>
        public List<string> LoadAllFilenames()
        {
            // filteredFiles is deferred, so the extension filter runs again for each ToList below.
            IEnumerable<string> filteredFiles = GGFileHandler
                .GetAllFiles(GetSavePath())
                .Where(p => GGFileUtilities.HasExtension(p, EXTENSION));
            List<string> files = filteredFiles
                .Where(p => !GGFileUtilities.HasSuffix(p, SUFFIX_TEMP) && !GGFileUtilities.HasSuffix(p, "_BACKUP"))
                .ToList();
            List<string> tempFiles = filteredFiles
                .Where(p => GGFileUtilities.HasSuffix(p, SUFFIX_TEMP))
                .ToList();

            List<string> fileNames = files
                .Select(p => GGFileUtilities.GetFilename(p).Replace(SUFFIX_TEMP, string.Empty)).ToList();
            
            // If there are temporary files with no save files, there is probably a corrupted save somewhere.
            foreach (string tempFile in tempFiles)
            {
                string fileName = GGFileUtilities.GetFilename(tempFile).Replace(SUFFIX_TEMP, string.Empty);
                if (!fileNames.Contains(fileName))
                {
                    fileNames.Add(fileName);
                }
            }

            return fileNames;
        }

        /// <summary>
        /// Maps each save name to its bytes. A temp file is read only when its main file is absent.
        /// If two paths reduce to the same name, the first one in the list wins.
        /// </summary>
        public Dictionary<string, byte[]> LoadAllBinaryData()
        {
            IEnumerable<string> filteredFiles = GGFileHandler
                .GetAllFiles(GetSavePath())
                .Where(p => GGFileUtilities.HasExtension(p, EXTENSION));
            List<string> files = filteredFiles
                .Where(p => !GGFileUtilities.HasSuffix(p, SUFFIX_TEMP) && !GGFileUtilities.HasSuffix(p, "_BACKUP"))
                .ToList();
            List<string> tempFiles = filteredFiles
                .Where(p => GGFileUtilities.HasSuffix(p, SUFFIX_TEMP))
                .ToList();
                
            // If there are temporary files with no save files, there is probably a corrupted save somewhere.
            foreach (string tempFile in tempFiles)
            {
                // The suffix is stripped from the whole path so the result can be compared
                // directly against the main file paths held in files.
                string tempFileWOSuffix = tempFile.Replace(SUFFIX_TEMP, string.Empty);
                if (!files.Contains(tempFileWOSuffix))
                {
                    // The temp-only file is reported through the GUI but still loaded below.
                    GuiManager.ErrorMessage("Found temp file without save file: " + GGFileUtilities.GetFilename(tempFile));
                    files.Add(tempFile);
                }
            }

            Dictionary<string, byte[]> loadedSaveData = new Dictionary<string, byte[]>();
            foreach (string file in files)
            {
                byte[] saveData = GGFileHandler.Read(file);
                string fileName = GGFileUtilities.GetFilename(file).Replace(SUFFIX_TEMP, string.Empty);
                if (!loadedSaveData.ContainsKey(fileName))
                {
                    loadedSaveData.Add(fileName, saveData);
                }
            }
            return loadedSaveData;
        }
        #endregion

        #region Delete Operations
        /// <summary>
        /// True when either the main or the temp file exists, which matches what LoadBinaryData can
        /// recover.
        /// </summary>
        public bool HasBinaryFile(string fileId)
        {
            return GGFileHandler.Exists(GetFilePath(fileId)) || GGFileHandler.Exists(GetTempPath(fileId));
        }

        /// <summary>
        /// Removes both copies so that a leftover temp file cannot be restored by a later load.
        /// </summary>
        public void DeleteBinaryFile(string name)
        {
            Debug.Log("[Local Save] Deleting " + name);
            GGFileHandler.Delete(GetFilePath(name));
            GGFileHandler.Delete(GetTempPath(name));
        }

        /// <summary>
        /// Counts every file with the extension, including temp and _BACKUP files, so the result
        /// can exceed the number of distinct saves.
        /// </summary>
        public int GetBinaryFileCount()
        {
            return GGFileHandler
                .GetAllFiles(GetSavePath())
                .Where(p => GGFileUtilities.HasExtension(p, EXTENSION))
                .Count();
        }

        /// <summary>
        /// Deletes temp and _BACKUP files as well as main saves, then sends an analytics save
        /// event.
        /// </summary>
        public void DeleteAllBinaryFiles()
        {
            Debug.LogWarning("[Local Save] Deleting all saves.");
            var toDelete = GGFileHandler
                .GetAllFiles(GetSavePath())
                .Where(p => GGFileUtilities.HasExtension(p, EXTENSION));

            foreach (string file in toDelete)
            {
                GGFileHandler.Delete(file);
            }
            
            GGAnalyticsHelper.SendSaveEvent("delete_binary");
        }

        /// <summary>
        /// Refuses when saveDirectory is null or empty, because the combined path would then be
        /// persistentDataPath itself.
        /// </summary>
        public bool DeleteFolder(bool recursive)
        {
            if (!string.IsNullOrEmpty(saveDirectory))
            {
                Debug.Log("[Local Save] Deleting save folder: " + GetSavePath());
                return GGFileHandler.DeleteFolder(GetSavePath(), recursive);
            }
            return false;
        }
        #endregion

        #region Folder Paths
        private string GetSavePath()
        {
            return System.IO.Path.Combine(Application.persistentDataPath, saveDirectory);
        }

        private string GetFilePath(string filename)
        {
            return System.IO.Path.Combine(GetSavePath(), GGFileUtilities.AddExtension(filename, EXTENSION));
        }

        private string GetTempPath(string filename)
        {
            // With the defaults, name slot1 becomes slot1_TEMP before AddExtension appends the txt
            // extension.
            return System.IO.Path.Combine(GetSavePath(), GGFileUtilities.AddExtension(filename + SUFFIX_TEMP, EXTENSION));
        }
        #endregion

        /// <summary>
        /// Copies only main save files into pathToBackup and keeps their file names. File.Copy is
        /// called without overwrite, so an existing file of the same name in the target throws.
        /// </summary>
        public void BackupAllSaveFiles(string pathToBackup)
        {
            List<string> toBackup = GGFileHandler
                .GetAllFiles(GetSavePath())
                .Where(p => GGFileUtilities.HasExtension(p, EXTENSION))
                .Where(p => !GGFileUtilities.HasSuffix(p, SUFFIX_TEMP) && !GGFileUtilities.HasSuffix(p, "_BACKUP"))
                .ToList();

            for (int i = 0; i < toBackup.Count; ++i)
            {
                string from = toBackup[i];
                System.IO.File.Copy(from, pathToBackup + "/" + System.IO.Path.GetFileName(from));
            }
        }
    }
}
