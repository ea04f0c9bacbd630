/*
 * Renders an entity view action button whose permission flag is computed by the injected method
 * evaluator against the entity data in the cascaded edit state. Which check runs depends on Mode.
 * OnParametersSetAsync re-evaluates only when the cascaded RefreshID differs from the one last
 * handled, then re-renders. A click hands Mode to the parent's OnClick callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Template.CardButton;
using Silver.Services;
using System;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    public partial class BeViewButton : SilverSolutionComponentBase
    {
        [Parameter] public BeViewButtonMode Mode { get; set; } = BeViewButtonMode.Create;

        [CascadingParameter(Name = "SilverBc")] public SilverBusinessController SilverBc { get; set; }

        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

        [Parameter] public EventCallback<BeViewButtonMode> OnClick { get; set; }

        [Inject] private IMethodEvaluator methodEvaluator { get; set; } = null;

        [Inject] private IAppState appState { get; set; } = null;

        [CascadingParameter(Name = "RefreshID")] public Guid RefreshID { get; set; }

        /// <summary>
        /// Last RefreshID that was evaluated; a fresh Guid at start, so the first parameter set
        /// normally triggers an evaluation.
        /// </summary>
        private Guid RefreshedID = Guid.NewGuid();

        /// <summary>
        /// Only the flag for the mode's group is ever assigned; the other two keep their default
        /// false.
        /// </summary>
        private bool allowDelete;
        private bool allowEdit;
        private bool allowCreate;

        private void Click()
        {
            // Passes Mode back so one parent handler can tell which of several buttons was
            // clicked.
            OnClick.InvokeAsync(Mode);
        }

        protected override async Task OnParametersSetAsync()
        {
            if (RefreshedID!=RefreshID)
            {
                await Evaluate();
                // Recorded only after Evaluate completes, so later parameter sets with the same
                // RefreshID skip the evaluator calls.
                RefreshedID = RefreshID;
                await InvokeAsync(() => StateHasChanged());
            }
        }

        private async Task Evaluate()
        {
            // Update and SingleView share the update check; Create and the three Save modes share
            // the create check; any other mode leaves every flag unchanged.
            switch (Mode)
            {
                case BeViewButtonMode.Delete:

                    Console.WriteLine("EvaluateDelete Invoked");

                    allowDelete =await methodEvaluator.EvaluateDelete(SilverBc, SbeEditState.Sbe.Data);
                    break;
                case BeViewButtonMode.Update:
                case BeViewButtonMode.SingleView:
                    allowEdit = await methodEvaluator.EvaluateUpdate(SilverBc, SbeEditState.Sbe.Data);
                    break;
                case BeViewButtonMode.Create:
                case BeViewButtonMode.SaveAndCopy:
                case BeViewButtonMode.SaveAndClose:
                case BeViewButtonMode.SaveAndNew:
                    allowCreate = await methodEvaluator.EvaluateCreate(SilverBc, SbeEditState.Sbe.Data);
                    break;
            }
        }

    }
}
