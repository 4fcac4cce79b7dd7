// A reference by name to a prefab (an object definition's prefab name) read from a data sheet.
public class PrefabRef
{
    public readonly string Name;

    public PrefabRef(string name) { Name = name == null ? string.Empty : name.Trim(); }

    public bool Exists { get { return PrefabDB.PrefabExists(Name); } }

    public MatchObjectDefinition Definition
    {
        get
        {
            MatchObjectDefinition def;
            return MatchObjectDefinition.Definitions.TryGetValue(Name, out def) ? def : null;
        }
    }

    public override string ToString() { return Name; }
}
