using UnityEngine;

// Loot that the wind blows across a level now and then (level row: "Wind Loot" names a loot table, "Wind Loot Seconds"
// the range of seconds between drops, "Wind Loot Max" how many drops a visit gets at most). It stops once all the
// camp's dragons are asleep.
public class WindLoot
{
    public readonly LootTable Loot;
    public readonly RangeF SecondsBetweenDrops = new RangeF(60f, 120f);
    public readonly int MaxDropsPerVisit = -1;

    private const float k_windSpeed = 1f;

    private Timer m_timer;
    private int m_dropsThisVisit;
    private bool m_stopped;

    public WindLoot(ExcelRow row)
    {
        Loot = Globals.TryGetLoot(row["Wind Loot"].String());
        if (row["Wind Loot Seconds"].HasValue) SecondsBetweenDrops = row["Wind Loot Seconds"];
        if (row["Wind Loot Max"].HasValue) MaxDropsPerVisit = row["Wind Loot Max"];
        InitForNewLevel();
    }

    public void InitForNewLevel()
    {
        m_timer = new Timer(SecondsBetweenDrops);
        m_dropsThisVisit = 0;
        m_stopped = false;
    }

    public void AllCampMonstersAsleep()
    {
        m_stopped = true;
    }

    public void Update()
    {
        if (m_stopped || Loot == null || (MaxDropsPerVisit >= 0 && m_dropsThisVisit >= MaxDropsPerVisit)) return;
        m_timer.Update(Time.deltaTime);
        if (!m_timer.Done) return;
        m_timer.Reset();

        string prefab = Loot.DropPrefab();
        if (string.IsNullOrEmpty(prefab)) return;
        // The wind carries it in from the left and across the board (Component_WindCarried) for the player to catch.
        DrawnObject blown = DrawnObject.Create(prefab);
        if (blown == null) return;
        blown.gameObject.AddComponent<Component_WindCarried>().Init(k_windSpeed);
        m_dropsThisVisit++;
    }
}
