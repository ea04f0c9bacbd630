using System.Dynamic;
using Silver.BusinessControllers;

namespace Silver.Services;

/// <summary>Reads CSV text into rows and imports them into a controller.</summary>
public interface ISilverCsvManager
{
    List<ExpandoObject> ParseCsv(string csv, string delimiter, bool includeHeader);
    Task ImportData(SilverBusinessController sbc, List<ExpandoObject> rows, bool updateRows, bool addRows, bool generateIdsIfNotExist, Dictionary<string, string> mappedColumns);
}

public class SilverCsvManager : ISilverCsvManager
{
    /// <summary>One row per non-empty line; keys from the header line, or Column1, Column2… without one. Fields may be double-quoted.</summary>
    public List<ExpandoObject> ParseCsv(string csv, string delimiter, bool includeHeader)
    {
        List<List<string>> lines = csv.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0)
            .Select(l => SplitLine(l, string.IsNullOrEmpty(delimiter) ? "," : delimiter)).ToList();
        if (lines.Count == 0)
            return [];
        List<string> header = includeHeader ? lines[0] : lines[0].Select((_, i) => "Column" + (i + 1)).ToList();
        var rows = new List<ExpandoObject>();
        foreach (List<string> fields in lines.Skip(includeHeader ? 1 : 0))
        {
            IDictionary<string, object> row = new ExpandoObject();
            for (int i = 0; i < header.Count; i++)
                row[header[i]] = i < fields.Count ? fields[i] : "";
            rows.Add((ExpandoObject)row);
        }
        return rows;
    }

    public Task ImportData(SilverBusinessController sbc, List<ExpandoObject> rows, bool updateRows, bool addRows, bool generateIdsIfNotExist, Dictionary<string, string> mappedColumns) =>
        throw new NotSupportedException("Records cannot be stored yet, so nothing can be imported.");

    private static List<string> SplitLine(string line, string delimiter)
    {
        var fields = new List<string>();
        var field = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            if (line[i] == '"')
            {
                if (quoted && i + 1 < line.Length && line[i + 1] == '"')
                    field.Append(line[++i]);
                else
                    quoted = !quoted;
            }
            else if (!quoted && string.CompareOrdinal(line, i, delimiter, 0, delimiter.Length) == 0)
            {
                fields.Add(field.ToString());
                field.Clear();
                i += delimiter.Length - 1;
            }
            else
                field.Append(line[i]);
        }
        fields.Add(field.ToString());
        return fields;
    }
}
