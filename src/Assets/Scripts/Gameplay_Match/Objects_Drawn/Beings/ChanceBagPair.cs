// One choice of a ChanceBag and its weight.
public class ChanceBagPair<T>
{
    public readonly T Item;
    public readonly float Weight;

    public ChanceBagPair(T item, float weight)
    {
        Item = item;
        Weight = weight;
    }
}
