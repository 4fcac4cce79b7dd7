/*
 * Holds the purple star state, a count of stars left and an appointment timestamp, and moves it
 * between the fields, a keyed sync object and a versioned binary stream. Export and Import use key
 * 0 for the timestamp and key 1 for the count. The binary form writes the format number, then the
 * count, then the timestamp. Read wraps the binary load so that any exception falls back to
 * defaults instead of propagating.
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.MergeDragon.Star;
using BrataRen.MergeDragons.Saving;


public class SaveData_PurpleStarManager : ISyncObject
{
    public SaveData_TimeStamp m_purpleStarAppt;
    public int m_purpleStarsLeft;

    #region save/load stuff

    public SaveData_PurpleStarManager(){}
    public SaveData_PurpleStarManager(GGBinaryReader r) { Read(r); }

    public const int Format = 1;

    public SaveData_PurpleStarManager(SyncData_PurpleStarManager data)
    {
        Import(data);
    }
    
    public GGSyncObject Export()
    {
        SyncData_PurpleStarManager syncData = new SyncData_PurpleStarManager();
        // Key 0 is left unset when there is no timestamp, and Import then keeps whatever
        // m_purpleStarAppt already held.
        if (m_purpleStarAppt != null)
        {
            syncData.SetValue(0,m_purpleStarAppt.Export());
        }
        
        syncData.SetValue(1,m_purpleStarsLeft);
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        if (syncData.TryGetSyncObject(0, out SyncData_TimeStamp appt))
        {
            m_purpleStarAppt = new SaveData_TimeStamp(appt);
        }

        m_purpleStarsLeft = syncData.GetInt(1);
    }

    
    #endregion  

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);

        // The count comes before the timestamp here, and TryRead reads them back in the same
        // order.
        w.Write(m_purpleStarsLeft);
        m_purpleStarAppt.Write(w);
    }

    public void Read(GGBinaryReader r)
    {
        try
        {
            TryRead(r);
        }
        catch (Exception e)
        {
            GuiManager.ErrorMessage(e, "Failed to load Purple Star Manager data. Filling with defaults.");
            FailedRead();
        }
    }

    void TryRead(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_purpleStarsLeft = r.Read<int>();
            m_purpleStarAppt = new SaveData_TimeStamp(r);
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    /// <summary>
    /// These are the values used after a failed load: zero stars and a timestamp built from
    /// TimeStamp with the value 28800.
    /// </summary>
    void FailedRead()
    {
        m_purpleStarsLeft = 0;
        m_purpleStarAppt = new TimeStamp(28800).GetSaveDataObject();
    }

    #endregion
}
