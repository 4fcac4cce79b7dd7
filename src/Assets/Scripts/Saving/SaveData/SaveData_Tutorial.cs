/*
 * Persists the list of tutorial tips already shown. It goes through a sync object under the
 * TipsShown key and through a binary stream of format number, count and tip strings. It also
 * exposes the main, temporary and backup save file names, all built from the "Tutorial" prefix.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using System.Collections.Generic;

public class SaveData_Tutorial : IBinarySerialization, ISyncObject
{
    public const int Format = 1;

    private static string SaveFileNameStart = "Tutorial";
    public List<string> m_tipsShownBefore;

    /// <summary>
    /// This resolves to "Tutorial.txt"; the temp and backup names below insert "_TEMP" and
    /// "_BACKUP" before the extension.
    /// </summary>
    public static string SaveFileName
    {
        get
        {
            return SaveFileNameStart + ".txt";
        }
    }

    public static string TempSaveFileName
    {
        get
        {
            return SaveFileNameStart + "_TEMP.txt";
        }
    }

    public static string BackupSaveFileName
    {
        get
        {
            return SaveFileNameStart + "_BACKUP.txt";
        }
    }

    #region Save/Load stuff
    public SaveData_Tutorial() { }
    public SaveData_Tutorial(GGBinaryReader r) { Read(r); }

    public GGSyncObject Export()
    {
        var syncData = new SyncData_Tutorial();

        // These will be exported regardless if they're default or not
        if (m_tipsShownBefore != null)
        {
            syncData.SetValue((int)SyncData_Tutorial.Keys.TipsShown, GGSyncUtils.SerializeList(m_tipsShownBefore));
        }

        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_tipsShownBefore = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Tutorial.Keys.TipsShown);
    }
    #endregion

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: Initial.
        w.Write(Format);
        {
            // A null list is written as a count of zero, so after a round trip through Read it
            // comes back as an empty list rather than null.
            w.Write(m_tipsShownBefore != null ? m_tipsShownBefore.Count : 0);
            if (m_tipsShownBefore != null)
            {
                foreach (string tip in m_tipsShownBefore)
                {
                    w.Write(tip);
                }
            }
        }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();

        if (format >= 1)
        {
            int numTipsShown = r.Read<int>();
            m_tipsShownBefore = new List<string>();

            for (int iTip = 0; iTip < numTipsShown; iTip++)
            {
                m_tipsShownBefore.Add(r.Read<string>());
            }
        }
        else
        {
            // An unsupported format only reports an error and leaves m_tipsShownBefore unchanged.
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }
}
