/*
 * Decides whether a copy action button is shown and enabled. Its visibility constraints and then
 * its enable constraints are evaluated against the current entity data on every parameter set.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Configuration;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    public partial class BeViewCopyActionButton : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SilverBc")] public SilverBusinessController SilverBc { get; set; }

        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

        [Parameter] public SilverCopyAction CopyAction { get; set; }

        private bool enabled = false;
        private bool isVisible = false;

        protected override void OnParametersSet()
        {
            ConstraintEvaluator visibleEval = new ConstraintEvaluator(CopyAction.VisibilityConstraints);

            isVisible = visibleEval.Evaluate(SbeEditState.Sbe.Data);

            // Enable constraints are checked only for a visible button; when it turns hidden,
            // enabled keeps whatever value it last had.
            if (isVisible)
            {
                ConstraintEvaluator enabbleEval = new ConstraintEvaluator(CopyAction.EnableConstraints);
                enabled = enabbleEval.Evaluate(SbeEditState.Sbe.Data);
            }

            base.OnParametersSet();
        }
    }
}
