// Stand-in for the Syncfusion package, written from the project's calls: converts picker values to and from input text.
using System.Globalization;

namespace Syncfusion.Blazor.Calendars;

internal static class DateText
{
    public static string Format(object value, string format) => value is DateTime date ? date.ToString(format, CultureInfo.InvariantCulture) : null;

    /// <summary>Empty text gives null (DateTime?) or DateTime.MinValue (DateTime).</summary>
    public static TValue Parse<TValue>(object text) =>
        DateTime.TryParse(text?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? (TValue)(object)date : default;
}
