/*
 * Shows a pie, donut or pyramid chart for a dashboard item, fed by rows returned from the item's
 * source method. OnParametersSetAsync marks the view as loading, runs the method on a background
 * task, turns the selected result into a list of ExpandoObject rows and then re-renders.
 * BuildRenderTree always renders the loading overlay, and it adds the chart only after loading
 * ends and when the rows and both the title and value columns exist. The chart's series reference
 * is captured during rendering so that OnAfterRender can then set the donut's inner radius on it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessEntities;
using Silver.Extensions;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Services;
using System.Data;
using System.Dynamic;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Charts;
using GridLabelPosition = Silver.Models.Dashboard.Grid.AccumulationLabelPosition;
using ChartLabelPosition = Syncfusion.Blazor.Charts.AccumulationLabelPosition;

namespace Silver.Blazor.Components.General.Dashboard
{
    public class GridAccumulationChartView : SilverSolutionComponentBase
    {
        [Inject] private IValueEvaluatorService valueEvalService { get; set; } = null!;
        [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null!;
        [Parameter] public GridAccumulationChartItem GridAccumulationChartItem { get; set; } = null!;

        /// <summary>
        /// Both references are filled by reference captures in the render tree and stay null until
        /// the chart has rendered.
        /// </summary>
        private SfAccumulationChart? chartRef;
        private AccumulationChartSeries? chartSeries;
        private string? title;
        private string? css;
        /// <summary>
        /// Rows bound to the chart series. The list keeps its previous value whenever a run yields
        /// no usable table.
        /// </summary>
        public List<ExpandoObject>? StatisticsDetails;
        private bool isLoading = true;
        [Parameter] public bool PreviewMode { get; set; } = false;


        protected override void OnAfterRender(bool firstRender)
    {
        // GetAccumulationType maps Donut to Pie, so a donut is drawn as a pie whose inner radius
        // is set here on the captured series; an InnerRadius of 40 becomes "40%".
        if (chartSeries != null && !isChartLoaded && GridAccumulationChartItem.ChartType == AccumulationChartTypes.Donut)
        {
			chartSeries.InnerRadius = $"{GridAccumulationChartItem.InnerRadius}%";
        }
    }

    private bool isChartLoaded = false;
    protected override async Task OnParametersSetAsync()
    {
        // Setting isLoading and re-rendering first shows the loading overlay and hides the chart
        // before the source method runs.
        isLoading = true;
        await InvokeAsync(StateHasChanged);
        await Task.Run(async () =>
        {
            // Title and css are only set on this path. When no method is selected, they and
            // StatisticsDetails keep their earlier values and only the loading flag is cleared.
            if (GridAccumulationChartItem.IsMethodSelected())
            {
                GridAccumulationChartItem.SourceMethodAction.IsActive = true;
                var returnResult = await methodEvaluator.RunMethodCaller<ReturnAction>(GridAccumulationChartItem.SourceMethodAction, "Grid Embbeded Item");
                // A null result is replaced by an empty ReturnAction so that the parameter
                // evaluation and the result lookup below still run.
                returnResult ??= new();
                title = valueEvalService.GetParameterValue(GridAccumulationChartItem.Title, returnResult);
                css = valueEvalService.GetParameterValue(GridAccumulationChartItem.Style.Class, returnResult);
                // The data is picked in two steps: the return parameter whose ID equals the item's
                // Source gives a name, and the returned variable with that name holds the data.
                var tableAvM = GridAccumulationChartItem.SourceMethodAction.ReturnParameters.FirstOrDefault(x => x.ID == GridAccumulationChartItem.Source);
                ActionVariable beActionVar = tableAvM == null ? null : returnResult.ReturnResults.FirstOrDefault(x => x.Name == tableAvM.Name);
                // A DataTable and a SilverBusinessEntityList are both converted into ExpandoObject
                // rows for the chart. Any other type, or no matching result, leaves StatisticsDetails
                // as it was.
                switch (beActionVar?.Variable)
                {
                    case DataTable dt:
                        {
                            StatisticsDetails = dt.ToExpandoList();
                            break;
                        }

                    default:
                        {
                            var sbel = beActionVar?.Variable as SilverBusinessEntityList;
                            if (sbel != null)
                            {
                                StatisticsDetails = sbel.ToExpandoList();
                            }
                            break;
                        }
                }
            }
            isLoading = false;
            // StateHasChanged goes through InvokeAsync because this code runs on a thread-pool
            // task outside the component's dispatcher.
            await InvokeAsync(StateHasChanged);
        });
    }
    /// <summary>
    /// Only Pyramid maps to its own type. Every other chart type, Donut included, is rendered as
    /// Pie.
    /// </summary>
    private AccumulationType GetAccumulationType()
    {
        switch (GridAccumulationChartItem.ChartType)
        {
            case AccumulationChartTypes.Pyramid:
                return AccumulationType.Pyramid;
            default:
                return AccumulationType.Pie;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridItemWrapper>(0);
        builder.AddComponentParameter(1, "BaseItem", GridAccumulationChartItem);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(wrapperBuilder =>
        {
            if (!isLoading && StatisticsDetails != null
                && !string.IsNullOrEmpty(GridAccumulationChartItem.TitleColumn)
                && !string.IsNullOrEmpty(GridAccumulationChartItem.ValueColumn))
            {
                wrapperBuilder.OpenComponent<SfAccumulationChart>(3);
                wrapperBuilder.AddComponentParameter(4, "Title", title);
                wrapperBuilder.AddComponentParameter(5, "EnableSmartLabels", true);
                wrapperBuilder.AddComponentParameter(6, "Height", "90%");
                wrapperBuilder.AddComponentParameter(7, "Width", "90%");
                wrapperBuilder.AddAttribute(8, "ChildContent", (RenderFragment)RenderChartContent);
                wrapperBuilder.AddComponentReferenceCapture(44, value => chartRef = (SfAccumulationChart)value);
                wrapperBuilder.CloseComponent();
            }

            // The loading component is added on every render and is switched on or off by its
            // Loading parameter, so it stays in the tree while the chart appears beside it.
            wrapperBuilder.OpenComponent<SilverLoading>(45);
            wrapperBuilder.AddComponentParameter(46, "Position", SilverLoading.LoadingPosition.Container);
            wrapperBuilder.AddComponentParameter(47, "Message", "Loading Component");
            wrapperBuilder.AddComponentParameter(48, "Delay", 0);
            wrapperBuilder.AddComponentParameter(49, "Loading", isLoading);
            wrapperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderChartContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AccumulationChartSeriesCollection>(9);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(seriesBuilder =>
        {
            seriesBuilder.OpenComponent<AccumulationChartSeries>(11);
            // StatisticsDetails is non-null here because the render guard checked it. The cast
            // works through IEnumerable covariance over the ExpandoObject rows.
            seriesBuilder.AddComponentParameter(12, "DataSource", (IEnumerable<object>)StatisticsDetails!);
            seriesBuilder.AddComponentParameter(13, "XName", GridAccumulationChartItem.TitleColumn);
            seriesBuilder.AddComponentParameter(14, "YName", GridAccumulationChartItem.ValueColumn);
            seriesBuilder.AddComponentParameter(15, "Name", "LabelColumn");
            seriesBuilder.AddComponentParameter(16, "GapRatio", GridAccumulationChartItem.GapRatio);
            seriesBuilder.AddComponentParameter(17, "Type", GetAccumulationType());
            // The angles are cast to double so that the boxed values match the series parameter
            // type.
            seriesBuilder.AddComponentParameter(18, "StartAngle", (double)GridAccumulationChartItem.StartAngle);
            seriesBuilder.AddComponentParameter(19, "EndAngle", (double)GridAccumulationChartItem.EndAngle);
            seriesBuilder.AddAttribute(20, "ChildContent", (RenderFragment)RenderSeriesContent);
            seriesBuilder.AddComponentReferenceCapture(40, value => chartSeries = (AccumulationChartSeries)value);
            seriesBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<AccumulationChartLegendSettings>(42);
        builder.AddComponentParameter(43, "Visible", GridAccumulationChartItem.ShowLegends);
        builder.CloseComponent();
    }

    private void RenderSeriesContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AccumulationChartBorder>(21);
        builder.CloseComponent();

        builder.OpenComponent<AccumulationDataLabelSettings>(23);
        builder.AddComponentParameter(24, "Format", GridAccumulationChartItem.Format);
        builder.AddComponentParameter(25, "Visible", GridAccumulationChartItem.ShowLabel);
        // The label name falls back to TitleColumn only when LabelColumn is null; an empty string
        // is passed through as it is.
        builder.AddComponentParameter(26, "Name", GridAccumulationChartItem.LabelColumn ?? GridAccumulationChartItem.TitleColumn);
        builder.AddComponentParameter(27, "EnableRotation", GridAccumulationChartItem.EnableRotation);
        // Only Inside puts labels inside the chart; every other LabelPosition value places them
        // outside.
        builder.AddComponentParameter(28, "Position",
            GridAccumulationChartItem.LabelPosition == GridLabelPosition.Inside ? ChartLabelPosition.Inside : ChartLabelPosition.Outside);
        builder.AddComponentParameter(29, "TextWrap", GridAccumulationChartItem.TextWrap ? TextWrap.Wrap : TextWrap.Normal);
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(labelBuilder =>
        {
            labelBuilder.OpenComponent<AccumulationChartAnimation>(31);
            labelBuilder.AddComponentParameter(32, "Enable", GridAccumulationChartItem.EnableAnimation);
            labelBuilder.CloseComponent();

            labelBuilder.OpenComponent<AccumulationChartConnector>(34);
            // Curve gives curved connector lines and any other position gives straight ones, while
            // Tooltip also turns on tooltips below. One setting drives three label options.
            labelBuilder.AddComponentParameter(35, "Type",
                GridAccumulationChartItem.LabelPosition == GridLabelPosition.Curve ? ConnectorType.Curve : ConnectorType.Line);
            labelBuilder.AddComponentParameter(36, "Length", "20px");
            labelBuilder.CloseComponent();

            labelBuilder.OpenComponent<AccumulationChartTooltipSettings>(38);
            labelBuilder.AddComponentParameter(39, "Enable", GridAccumulationChartItem.LabelPosition == GridLabelPosition.Tooltip);
            labelBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

}
}
