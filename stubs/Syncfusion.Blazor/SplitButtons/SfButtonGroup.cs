// Stand-in for the Syncfusion package, written from the project's calls: a group of buttons.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.SplitButtons;

public enum SelectionMode { Single }

/// <summary>Lays its ButtonGroupButton children side by side; which one is selected comes from their Selected.</summary>
public class SfButtonGroup : ComponentBase
{
    [Parameter] public SelectionMode Mode { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "btn-group");
        builder.AddAttribute(2, "role", "group");
        builder.AddContent(3, ChildContent);
        builder.CloseElement();
    }
}

/// <summary>A button of the group; other attributes (onclick …) go onto the button.</summary>
public class ButtonGroupButton : ComponentBase
{
    [Parameter] public bool Selected { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddMultipleAttributes(2, Attributes);
        builder.AddAttribute(3, "class", Selected ? "btn btn-outline-secondary active" : "btn btn-outline-secondary");
        builder.AddAttribute(4, "aria-pressed", Selected ? "true" : "false");
        builder.AddContent(5, ChildContent);
        builder.CloseElement();
    }
}
