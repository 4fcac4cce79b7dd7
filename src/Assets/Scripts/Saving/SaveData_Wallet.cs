/*
 * Holds the four currency balances (emblems, stone, premium, energy) with a cap for each, and
 * moves them to and from a SyncData_Wallet. Unlike the other save objects here, its sync keys are
 * strings: the name of each SyncData_Wallet.Keys member, converted with ToString.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;


public class SaveData_Wallet : IBinarySerialization, ISyncObject
{
    #region Members

    public int m_emblems;
    public int m_stone;
    public int m_premium;
    public int m_energy;

    /// <summary>
    /// Caps are saved alongside the balances, but nothing here enforces that a balance stays at or
    /// below its cap.
    /// </summary>
    public int m_cap_emblems;
    public int m_cap_stone;
    public int m_cap_premium;
    public int m_cap_energy;

    #endregion

    #region Save/Load stuff
    
    public GGSyncObject Export()
    {
        var syncData = new SyncData_Wallet();
        // Each key is the enum member's name, so renaming a Keys member changes the key written.
        // Data saved under the old name would then no longer match what Import asks for.
        syncData.SetValue(SyncData_Wallet.Keys.emblems.ToString(), m_emblems);
        syncData.SetValue(SyncData_Wallet.Keys.stone.ToString(), m_stone);
        syncData.SetValue(SyncData_Wallet.Keys.premium.ToString(), m_premium);
        syncData.SetValue(SyncData_Wallet.Keys.energy.ToString(), m_energy);
        syncData.SetValue(SyncData_Wallet.Keys.cap_emblems.ToString(), m_cap_emblems);
        syncData.SetValue(SyncData_Wallet.Keys.cap_stone.ToString(), m_cap_stone);
        syncData.SetValue(SyncData_Wallet.Keys.cap_premium.ToString(), m_cap_premium);
        syncData.SetValue(SyncData_Wallet.Keys.cap_energy.ToString(), m_cap_energy);
        return syncData;
    }
    

    public void Import(GGSyncObject syncData)
    {
        // Import reads the same eight keys in the same way, so it depends on the enum names
        // matching those used at Export time.
        m_emblems = syncData.GetInt(SyncData_Wallet.Keys.emblems.ToString());
        m_stone = syncData.GetInt(SyncData_Wallet.Keys.stone.ToString());
        m_premium = syncData.GetInt(SyncData_Wallet.Keys.premium.ToString());
        m_energy = syncData.GetInt(SyncData_Wallet.Keys.energy.ToString());
        m_cap_emblems = syncData.GetInt(SyncData_Wallet.Keys.cap_emblems.ToString());
        m_cap_stone = syncData.GetInt(SyncData_Wallet.Keys.cap_stone.ToString());
        m_cap_premium = syncData.GetInt(SyncData_Wallet.Keys.cap_premium.ToString());
        m_cap_energy = syncData.GetInt(SyncData_Wallet.Keys.cap_energy.ToString());
    }
    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {

    }

    public void Read(GGBinaryReader r)
    {

    }

    public SaveData_Wallet() { }
    #endregion
}
