// The kind of a dragon (column "Type" of the breeds and monster sheets).
public enum MonsterTypeID
{
    None = 0,
    Harvester = 1,
    Builder = 2,
}
