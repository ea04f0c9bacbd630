using System.Collections;
using System.Globalization;
using Silver.Models;

namespace Silver.Services;

/// <summary>
/// How a stored value meets a search field: the operators the search inputs offer, numbers and dates (in any of their forms) compared as such,
/// text without regard to case. A field without a value (or with the unset date picker's 01/01/0001) matches every record; ISNull matches the records without a value.
/// </summary>
public static class SearchRules
{
    public static readonly IComparer<object> ValueComparer = Comparer<object>.Create(Compare);

    public static bool Matches(SearchFieldModel field, object value)
    {
        if (string.Equals(field.Operator, "isnull", StringComparison.OrdinalIgnoreCase)) return string.IsNullOrEmpty(Convert.ToString(value, CultureInfo.InvariantCulture));
        var wanted = field.Value is not IEnumerable or string ? new List<string> { Convert.ToString(field.Value, CultureInfo.InvariantCulture) } : ((IEnumerable)field.Value).Cast<object>().Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToList();
        wanted.RemoveAll(IsEmpty);
        if (wanted.Count == 0) return true;
        string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        string first = wanted[0];
        switch ((field.Operator ?? "EQ").ToLowerInvariant())
        {
            case "contains": return text.Contains(first, StringComparison.OrdinalIgnoreCase);
            case "startswith": return text.StartsWith(first, StringComparison.OrdinalIgnoreCase);
            case "endswith": return text.EndsWith(first, StringComparison.OrdinalIgnoreCase);
            case "ne": return Compare(value, first) != 0;
            case "in": return wanted.Any(w => Compare(value, w) == 0);
            case "notin": return wanted.All(w => Compare(value, w) != 0);
            case "between": return value != null && Compare(value, first) >= 0 && (IsEmpty(field.ValueEnd) || Compare(value, field.ValueEnd) <= 0);
            case "notbetween": return value == null || Compare(value, first) < 0 || (!IsEmpty(field.ValueEnd) && Compare(value, field.ValueEnd) > 0);
            default: return Compare(value, first) == 0;
        }
    }

    /// <summary>A date as stored (ISO), as the invariant culture writes it, or as the date picker writes it (current culture).</summary>
    private static bool IsDate(string value, out DateTime date) =>
        DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(value, out date);

    private static bool IsEmpty(string value) =>
        string.IsNullOrEmpty(value) || (DateTime.TryParse(value, out DateTime date) && date == DateTime.MinValue);

    /// <summary>Numbers by value, then dates by time, else text without regard to case; null first.</summary>
    public static int Compare(object left, object right)
    {
        if (left == null || right == null) return left == null ? (right == null ? 0 : -1) : 1;
        string a = Convert.ToString(left, CultureInfo.InvariantCulture), b = Convert.ToString(right, CultureInfo.InvariantCulture);
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out double y))
            return x.CompareTo(y);
        if (IsDate(a, out DateTime d) && IsDate(b, out DateTime e))
            return d.CompareTo(e);
        if (bool.TryParse(a, out bool p) && bool.TryParse(b, out bool q)) return p.CompareTo(q);
        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
