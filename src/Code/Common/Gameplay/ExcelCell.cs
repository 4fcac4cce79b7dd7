using System;
using System.Globalization;
using System.Text.RegularExpressions;

// One cell of a data sheet, kept as text and converted to what the reader asks for:
// numbers (invariant culture), booleans (TRUE/FALSE, 1/0, yes/no, x), ranges ("2.5-5.5", "1~3", "1,3", "1 to 3"),
// lists ("a, b; c") and enum names. An empty cell converts to 0 / false / "" / an empty list.
public struct ExcelCell
{
    static readonly Regex s_range = new Regex(@"^\s*(-?[0-9]*\.?[0-9]+)\s*(?:-|~|,|to|\.\.)\s*(-?[0-9]*\.?[0-9]+)\s*$", RegexOptions.IgnoreCase);

    readonly string m_text;

    public ExcelCell(string text) { m_text = text == null ? string.Empty : text.Trim(); }

    public bool HasValue { get { return !string.IsNullOrEmpty(m_text); } }

    public string String() { return m_text ?? string.Empty; }

    public int Int32()
    {
        if (!HasValue) return 0;
        int i;
        if (int.TryParse(m_text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        return (int)Math.Round(Single());
    }

    public float Single()
    {
        if (!HasValue) return 0f;
        string t = m_text;
        bool percent = t.EndsWith("%");
        if (percent) t = t.Substring(0, t.Length - 1);
        float f;
        if (!float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            throw new FormatException("Data sheet cell '" + m_text + "' is not a number");
        return percent ? f / 100f : f;
    }

    public bool Boolean()
    {
        if (!HasValue) return false;
        switch (m_text.ToLowerInvariant())
        {
            case "true": case "1": case "yes": case "y": case "x": return true;
            case "false": case "0": case "no": case "n": return false;
        }
        return Single() != 0f;
    }

    public string[] StringArray()
    {
        if (!HasValue) return new string[0];
        string[] parts = m_text.Split(new[] { ',', ';', '\n', '|' }, StringSplitOptions.RemoveEmptyEntries);
        var result = new System.Collections.Generic.List<string>();
        foreach (string p in parts) { if (p.Trim().Length > 0) result.Add(p.Trim()); }
        return result.ToArray();
    }

    public RangeF ToRangeF()
    {
        if (!HasValue) return new global::RangeF(0f, 0f);
        Match m = s_range.Match(m_text);
        if (m.Success)
            return new global::RangeF(float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture));
        float f = Single();
        return new global::RangeF(f, f);
    }

    public RangeI ToRangeI()
    {
        RangeF r = ToRangeF();
        return new global::RangeI((int)Math.Round(r.Min), (int)Math.Round(r.Max));
    }

    public T Enum<T>() where T : struct
    {
        if (!HasValue) return default(T);
        return (T)System.Enum.Parse(typeof(T), m_text.Replace(' ', '_'), true);
    }

    public override string ToString() { return String(); }

    public static implicit operator string(ExcelCell c) { return c.String(); }
    public static implicit operator int(ExcelCell c) { return c.Int32(); }
    public static implicit operator float(ExcelCell c) { return c.Single(); }
    public static implicit operator bool(ExcelCell c) { return c.Boolean(); }
    public static implicit operator string[](ExcelCell c) { return c.StringArray(); }
    public static implicit operator RangeF(ExcelCell c) { return c.ToRangeF(); }
    public static implicit operator RangeI(ExcelCell c) { return c.ToRangeI(); }
}
