// Stand-in for Syncfusion.Blazor, written from the project's calls: a pie/pyramid chart shown as its title and a table of points.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Charts;

public class SfAccumulationChart : ComponentBase
{
    [Parameter] public string Title { get; set; }
    [Parameter] public bool EnableSmartLabels { get; set; }
    [Parameter] public string Height { get; set; }
    [Parameter] public string Width { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "e-accumulationchart");
        b.OpenElement(2, "div");
        b.AddAttribute(3, "class", "e-chart-title");
        b.AddContent(4, Title);
        b.CloseElement();
        b.AddContent(5, ChildContent);
        b.CloseElement();
    }
}

public class AccumulationChartSeriesCollection : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
}

public class AccumulationChartSeries : ComponentBase
{
    [Parameter] public IEnumerable<object> DataSource { get; set; }
    [Parameter] public string XName { get; set; }
    [Parameter] public string YName { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public double GapRatio { get; set; }
    [Parameter] public AccumulationType Type { get; set; }
    [Parameter] public double StartAngle { get; set; }
    [Parameter] public double EndAngle { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>Set on the live series by the caller (donut charts); not drawn.</summary>
    public string InnerRadius { get; set; }

    /// <summary>
    /// Points are shown as an XName/YName table. Type, angles, GapRatio and InnerRadius are
    /// ignored, where Syncfusion draws the pie or pyramid as SVG.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder b) => DataField.RenderTable(b, null, DataSource, [XName, YName]);
}
