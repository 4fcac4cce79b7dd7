using UnityEngine;

/// An energy pickup: when it reaches the energy bar its strength is credited as energy.
public class Component_Energy : MonoBehaviour
{
    public void Event_EnergyHitUI()
    {
        DrawnObject energyObject = GetComponent<DrawnObject>();
        if( energyObject != null )
        {
            Currencies.Credit( CurrencyID.Energy, (int)energyObject.Strength, BrataRen.MergeDragons.EnumEconEarnType.COLLECT, energyObject );
        }
    }
}
