/// One depth of dead land: how much healing (HP) a cell of this depth needs and the points its revival gives.
public class DeadLevel
{
    public readonly int Level;
    public readonly int HP;
    public readonly int RevivalPoints;

    public DeadLevel( int level, int hp, int revivalPoints )
    {
        Level = level;
        HP = hp;
        RevivalPoints = revivalPoints;
    }

    public override string ToString()
    {
        return "Dead level " + Level + " (HP " + HP + ")";
    }
}
