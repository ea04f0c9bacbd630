// Stand-in for the Syncfusion package, written from the project's calls: passes a caller's captured onchange/oninput on.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Inputs;

/// <summary>A component that handles an event itself still raises the caller's handler of the same name.</summary>
internal static class Captured
{
    public static Task Raise(IReadOnlyDictionary<string, object> attributes, string name, ChangeEventArgs e) =>
        attributes != null && attributes.TryGetValue(name, out var handler) && handler is EventCallback<ChangeEventArgs> callback
            ? callback.InvokeAsync(e)
            : Task.CompletedTask;

    /// <summary>CssClass joined with a captured class attribute; null when both are empty.</summary>
    public static string Class(string cssClass, IReadOnlyDictionary<string, object> attributes)
    {
        var parts = new[] { cssClass, attributes != null && attributes.TryGetValue("class", out var c) ? c?.ToString() : null };
        var joined = string.Join(" ", parts.Where(s => !string.IsNullOrWhiteSpace(s)));
        return joined.Length == 0 ? null : joined;
    }
}
