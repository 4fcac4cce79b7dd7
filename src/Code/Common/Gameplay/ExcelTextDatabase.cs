using System.Collections.Generic;
using System.Text;
using UnityEngine;

// A data sheet exported from Excel as text: a TextAsset under Resources (e.g. "_Data_Globals"), its first line the
// column headers, one row a line. Cells are separated by tabs (or, where the header has no tab, by commas, with
// "quoted" cells). Several files given together are read as one sheet, rows in order.
public class ExcelTextDatabase
{
    public List<ExcelRow> Rows = new List<ExcelRow>();

    public ExcelTextDatabase(string resourceFileName) : this(new[] { resourceFileName }) { }

    public ExcelTextDatabase(string[] resourceFileNames)
    {
        foreach (string name in resourceFileNames)
        {
            TextAsset asset = Resources.Load<TextAsset>(name);
            if (asset == null)
            {
                UnityEngine.Debug.LogError("ExcelTextDatabase: data sheet '" + name + "' not found in Resources");
                continue;
            }
            Parse(asset.text);
        }
    }

    void Parse(string text)
    {
        List<string[]> lines = SplitRecords(text);
        if (lines.Count == 0) return;
        var columns = new Dictionary<string, int>();
        string[] header = lines[0];
        for (int i = 0; i < header.Length; i++)
        {
            string h = header[i].Trim();
            if (h.Length > 0 && !columns.ContainsKey(h)) columns.Add(h, i);
        }
        for (int i = 1; i < lines.Count; i++)
        {
            var row = new ExcelRow(columns, lines[i]);
            if (!row.IsEmpty) Rows.Add(row);
        }
    }

    static List<string[]> SplitRecords(string text)
    {
        var records = new List<string[]>();
        if (string.IsNullOrEmpty(text)) return records;
        int firstLineEnd = text.IndexOf('\n');
        string firstLine = firstLineEnd < 0 ? text : text.Substring(0, firstLineEnd);
        char sep = firstLine.IndexOf('\t') >= 0 ? '\t' : ',';

        var cells = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else cell.Append(c);
            }
            else if (c == '"' && cell.Length == 0) quoted = true;
            else if (c == sep) { cells.Add(cell.ToString()); cell.Length = 0; }
            else if (c == '\n' || c == '\r')
            {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                cells.Add(cell.ToString()); cell.Length = 0;
                records.Add(cells.ToArray()); cells.Clear();
            }
            else cell.Append(c);
        }
        if (cell.Length > 0 || cells.Count > 0) { cells.Add(cell.ToString()); records.Add(cells.ToArray()); }
        return records;
    }

    // The sheet as key -> value, from two of its columns (rows with an empty key are skipped).
    public UberDictionary<string, ExcelCell> GetTwoColumnDictionary(string keyColumn, string valueColumn)
    {
        var result = new UberDictionary<string, ExcelCell>("TwoColumnDictionary(" + keyColumn + ", " + valueColumn + ")", "ExcelTextDatabase.cs");
        foreach (ExcelRow row in Rows)
        {
            string key = row[keyColumn].String();
            if (key.Length > 0) result[key] = row[valueColumn];
        }
        return result;
    }
}
