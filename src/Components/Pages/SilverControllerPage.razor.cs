/*
 * Generic page that shows a business controller chosen by the first URL segment. BuildRenderTree
 * wraps a SilverController component in three named cascading values, the SilverBc property, the
 * current solution and a false SelectInPage flag, so descendants can pick them up by name.
 * OnParametersSet refreshes the solution from the controller service before each render caused by
 * new parameters.
 */
using Silver.Application;
using Silver.BusinessControllers;
using Silver.Core.ApplicationServices;
using Silver.Services;

namespace Silver.Blazor.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Silver.Blazor.Components.Shared;

    /// <summary>
    /// Both route templates feed the same controllerName segment, which binds to ControllerName
    /// regardless of case.
    /// </summary>
    [Layout(typeof(SilverMainLayout))]
    [Route("/{controllerName}")]
    [Route("/newPage/{controllerName}")]
    public class SilverControllerPage : SilverSolutionComponentBase
    {
        [Inject]
        private NavigationManager navigationManager { get; set; }
        [Inject]
        private IControllerService controllerService { get; set; }

        [Parameter]
        public string ControllerName { get; set; }
        [Parameter]
        public string Operation { get; set; }

        public SilverBusinessController SilverBc { get; set; }
        public SilverSolution Solution { get; set; }


        /// <summary>
        /// Tuple key built from the controller name and the raw query string; tuples compare by
        /// value, so moving from Orders?id=1 to Orders?id=2 changes the key from (Orders, ?id=1) to
        /// (Orders, ?id=2).
        /// </summary>
        private (string,string) ControllerKey { get => (ControllerName, new Uri(navigationManager.Uri).Query); }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered until the router supplies a controller name.
            if (ControllerName != null)
            {
                builder.OpenComponent<CascadingValue<SilverBusinessController>>(0);
                builder.AddComponentParameter(1, "Name", "SilverBc");
                builder.AddComponentParameter(2, "Value", SilverBc);
                builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(solutionBuilder =>
                {
                    solutionBuilder.OpenComponent<CascadingValue<SilverSolution>>(4);
                    solutionBuilder.AddComponentParameter(5, "Name", "Solution");
                    solutionBuilder.AddComponentParameter(6, "Value", Solution);
                    solutionBuilder.AddComponentParameter(7, "ChildContent", (RenderFragment)(selectBuilder =>
                    {
                        selectBuilder.OpenComponent<CascadingValue<bool>>(8);
                        selectBuilder.AddComponentParameter(9, "Name", "SelectInPage");
                        selectBuilder.AddComponentParameter(10, "Value", false);
                        selectBuilder.AddComponentParameter(11, "ChildContent", (RenderFragment)(controllerBuilder =>
                        {
                            controllerBuilder.OpenComponent<Silver.Blazor.Components.BusinessController.SilverController>(12);
                            controllerBuilder.AddComponentParameter(13, "IsSelectionMode", Silver.Blazor.Models.TableSelectionMode.Inline);
                            controllerBuilder.AddComponentParameter(14, "ControllerName", ControllerName);
                            // Keying the child makes the renderer dispose it and build a fresh one
                            // whenever the name or query changes, instead of reusing the old
                            // instance with new parameters.
                            controllerBuilder.SetKey(ControllerKey);
                            controllerBuilder.CloseComponent();
                        }));
                        selectBuilder.CloseComponent();
                    }));
                    solutionBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        protected override void OnParametersSet()
        {
            // Runs on every parameter set, so navigating from one controller to another also
            // re-reads the current solution.
            Solution = controllerService.GetCurrentSolution();
        }
    }
}
