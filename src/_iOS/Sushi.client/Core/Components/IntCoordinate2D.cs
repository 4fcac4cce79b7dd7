/// <summary>
/// Integer X and Y pair, set by the constructor and publicly mutable.
/// </summary>
public class IntCoordinate2D
{
    public int X;
    public int Y;

    public IntCoordinate2D(int x, int y)
    {
        X = x;
        Y = y;
    }
}
