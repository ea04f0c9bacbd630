// Stand-in for the Syncfusion.Blazor package, written from the project's calls.
using System.Reflection;

namespace Syncfusion.Blazor;

/// <summary>Reads a named field of a data item: a dictionary key (ExpandoObject) or a public property.</summary>
internal static class FieldValue
{
    public static object Get(object item, string field)
    {
        if (item == null || string.IsNullOrEmpty(field))
        {
            return null;
        }
        if (item is IDictionary<string, object> dictionary)
        {
            return dictionary.TryGetValue(field, out var value) ? value : null;
        }
        return item.GetType().GetProperty(field, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
    }
}
