// Stand-in for Syncfusion.Blazor, written from the project's calls: a chart shown as its title and a table of points per series.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts;

public class SfChart : ComponentBase, IDisposable
{
    [Parameter] public string AccessibilityDescription { get; set; }
    [Parameter] public string AccessibilityRole { get; set; }
    [Parameter] public bool AllowMultiSelection { get; set; }
    [Parameter] public string Background { get; set; }
    [Parameter] public string BackgroundImage { get; set; }
    [Parameter] public string CustomClass { get; set; }
    [Parameter] public bool EnableAnimation { get; set; }
    [Parameter] public SelectionMode SelectionMode { get; set; }
    [Parameter] public string Title { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public string Height { get; set; }
    [Parameter] public string[] Palettes { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", $"e-chart {CustomClass}");
        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "e-chart-title");
        b.AddContent(4, Title);
        b.CloseElement();
        b.AddContent(5, ChildContent);
        b.CloseElement();
    }

    public void Dispose() { }
}

public class ChartSeriesCollection : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
}

public class ChartSeries : ComponentBase
{
    [Parameter] public IEnumerable<object> DataSource { get; set; }
    [Parameter] public string XName { get; set; }
    [Parameter] public string YName { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public ChartSeriesType Type { get; set; }
    [Parameter] public LegendShape LegendShape { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Each series becomes a table captioned with its Name. Type, LegendShape and the chart's
    /// Palettes, selection and animation settings are ignored, unlike Syncfusion, which draws an
    /// SVG chart.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder b) => DataField.RenderTable(b, Name, DataSource, [XName, YName]);
}
