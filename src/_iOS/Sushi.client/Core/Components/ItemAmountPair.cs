/// <summary>
/// Holds an item ID string with an integer count, both public and mutable.
/// </summary>
public class ItemAmountPair
{
    public string ItemID = string.Empty;
    public int Count;

    

    public ItemAmountPair(string item, int count)
    {
        ItemID = item;
        Count = count;
    }
}
