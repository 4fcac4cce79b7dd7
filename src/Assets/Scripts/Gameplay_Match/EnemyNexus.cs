using UnityEngine;

/// The portal an enemy comes out of (prefab Nexus_Zomblin<level>_Root, which EnemyDirector.SpawnAnEnemy places):
/// once placed, its enemy appears where it stands, starts spawning (Enemy.SpawnInit), and the portal goes.
/// Saved as SaveData_EnemyNexus (m_enemyPrefabName, m_spawned).
public class EnemyNexus : MonoBehaviour
{
    public string m_enemyPrefabName;
    public bool m_spawned;

    void Start()
    {
        if (m_spawned)
            return;
        m_spawned = true;
        DrawnObject nexus = GetComponent<DrawnObject>();
        Enemy enemy = DrawnObject.Create(m_enemyPrefabName) as Enemy;
        enemy.SetRootPosition(nexus.Position2D);
        enemy.SpawnInit();
        nexus.DestroyDrawnObject(DeathReasonID.PurposeFulfilled);
    }
}
