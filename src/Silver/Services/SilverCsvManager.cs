using System.Dynamic;
using System.Globalization;
using Silver.BusinessControllers;

namespace Silver.Services;

/// <summary>Reads CSV text into rows and imports them into a controller.</summary>
public interface ISilverCsvManager
{
    List<ExpandoObject> ParseCsv(string csv, string delimiter, bool includeHeader);
    Task ImportData(SilverBusinessController sbc, List<ExpandoObject> rows, bool updateRows, bool addRows, bool generateIdsIfNotExist, Dictionary<string, string> mappedColumns);
}

public class SilverCsvManager(IControllerService controllerService) : ISilverCsvManager
{
    /// <summary>
    /// One row per non-empty record; keys from the header record, or Column1, Column2… without one. Fields may be
    /// double-quoted ("" is a quote), and a quoted field may hold the delimiter or line breaks.
    /// </summary>
    public List<ExpandoObject> ParseCsv(string csv, string delimiter, bool includeHeader)
    {
        List<List<string>> lines = ReadRecords(csv ?? "", string.IsNullOrEmpty(delimiter) ? "," : delimiter);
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

    /// <summary>
    /// mappedColumns: CSV column → property (base entity property name). A row whose key names a stored record updates
    /// that record's mapped properties when updateRows; any other row is added when addRows, a row with an empty key
    /// only when generateIdsIfNotExist (the store then gives it one).
    /// </summary>
    public async Task ImportData(SilverBusinessController sbc, List<ExpandoObject> rows, bool updateRows, bool addRows, bool generateIdsIfNotExist, Dictionary<string, string> mappedColumns)
    {
        string keyName = sbc.MainBusinessEntity.Data.KeyProperty?.BaseMappingBaseEntityPropertyName;
        string keyColumn = mappedColumns.FirstOrDefault(m => keyName != null && m.Value == keyName).Key;
        foreach (IDictionary<string, object> row in rows ?? [])
        {
            string key = keyColumn == null ? "" : Field(row, keyColumn);
            var sbe = key == "" ? null : await controllerService.GetSbeAsync(sbc, key);
            bool exists = sbe?.NotFound == false;
            if (exists ? !updateRows : !addRows || key == "" && !generateIdsIfNotExist)
                continue;
            if (!exists)
                sbe = await controllerService.GetNewSbe(sbc);
            foreach (var (column, propertyName) in mappedColumns.Where(m => m.Value != null))
            {
                var property = sbe.Data.Properties.FirstOrDefault(p => p.BaseMappingBaseEntityPropertyName == propertyName);
                if (property != null)
                    property.Value = Typed(Field(row, column), property.MappingDataType);
            }
            if (exists)
                await controllerService.UpdateSbeAsync(sbe.Data);
            else
                await controllerService.InsertSbeAsync(sbe.Data);
        }
    }

    private static string Field(IDictionary<string, object> row, string column) =>
        row.TryGetValue(column, out object value) ? Convert.ToString(value, CultureInfo.InvariantCulture) ?? "" : "";

    /// <summary>Numbers for int and float properties, nothing for an empty field, else the text.</summary>
    private static object Typed(string text, string dataType) =>
        string.IsNullOrEmpty(text) ? null
        : dataType == "int" && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole) ? whole
        : dataType == "float" && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number
        : text;

    private static List<List<string>> ReadRecords(string csv, string delimiter)
    {
        var records = new List<List<string>>();
        var fields = new List<string>();
        var field = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i <= csv.Length; i++)
        {
            if (i == csv.Length || !quoted && csv[i] == '\n')
            {
                if (fields.Count > 0 || field.Length > 0)
                {
                    fields.Add(field.ToString());
                    records.Add(fields);
                }
                fields = new List<string>();
                field.Clear();
            }
            else if (csv[i] == '"')
            {
                if (quoted && i + 1 < csv.Length && csv[i + 1] == '"')
                    field.Append(csv[++i]);
                else
                    quoted = !quoted;
            }
            else if (!quoted && string.CompareOrdinal(csv, i, delimiter, 0, delimiter.Length) == 0)
            {
                fields.Add(field.ToString());
                field.Clear();
                i += delimiter.Length - 1;
            }
            else if (quoted || csv[i] != '\r')
                field.Append(csv[i]);
        }
        return records;
    }
}
