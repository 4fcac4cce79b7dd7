using System.Collections.Generic;

// One row of a data sheet; a cell is read by its column's header. A column the sheet lacks reads as an empty cell.
public class ExcelRow
{
    readonly Dictionary<string, int> m_columns;
    readonly string[] m_cells;

    public ExcelRow(Dictionary<string, int> columns, string[] cells)
    {
        m_columns = columns;
        m_cells = cells;
    }

    public ExcelCell this[string column]
    {
        get
        {
            int index;
            if (column != null && m_columns.TryGetValue(column.Trim(), out index) && index < m_cells.Length)
                return new ExcelCell(m_cells[index]);
            return new ExcelCell(string.Empty);
        }
    }

    public bool HasColumn(string column) { return m_columns.ContainsKey(column); }

    public bool IsEmpty
    {
        get
        {
            foreach (string c in m_cells) { if (!string.IsNullOrWhiteSpace(c)) return false; }
            return true;
        }
    }
}
