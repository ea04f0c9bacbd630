// Stand-in for Syncfusion.Blazor, written from the project's calls: reads fields of data items and renders them as a table.
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts;

internal static class DataField
{
    /// <summary>Value of a named field: a dictionary entry (ExpandoObject) or a property.</summary>
    public static object Get(object item, string name) => item switch
    {
        null => null,
        _ when name == null => null,
        IDictionary<string, object> d => d.TryGetValue(name, out var v) ? v : null,
        _ => item.GetType().GetProperty(name)?.GetValue(item)
    };

    /// <summary>A table with one column per field and one row per item.</summary>
    public static void RenderTable(RenderTreeBuilder b, string caption, IEnumerable<object> rows, IEnumerable<string> fields)
    {
        b.OpenElement(0, "table");
        b.AddAttribute(1, "class", "table table-sm");
        if (!string.IsNullOrEmpty(caption))
        {
            b.OpenElement(2, "caption");
            b.AddContent(3, caption);
            b.CloseElement();
        }
        b.OpenElement(4, "tr");
        foreach (var f in fields)
        {
            b.OpenElement(5, "th");
            b.AddContent(6, f);
            b.CloseElement();
        }
        b.CloseElement();
        foreach (var row in rows ?? [])
        {
            b.OpenElement(7, "tr");
            foreach (var f in fields)
            {
                b.OpenElement(8, "td");
                b.AddContent(9, Get(row, f)?.ToString());
                b.CloseElement();
            }
            b.CloseElement();
        }
        b.CloseElement();
    }
}
