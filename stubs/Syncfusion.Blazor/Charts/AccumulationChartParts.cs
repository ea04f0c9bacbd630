// Stand-in for Syncfusion.Blazor, written from the project's calls: accumulation chart settings that are accepted and not drawn.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Charts;

/// <summary>
/// These settings render nothing and no code reads their parameters, so labels, legend, animation,
/// connectors and tooltips never appear, unlike Syncfusion.
/// </summary>
public class AccumulationChartBorder : ComponentBase { }

public class AccumulationChartLegendSettings : ComponentBase
{
    [Parameter] public bool Visible { get; set; }
}

public class AccumulationDataLabelSettings : ComponentBase
{
    [Parameter] public string Format { get; set; }
    [Parameter] public bool Visible { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public bool EnableRotation { get; set; }
    [Parameter] public AccumulationLabelPosition Position { get; set; }
    [Parameter] public TextWrap TextWrap { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
}

public class AccumulationChartAnimation : ComponentBase
{
    [Parameter] public bool Enable { get; set; }
}

public class AccumulationChartConnector : ComponentBase
{
    [Parameter] public ConnectorType Type { get; set; }
    [Parameter] public string Length { get; set; }
}

public class AccumulationChartTooltipSettings : ComponentBase
{
    [Parameter] public bool Enable { get; set; }
}
