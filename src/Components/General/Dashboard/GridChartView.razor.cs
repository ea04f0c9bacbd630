/*
 * Loads a grid chart's data and feeds it to a Syncfusion chart wizard. It runs the item's source
 * method and picks the return result whose parameter ID matches the chart's selected source. It
 * then turns that result, a business entity list or a DataTable, into ExpandoObject rows. Title
 * and CSS are evaluated against the method result only outside edit mode. Saved chart settings are
 * loaded into the wizard after parameters change, or on first render once the wizard reference
 * exists, and ApplyVisuals writes the wizard's current layout back into the item.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessEntities;
using Silver.Extensions;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Services;
using Syncfusion.Blazor.ChartWizard;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General.Dashboard
{

    public partial class GridChartView : SilverSolutionComponentBase
    {
        [Parameter] public GridChartItem GridChartItem { get; set; }
        [Parameter] public bool EditMode { get; set; } = false;

        private bool isLoading;
        private List<ExpandoObject> dataSource = null;
        private string css;
        private string title;
        SfChartWizard? chartWizardRef;

        [Inject] private IValueEvaluatorService valueEvalService { get; set; } = null!;
        [Inject] private IMethodEvaluator methodEval { get; set; } = null!;

        protected override async Task OnParametersSetAsync()
        {
            // Settings are applied only after LoadData finishes; chartWizardRef is only set once
            // the wizard has rendered, so on the first pass this step is skipped and
            // OnAfterRenderAsync does it instead.
            await LoadData();
            if (GridChartItem.ChartSettings != null && chartWizardRef != null)
                await chartWizardRef.LoadChartAsync(GridChartItem.ChartSettings);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // By the first render the wizard reference has been captured, which covers the case
            // OnParametersSetAsync had to skip.
            if (firstRender && GridChartItem.ChartSettings != null && chartWizardRef != null)
                await chartWizardRef.LoadChartAsync(GridChartItem.ChartSettings);
        }

        

		public async Task LoadData()
		{
            // StateHasChanged is called through InvokeAsync on both sides of the method call so
            // the markup can show the loading state while the method runs.
            isLoading = true;
            await InvokeAsync(StateHasChanged);

			GridChartItem.SourceMethodAction.IsActive = true;
			ReturnAction returnResult = await methodEval.RunMethodCaller<ReturnAction>(GridChartItem.SourceMethodAction, "Grid Chart Item");

			if (returnResult != null)
			{

                // In edit mode title and css are not evaluated and keep their previous values,
                // which are null on first load.
                if (!EditMode)
                {
                    title = valueEvalService.GetParameterValue(GridChartItem.Title, returnResult);
                    css = valueEvalService.GetParameterValue(GridChartItem.Style.Class, returnResult);
                }

                // Source holds a return parameter ID, and that parameter's Name is what
                // ReturnResults are keyed by. With no match, or a variable of another type,
                // dataSource keeps its previous value.
                var selectedSource = GridChartItem.SourceMethodAction.ReturnParameters.FirstOrDefault(x => x.ID == GridChartItem.Source);
				if (selectedSource != null)
				{
					var result = returnResult.ReturnResults.FirstOrDefault(x => x.Name == selectedSource.Name)?.Variable;
					if (result is SilverBusinessEntityList sbel)
						dataSource = sbel.ToExpandoList();
					else if (result is DataTable dt)
					{
						dataSource = dt.ToExpandoList();
					}
				}

			}
			isLoading = false;
            await InvokeAsync(StateHasChanged);
        }

		private async Task ApplyVisuals()
		{
			try
			{
				// If the wizard reference is null or SaveChart throws, the exception is caught and
				// ChartSettings keeps its previous value.
				GridChartItem.ChartSettings = chartWizardRef.SaveChart();
			}
			catch (System.Exception)
			{
			}
		}

        private List<string> GetFields()
        {
            // Returns a new list each call, so callers cannot change the item's category
            // collection through it.
            return GridChartItem.ChartCategories.ToArray().ToList();
        }

        private List<string> GetSeries()
        {
            return GridChartItem.ChartSeries.ToArray().ToList();
        }
    }
}
