// Stand-in for Syncfusion.Blazor, written from the project's calls: a chart wizard shown as a table of its category and series fields.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Charts;

namespace Syncfusion.Blazor.ChartWizard;

public class SfChartWizard : ComponentBase
{
    private string settings;

    [Parameter] public string Width { get; set; }
    [Parameter] public string Height { get; set; }
    [Parameter] public bool PropertyPanelExpanded { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>Keeps saved chart settings; nothing here draws them, so SaveChart gives them back.</summary>
    public Task LoadChartAsync(string chartSettings)
    {
        settings = chartSettings;
        return Task.CompletedTask;
    }

    public string SaveChart() => settings;

    protected override void BuildRenderTree(RenderTreeBuilder b)
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "class", "e-chartwizard");
        b.AddContent(2, ChildContent);
        b.CloseElement();
    }
}

public class ChartSettings : ComponentBase
{
    [Parameter] public List<string> CategoryFields { get; set; }
    [Parameter] public IEnumerable<object> Datasource { get; set; }
    [Parameter] public List<string> SeriesFields { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder b) =>
        DataField.RenderTable(b, null, Datasource, (CategoryFields ?? []).Concat(SeriesFields ?? []));
}
