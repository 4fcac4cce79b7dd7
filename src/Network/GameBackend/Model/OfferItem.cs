using UnityEngine;

namespace BrataRen.MergeDragons
{
public class OfferItem
{
    //Member variables        
    public string ItemId;
    public OfferItemType Type; //this determines actual item type:  Chest, Wildcard, Item, Chalice, Quest and Dragon need to be filled
    public int Amount; //all items in the bundle will drop with this amount. the exception is for dragons: this amount denotes the index of the dragon.

    /// <param name="i_bundleItemID"> the actual itemID : leave it null on amount , the exception is for dragons: this amount denotes the index of the dragon.</param>
    /// <param name="i_type">Bundle Item Type</param>
    /// <param name="i_amount">Item amount</param>
    public OfferItem(string i_bundleItemID, OfferItemType i_type, int i_amount = 0)       
    {
        ItemId = i_bundleItemID;
        Type = i_type;            
        Amount = i_amount;
    }

    /// <summary>
    /// Leaves every field at its default: ItemId null, Type the enum's zero value, Amount 0.
    /// </summary>
    public OfferItem()
    {

    }
}
}
