// Stand-in for the Syncfusion package, written from the project's calls: panes laid out in a flex row or column.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Layouts;

public enum Orientation { Horizontal, Vertical }

public class SfSplitter : ComponentBase
{
    [Parameter] public string ID { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public string Height { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public Orientation Orientation { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", ID);
        builder.AddAttribute(2, "class", CssClass);
        builder.AddAttribute(3, "style", $"display:flex;flex-direction:{(Orientation == Orientation.Vertical ? "column" : "row")};width:{Width};height:{Height}");
        builder.OpenComponent<CascadingValue<SfSplitter>>(4);
        builder.AddComponentParameter(5, "Value", this);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}

/// <summary>Holds the SplitterPane children.</summary>
public class SplitterPanes : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}

/// <summary>
/// A pane: Size (else an equal share), Min and Max apply along the splitter's direction; a resizable pane can be
/// dragged larger or smaller at its corner (CSS resize).
/// </summary>
public class SplitterPane : ComponentBase
{
    [CascadingParameter] public SfSplitter Splitter { get; set; }
    [Parameter] public bool Collapsible { get; set; }
    [Parameter] public bool Resizable { get; set; } = true;
    [Parameter] public RenderFragment ChildContent { get; set; }

    public string Size { get; set; }
    public string Min { get; set; }
    public string Max { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var vertical = Splitter?.Orientation == Orientation.Vertical;
        var style = (Size == null ? "flex:1 1 0;" : $"flex:0 0 {Size};")
            + (Min == null ? "" : $"min-{(vertical ? "height" : "width")}:{Min};")
            + (Max == null ? "" : $"max-{(vertical ? "height" : "width")}:{Max};")
            + (Resizable ? $"resize:{(vertical ? "vertical" : "horizontal")};" : "") + "overflow:auto";
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", style);
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
