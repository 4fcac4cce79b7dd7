using BrataRen.MergeDragons;

// A float range [Min, Max], read from the sheets as "min-max" and saved as SaveData_RangeF.
public class RangeF
{
    public float Min;
    public float Max;

    public RangeF() { }
    public RangeF(float min, float max) { Min = min; Max = max; }
    public RangeF(SaveData_RangeF data) { Min = data.m_min; Max = data.m_max; }

    public float Midpoint { get { return (Min + Max) / 2f; } }
    public float Length { get { return Max - Min; } }

    public float Random()
    {
        return UnityEngine.Random.Range(Min, Max);
    }

    public bool Contains(float value)
    {
        return value >= Min && value <= Max;
    }

    public void ClampMinAt(float min)
    {
        if (Min < min) Min = min;
        if (Max < Min) Max = Min;
    }

    public float GetValueAtPercentOfRange(float percent)
    {
        return Min + (Max - Min) * percent;
    }

    public SaveData_RangeF GetSaveDataObject()
    {
        return new SaveData_RangeF { m_min = Min, m_max = Max };
    }

    public override string ToString() { return Min + "-" + Max; }
}
