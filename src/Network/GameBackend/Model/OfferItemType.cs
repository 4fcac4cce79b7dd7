namespace BrataRen.MergeDragons
{
    // Type of a CRM offer item; the offer JSON carries it as a number.
    public enum OfferItemType
    {
        Item = 0,
        Chest = 1,
        Wildcard = 2,
        Chalice = 3,
        Quest = 4,
        Dragon = 5,
        Gems = 6,
    }
}
