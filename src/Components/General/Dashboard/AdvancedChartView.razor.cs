/*
 * Renders a configured chart inside a GridItemWrapper, with a loading overlay shown until the
 * chart's data is ready. OnParametersSetAsync runs the item's source method on a background task.
 * It turns each returned table or entity list into a list of ExpandoObject keyed by series source,
 * and evaluates the display strings against the method result. The render-tree builders then read
 * those fields. A version counter and a one-slot semaphore make loads run one at a time, and a
 * load that finds a newer parameter set already queued returns without doing its work. The chart
 * reference captured during rendering is disposed along with the component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Silver.Blazor.Components.General.Dashboard;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Services;

using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.PivotView;

using System.Data;
using System.Dynamic;

using Silver.Extensions;

using System;
using System.ComponentModel;

using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General.Dashboard;


public class AdvancedChartView : SilverSolutionComponentBase, IDisposable
{
    [Inject]
    private IValueEvaluatorService valueEvalService { get; set; } = null;
    [Inject]
    private IMethodEvaluator methodEvaluator { get; set; } = null;

    [Parameter]
    public GridAdvanceChartItem AChart { get; set; }
    [Parameter]
    public bool PreviewMode { get; set; }

    //Local
    bool isLoading = true;
    string title;
    string css;
    string chartTitle;
    string backgroundimg;
    string customCss;
    bool isChartLoaded;
    ReturnAction returnResult;
    /// <summary>
    /// Keyed by series Source ID. Each load builds a new dictionary and swaps the whole thing in
    /// when it is complete.
    /// </summary>
    Dictionary<string, List<ExpandoObject>> expandoObjects;
    /// <summary>
    /// Lets only one load run at a time, so two loads never write to returnResult and
    /// expandoObjects at once.
    /// </summary>
    readonly SemaphoreSlim loadLock = new(1, 1);
    /// <summary>
    /// Incremented on every parameter set. A load compares its captured value against this to find
    /// out whether a newer load has been requested since it started.
    /// </summary>
    int loadVersion;

    /// <summary>
    /// Sequence numbers are fixed per source position so Blazor's diff can match frames across
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridItemWrapper>(0);
        builder.AddComponentParameter(1, "BaseItem", AChart);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildWrapperContent);
        builder.CloseComponent();
    }

    void BuildWrapperContent(RenderTreeBuilder builder)
    {
        // The chart is only built once loading has finished. SilverLoading below is always
        // rendered, and its Loading flag toggles the overlay.
        if (!isLoading && AChart != null)
        {
            builder.OpenComponent<SfChart>(3);
            builder.AddComponentParameter(4, "AccessibilityDescription", "");
            builder.AddComponentParameter(5, "AccessibilityRole", "");
            builder.AddComponentParameter(6, "AllowMultiSelection", AChart.AllowMultiSelect);
            builder.AddComponentParameter(7, "Background", AChart.Background);
            builder.AddComponentParameter(8, "BackgroundImage", backgroundimg);
            builder.AddComponentParameter(9, "CustomClass", customCss);
            builder.AddComponentParameter(10, "EnableAnimation", AChart.EnableAnimation);
            // Enum.Parse is case-sensitive and throws if the stored string does not name a member
            // of the enum; the same holds for every Enum.Parse in this component.
            builder.AddComponentParameter(11, "SelectionMode", Enum.Parse<Syncfusion.Blazor.Charts.SelectionMode>(AChart.SelectionMode));
            builder.AddComponentParameter(12, "Title", chartTitle);
            builder.AddComponentParameter(13, "Width", "100%");
            builder.AddComponentParameter(14, "Palettes", AChart.Palletes);
            builder.AddComponentParameter(15, "Height", "100%");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)BuildChartContent);
            // Keeps the chart instance so Dispose can release it.
            builder.AddComponentReferenceCapture(40, reference => chart = (SfChart)reference);
            builder.CloseComponent();
        }
        builder.OpenComponent<SilverLoading>(41);
        builder.AddComponentParameter(42, "Loading", isLoading);
        builder.AddComponentParameter(43, "Message", "Loading...");
        builder.AddComponentParameter(44, "Delay", 0);
        builder.AddComponentParameter(45, "Position", SilverLoading.LoadingPosition.Container);
        builder.CloseComponent();
    }

    void BuildChartContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ChartPrimaryXAxis>(17);
        builder.AddComponentParameter(18, "ValueType", Enum.Parse<Syncfusion.Blazor.Charts.ValueType>(AChart.AxisX.ValueType));
        builder.CloseComponent();

        builder.OpenComponent<ChartSeriesCollection>(20);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)BuildSeries);
        builder.CloseComponent();

        builder.OpenComponent<ChartLegendSettings>(38);
        builder.AddComponentParameter(39, "Visible", true);
        builder.CloseComponent();
    }

    void BuildSeries(RenderTreeBuilder builder)
    {
        // Applies the same filter as OnParametersSetAsync, so once the method has run every series
        // drawn here has its Source key in expandoObjects.
        foreach (var serie in AChart.ChartSeries.Where(x => isSerieValid(x)))
        {
            // Each series can be switched off by the data-label flags handled in BuildDataLabel,
            // but the series itself is always drawn once it passes isSerieValid.
            builder.OpenComponent<Syncfusion.Blazor.Charts.ChartSeries>(22);
            // When expandoObjects was not filled, as when no source method is selected, the series
            // gets an empty data list.
            builder.AddComponentParameter(23, "DataSource", expandoObjects?.GetValueOrDefault(serie.Source) ?? new List<ExpandoObject>());
            builder.AddComponentParameter(24, "XName", serie.XValue);
            builder.AddComponentParameter(25, "Name", serie.DisplayName);
            builder.AddComponentParameter(26, "YName", serie.YValue);
            builder.AddComponentParameter(27, "Type", Enum.Parse<Syncfusion.Blazor.Charts.ChartSeriesType>(serie.ChartType));
            builder.AddComponentParameter(28, "LegendShape", Enum.Parse<Syncfusion.Blazor.Charts.LegendShape>(serie.LegendShape));
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(markerBuilder => BuildDataLabel(markerBuilder, serie)));
            // Keys each series component by its ChartSerie object, so the diff keeps each series'
            // component instance when the list is filtered or reordered.
            builder.SetKey(serie);
            builder.CloseComponent();
        }
    }

    void BuildDataLabel(RenderTreeBuilder builder, ChartSerie serie)
    {
        // A label is drawn only when ShowDataLabel is set, Label exists and Label.Visible is true.
        if (!serie.ShowDataLabel || serie.Label == null || !serie.Label.Visible)
            return;

        builder.OpenComponent<ChartMarker>(30);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(labelBuilder =>
        {
            labelBuilder.OpenComponent<ChartDataLabel>(32);
            // Falls back to the Y field when no column label is set. For example, YValue "Sales"
            // with an empty ColumnLabel makes the labels show the "Sales" values.
            labelBuilder.AddComponentParameter(33, "Name", string.IsNullOrEmpty(serie.Label.ColumnLabel) ? serie.YValue : serie.Label.ColumnLabel);
            labelBuilder.AddComponentParameter(34, "Alignment", Enum.Parse<Syncfusion.Blazor.Charts.Alignment>(serie.Label.Alignment));
            labelBuilder.AddComponentParameter(35, "Position", Enum.Parse<Syncfusion.Blazor.Charts.LabelPosition>(serie.Label.Position));
            labelBuilder.AddComponentParameter(36, "Format", serie.Label.Format);
            labelBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        isLoading = true;
        // Suppose two parameter sets arrive quickly and get versions 1 and 2. If the first task
        // reaches the lock after loadVersion has become 2, it returns at once, and only load 2
        // does the work.
        var version = ++loadVersion;
        // Renders the overlay before the background work starts.
        await InvokeAsync(StateHasChanged);
        await Task.Run(async () =>
        {
            await loadLock.WaitAsync();
            try
            {
                if (version != loadVersion)
                    return;
                isLoading = true;
                if (AChart.IsMethodSelected())
                {
                    AChart.SourceMethodAction.IsActive = true;
                    returnResult = await methodEvaluator.RunMethodCaller<ReturnAction>(AChart.SourceMethodAction, "Grid Embbeded Item");
                    // A null result becomes an empty ReturnAction, so the evaluations and lookups
                    // below always receive an object.
                    returnResult ??= new ReturnAction();
                    //Serie seutp
                    var loaded = new Dictionary<string, List<ExpandoObject>>();
                    foreach (var serie in AChart.ChartSeries.Where(x => isSerieValid(x)))
                    {
                        //dispaly name
                        serie.DisplayName = valueEvalService.GetParameterValue(serie.Name, returnResult);
                        // When several series share a Source, the first entry is kept.
                        // GetSourceData is still called for every series, and the later results
                        // are discarded.
                        loaded.TryAdd(serie.Source, GetSourceData(serie.Source));
                    }
                    // Assigned only after every source has been converted, so a render never sees
                    // a half-filled dictionary.
                    expandoObjects = loaded;
                    title = valueEvalService.GetParameterValue(AChart.Title, returnResult);
                    css = valueEvalService.GetParameterValue(AChart.Style.Class, returnResult);
                    chartTitle = valueEvalService.GetParameterValue(AChart.ChartTitle, returnResult);
                    backgroundimg = valueEvalService.GetParameterValue(AChart.BackgroundImg, returnResult);
                    customCss = valueEvalService.GetParameterValue(AChart.CustomCss, returnResult);

                }
                // When no method is selected, loading still ends. expandoObjects keeps its earlier
                // value, which is null on the first load, so the series get empty data lists.
                isLoading = false;
                // This code runs on a thread-pool thread, so the re-render has to go through
                // InvokeAsync onto the renderer's context.
                await InvokeAsync(StateHasChanged);
            }
            finally
            {
                // Released in finally so that an exception, or the early return for a stale
                // version, never leaves the lock held.
                loadLock.Release();
            }
        });
    }

    /// <summary>
    /// Follows the series Source ID to a return parameter, then takes that parameter's Name to find
    /// the matching method result. For example, Source "p1" matches the parameter {ID "p1", Name
    /// "Orders"}, and the result named "Orders" holding a DataTable becomes one expando per row.
    /// Any miss, or a variable of another type, gives an empty list.
    /// </summary>
    List<ExpandoObject> GetSourceData(string source)
    {
        List<ExpandoObject> data = new();
        var tableAvM = AChart.SourceMethodAction.ReturnParameters.FirstOrDefault(x => x.ID == source);
        if (tableAvM == null)
            return data;
        var tableAV = returnResult?.ReturnResults?.FirstOrDefault(x => x.Name == tableAvM.Name);
        if (tableAV?.Variable is DataTable dt)
        {
            data = dt.ToExpandoList();
        }
        else if (tableAV?.Variable is Silver.BusinessEntities.SilverBusinessEntityList sbeList)
        {
            data = sbeList.ToExpandoList();
        }
        return data;
    }
    
    /// <summary>
    /// A series is usable only when its Source, X field and Y field are all non-empty. The render
    /// and the load both filter with this method.
    /// </summary>
    bool isSerieValid(ChartSerie x)
    {
        return ! string.IsNullOrEmpty(x.Source) && ! string.IsNullOrEmpty(x.XValue) && ! string.IsNullOrEmpty(x.YValue); 
    }

    SfChart chart;
    /// <summary>
    /// Disposes the captured chart, if one was rendered.
    /// </summary>
    void IDisposable.Dispose()
    {
        chart?.Dispose();
    }
}
