/*
 * Renders a custom embeddable component chosen by full name, building its parameter dictionary
 * from the item's stored string values. In a background task it finds the component among those
 * the loader service lists and runs the item's source method when one is selected. It evaluates
 * the title, the CSS and each stored parameter string against that result. Each string is then
 * converted to the kind the component property declares: text, Guid, date, computed number, bool,
 * numeric array, business entity, or a list or table passed through as is. Properties with no
 * stored value, a null evaluated value or a failed conversion are left out. Exceptions are written
 * to standard error and loading still ends.
 */
using Silver.Models.Actions;
using Silver.Models.Dashboard.Grid;
using Silver.Core;
using Silver.Models.SilverModels;
using Silver.Services;
using Silver.Blazor.Models;
using Silver.Blazor.ExtendedServices;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Layouts;
using Silver.BusinessEntities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.General.Dashboard
{
    public partial class GridComponentView : SilverSolutionComponentBase
    {
        [Parameter] public GridComponentItem GridComponentItem { get; set; }
        private Dictionary<string, object> Parameters;
        private bool isLoading = true;
        private Type ComponentType;
        [Inject] private IMathService mathService { get; set; } = null!;
        [Inject] private IComponentLoaderService componentLoaderService { get; set; } = null!;
        [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null;
        [Inject] private IValueEvaluatorService valueEvalService { get; set; } = null;
        [Inject] private IControllerService controllerService { get; set; } = null;
        private string title;
        private string css;

        protected override async Task OnParametersSetAsync()
        {

            // The work below is started with Task.Run and not awaited, so this method returns at
            // once and the task re-renders through InvokeAsync when it finishes.
            isLoading = true;
            await InvokeAsync(StateHasChanged);

			_ = Task.Run(async () =>
			{
				try
				{
				

					// The raw title and class are taken first and replaced further down by their
					// evaluated forms.
					title = GridComponentItem.Title;
					css = GridComponentItem.Style.Class;
					List<CustomComponentInfo> availableComponents = componentLoaderService.GetEmbeddableComponents();
					CustomComponentInfo selectedComponent = availableComponents.FirstOrDefault(x => x.FullName == GridComponentItem.ComponentFullName);
					if (selectedComponent == null)
					{
						// For an unknown component name, loading ends and ComponentType and
						// Parameters keep whatever they held before.
						isLoading = false;
						return;
					}
					ComponentType = selectedComponent.Type;

					ReturnAction resultAction = null;
					if (GridComponentItem.IsMethodSelected())
					{
						GridComponentItem.SourceMethodAction.IsActive = true;
						resultAction = await methodEvaluator.RunMethodCaller<ReturnAction>(GridComponentItem.SourceMethodAction, "Grid Component Item");
					}

					// An empty ReturnAction stands in when no method is selected or the run
					// returns null, so the evaluations below still get a non-null result.
					if (resultAction == null) resultAction = new ReturnAction();

					title = valueEvalService.GetParameterValue(title, resultAction);
					css = valueEvalService.GetParameterValue(css, resultAction);

					// A new dictionary each run, so parameters from a previous item cannot carry
					// over.
					Parameters = new Dictionary<string, object>();

					foreach (CustomComponentPropertyInfo property in selectedComponent.Properties)
					{
						string propertyValue = "";
						// Only properties with a stored value go further, and a null evaluated
						// value also skips the property.
						if (GridComponentItem.ComponentParameters.TryGetValue(property.Name, out propertyValue))
						{
							propertyValue = valueEvalService.GetParameterValue(propertyValue, resultAction);
							if (propertyValue == null) continue;
						}
						else continue;

						ActionVariable returnAv;
						// PropertyTypeName picks the conversion; a name not listed here adds
						// nothing.
						switch (property.PropertyTypeName)
						{
							case "Text":
								Parameters.Add(property.Name, propertyValue);
								break;
							case "Guid":
							
								// A string that does not parse as a Guid is skipped rather than
								// passed on.
								if(!Guid.TryParse(propertyValue, out Guid guid)) break;
								Parameters.Add(property.Name, guid);
								break;
							case "DateTime":
							
								// DateTime.TryParse reads the text with the current culture.
								if(!DateTime.TryParse(propertyValue, out DateTime dt)) break;
								Parameters.Add(property.Name, dt);
								break;
							case "Number":
								// The value is computed by the math service, and only a Completed
								// result is used. It is converted to the property's CLR type;
								// Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5
								// gives 4. Numeric types other than decimal, double and int add
								// nothing.
								SilverActionResult result = mathService.CalculateExpression(propertyValue);
								if (result.Result != SilverActionResult.SilverActionsResults.Completed) break;

								if (property.Type == typeof(decimal))
								{
									Parameters.Add(property.Name, Convert.ToDecimal(result.ResultObject));
								}
								else if (property.Type == typeof(double))
								{
									Parameters.Add(property.Name, Convert.ToDouble(result.ResultObject));
								}
								else if (property.Type == typeof(int))
								{
									Parameters.Add(property.Name, Convert.ToInt32(result.ResultObject));
								}
								break;
							case "Bool":
								// "1" or "true" in any letter case gives true; anything else, such
								// as "yes", gives false.
								Parameters.Add(property.Name, propertyValue == "1" || propertyValue.ToLower() == "true");
								break;
							case "NumberArray":
								// For array kinds the stored value is a return parameter ID. It is
								// resolved to a name, then to the matching result variable, whose
								// elements ConvertResult converts to the list's element type.
								// Without a source method the ?. yields null and the property is
								// skipped.
								ActionVariableMeta returnNumberAvm = GridComponentItem.SourceMethodAction?.ReturnParameters.FirstOrDefault(x => x.ID == propertyValue);
								if (returnNumberAvm == null) break;
								ActionVariable returnNumberAv = resultAction.ReturnResults.FirstOrDefault(x => x.Name == returnNumberAvm.Name);
								if (returnNumberAv == null) break;
								if (property.Type == typeof(List<decimal>))
								{
									List<decimal> convertedToDecimal = ConvertResult<decimal>(returnNumberAv.Variable);
									Parameters.Add(property.Name, convertedToDecimal);

								}
								else if (property.Type == typeof(List<float>))
								{
									List<float> convertedToFloat = ConvertResult<float>(returnNumberAv.Variable);
									Parameters.Add(property.Name, convertedToFloat);
								}
								else if (property.Type == typeof(List<double>))
								{
									List<double> convertedToDouble = ConvertResult<double>(returnNumberAv.Variable);
									Parameters.Add(property.Name, convertedToDouble);
								}
								else if (property.Type == typeof(List<int>))
								{
									List<int> convertedToInt = ConvertResult<int>(returnNumberAv.Variable);
									Parameters.Add(property.Name, convertedToInt);
								}
								break;
							case "BusinessEntity":
							case "SilverBusinessEntity":
								// A business entity result is wrapped in a new
								// SilverBusinessEntity built from its configuration name, or
								// passed raw when the property is typed IBusinessEntity. For any
								// other property type nothing is added.
								ActionVariableMeta businessEntitySourceId = GridComponentItem.SourceMethodAction?.ReturnParameters.FirstOrDefault(x => x.ID == propertyValue);
								if (businessEntitySourceId == null) break;
								ActionVariable beActionVar = resultAction.ReturnResults.FirstOrDefault(x => x.Name == businessEntitySourceId.Name);
								if (beActionVar?.Variable is not IBusinessEntity be) break;
								var sbe = await controllerService.GetNewSbe(be.Configuration.Name);
								sbe.Data = be;

								if (property.Type == typeof(SilverBusinessEntity))
								{
									Parameters.Add(property.Name, sbe);
								}
								else if (property.Type == typeof(IBusinessEntity))
								{
									Parameters.Add(property.Name, be);
								}
								break;
							case "SilverBusinessEntityList":

							case "BusinessEntityList":

							case "TextArray":
							case "DataTable":
								// List, text array and table kinds pass the matched result
								// variable through unchanged, with no conversion.
								ActionVariableMeta returnAvm = GridComponentItem.SourceMethodAction?.ReturnParameters.FirstOrDefault(x => x.ID == propertyValue);
								if (returnAvm == null) break;
								 returnAv = resultAction.ReturnResults.FirstOrDefault(x => x.Name == returnAvm.Name);
								if (returnAv == null) break;
								Parameters.Add(property.Name, returnAv.Variable);
								break;
						}
					}

					// Re-renders once every property has been processed.
					isLoading = false;
					await InvokeAsync(StateHasChanged);
				}
				catch (Exception ex)
				{
					// Parameters may hold only the properties added before the failure.
					Console.Error.WriteLine(ex);
					isLoading = false;
					await InvokeAsync(StateHasChanged);
				}

			});
        }

		/// <summary>
		/// Converts each element with Convert.ChangeType; for example [1, 2.7] to int gives [1, 3].
		/// A non-enumerable result throws ArgumentException, which inside OnParametersSetAsync
		/// lands in its catch.
		/// </summary>
		public List<T> ConvertResult<T>(object result)
		{
			if (result is not System.Collections.IEnumerable enumerable)
				throw new ArgumentException("Result is not a collection");

			var list = new List<T>();
			foreach (var item in enumerable)
			{
				list.Add((T)Convert.ChangeType(item, typeof(T)));
			}
			return list;
		}
	}
}
