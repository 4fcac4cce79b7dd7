// Whether the player has discovered an object (per definition; saved in SaveData_ObjectDefState).
public enum DiscoveryItemStateID
{
    Undiscovered = 0,
    JustDiscoveredAndUnlockable = 1,
    Discovered = 2,
}
