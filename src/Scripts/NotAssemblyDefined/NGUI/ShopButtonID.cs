public enum ShopButtonID
{
    NONE = 0,
    EggShop = 1,
    ChestShop = 2,
}
