using System.Data;
using System.Dynamic;

namespace Silver.Extensions;

/// <summary>Helpers on framework types (SilverSolution.GetLogo and SilverBusinessEntityList.ToExpandoList are instance members).</summary>
public static class SilverExtensions
{
    /// <summary>One object per row, the column names as keys (DBNull becomes null).</summary>
    public static List<ExpandoObject> ToExpandoList(this DataTable table)
    {
        var list = new List<ExpandoObject>();
        foreach (DataRow row in table.Rows)
        {
            IDictionary<string, object> item = new ExpandoObject();
            foreach (DataColumn column in table.Columns)
                item[column.ColumnName] = row[column] is DBNull ? null : row[column];
            list.Add((ExpandoObject)item);
        }
        return list;
    }
}
