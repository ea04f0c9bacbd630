using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Silver.BusinessEntities;

namespace Silver.Services;

/// <summary>
/// The configuration's expressions: System.Data expression syntax (as DataTable.Compute reads it), with {Property}
/// placeholders filled from a record: numbers and booleans as they are, anything else as a quoted text. For example
/// "{Quantity} * {Price}" or "{Status} &lt;&gt; 'Closed' AND {Total} &gt; 100".
/// </summary>
public static partial class Expressions
{
    [GeneratedRegex(@"\{([A-Za-z_][A-Za-z0-9_.]*)\}")]
    private static partial Regex Placeholder();

    public static string Fill(string expression, IBusinessEntity data) => Fill(expression, name => data?.Property(name)?.Value);

    /// <summary>Fills the placeholders with the values value gives for their names (e.g. the fields of a stored record).</summary>
    public static string Fill(string expression, Func<string, object> value) =>
        Placeholder().Replace(expression ?? "", match => Literal(value(match.Groups[1].Value)));

    /// <summary>A text (not an expression) with each {Property} of the record replaced by its display value, HTML-encoded
    /// when <paramref name="html"/>; a placeholder naming no property stays as written.</summary>
    public static string FillText(string text, IBusinessEntity data, bool html = false) =>
        Placeholder().Replace(text ?? "", match => data?.Property(match.Groups[1].Value) is { } p ? (html ? System.Net.WebUtility.HtmlEncode(p.UIValue) : p.UIValue) : match.Value);

    /// <summary>The value of the filled expression; throws when it can't be read.</summary>
    public static object Compute(string expression, IBusinessEntity data) =>
        new DataTable { Locale = CultureInfo.InvariantCulture }.Compute(Fill(expression, data), null);

    /// <summary>An empty expression is true.</summary>
    public static bool IsTrue(string expression, IBusinessEntity data) =>
        string.IsNullOrWhiteSpace(expression) || Convert.ToBoolean(Compute(expression, data), CultureInfo.InvariantCulture);

    private static string Literal(object value) => value switch
    {
        null => "NULL",
        bool b => b ? "true" : "false",
        sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal => Convert.ToString(value, CultureInfo.InvariantCulture),
        DateTime d => "#" + d.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#",
        _ => double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out _)
            ? Convert.ToString(value, CultureInfo.InvariantCulture)
            : "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'",
    };
}
