// Stand-in for Syncfusion.Blazor, written from the project's calls: chart settings that are accepted and not drawn.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Charts;

public class ChartPrimaryXAxis : ComponentBase
{
    [Parameter] public ValueType ValueType { get; set; }
}

public class ChartLegendSettings : ComponentBase
{
    [Parameter] public bool Visible { get; set; }
}

public class ChartMarker : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
}

public class ChartDataLabel : ComponentBase
{
    [Parameter] public string Name { get; set; }
    [Parameter] public Alignment Alignment { get; set; }
    [Parameter] public LabelPosition Position { get; set; }
    [Parameter] public string Format { get; set; }
}
