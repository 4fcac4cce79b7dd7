// An int range [Min, Max] (both inclusive), read from the sheets as "min-max".
public class RangeI
{
    public int Min;
    public int Max;

    public RangeI() { }
    public RangeI(int min, int max) { Min = min; Max = max; }

    public float Midpoint { get { return (Min + Max) / 2f; } }

    public int Random()
    {
        return UnityEngine.Random.Range(Min, Max + 1);
    }

    public bool Contains(int value)
    {
        return value >= Min && value <= Max;
    }

    // "3" or "1-5", for the loot rates text.
    public string ToReadableString()
    {
        return Min == Max ? Min.ToString() : Min + "-" + Max;
    }

    public override string ToString() { return Min + "-" + Max; }
}
