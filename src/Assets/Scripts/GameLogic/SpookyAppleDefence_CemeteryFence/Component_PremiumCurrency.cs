using UnityEngine;

/// A gem pickup: when it reaches the gem bar its strength is credited as premium currency.
public class Component_PremiumCurrency : MonoBehaviour
{
    public void Event_PremiumCurrencyHitUI()
    {
        DrawnObject gemObject = GetComponent<DrawnObject>();
        if( gemObject != null )
        {
            Currencies.Credit( CurrencyID.Premium, (int)gemObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, gemObject );
        }
    }
}
