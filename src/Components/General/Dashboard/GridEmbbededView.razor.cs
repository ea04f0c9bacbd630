/*
 * Shows an embedded HTML block whose title, CSS and HTML source are filled in with values from the
 * cascaded business entity being edited and from the item's source method result. On each
 * parameter change the three strings are first evaluated against the edited entity's data when an
 * SbeEditState is present. When a method is selected, it is then run, inside a business entity
 * context if an edit state exists. The strings are evaluated a second time against the method's
 * return.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.Components.General.Dashboard;
using Silver.Blazor.ExtendedServices;
using Silver.Core;
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Models.SilverModels;
using Silver.Services;
using Silver.Services.Interpreters;
using System;
using System.Security.Principal;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General.Dashboard
{
    public partial class GridEmbbededView : SilverSolutionComponentBase
    {

        [Parameter] public GridEmbeddedItem GridEmbbededItem { get; set; }
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; }
        private bool isLoading;
        [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null!;
        [Inject] private IValueEvaluatorService valueEvalService { get; set; } = null!;

        private string title;
        private string html;
        private string css;

        protected override async Task OnParametersSetAsync()
        {

            isLoading = true;
            await InvokeAsync(StateHasChanged);

            // The background work is awaited here, so this lifecycle method completes only after
            // evaluation and the final re-render are done.
            await Task.Run(async () =>
            {

                title = GetParameterValue(GridEmbbededItem.Title);
                css = GetParameterValue(GridEmbbededItem.Style.Class);
				html = GetParameterValue(GridEmbbededItem.Source);

				if (GridEmbbededItem.IsMethodSelected())
				{
					GridEmbbededItem.SourceMethodAction.IsActive = true;
					ReturnAction returnResult;
                    if (SbeEditState != null)
                    {
                        // The edited entity's data is wrapped as the method's evaluation context.
                        BusinessEntityMethodEvaluatorContext wrapper = new BusinessEntityMethodEvaluatorContext(SbeEditState.Sbe.Data);
                        returnResult = await methodEvaluator.RunMethodCaller<ReturnAction>(wrapper, GridEmbbededItem.SourceMethodAction, "Grid Embbeded Item");
                    }
                    else
                    {
                        returnResult = await methodEvaluator.RunMethodCaller<ReturnAction>(GridEmbbededItem.SourceMethodAction, "Grid Embbeded Item");
                    }

					// If the method returns null, the values from the entity-only evaluation are
					// kept.
					if (returnResult != null)
					{
						title = valueEvalService.GetParameterValue(title, returnResult);
						html = valueEvalService.GetParameterValue(html, returnResult);
						css = valueEvalService.GetParameterValue(css, returnResult);
					}
				}

				isLoading = false;
				await InvokeAsync(StateHasChanged);
			});

            
        }

        private string GetParameterValue(string value)
        {
            // With no edit state the string is returned unchanged; otherwise it is wrapped as a
            // T_X SilverParameter and evaluated against the edited entity's data.
            string returnValue = value;
            if(SbeEditState != null)
            {
                returnValue = valueEvalService.GetParameterValue(new SilverParameter()
                {
                    Value = returnValue,
                    ParameterType = SilverParameterType.T_X
                }, SbeEditState.Sbe.Data);
            }

            return returnValue;
        }

        
    }
}
