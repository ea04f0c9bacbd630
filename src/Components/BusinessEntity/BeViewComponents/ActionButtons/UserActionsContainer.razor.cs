/*
 * Hosts the user action buttons for an entity. It uses the cascaded edit state or, when none
 * cascades, builds its own from the Solution, SBC and SBE it receives.
 */
using Microsoft.AspNetCore.Components;
using Silver.Application;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using System;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    public partial class UserActionsContainer : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "Solution")] public SilverSolution Solution { get; set; }

        [Parameter] public SilverBusinessController SBC { get; set; } = null;

        [Parameter] public SilverBusinessEntity SBE { get; set; }

        [Inject] private IServiceProvider servicerProvider { get; set; } = null;

        protected override void OnInitialized()
        {
           // A new edit state is built only when none cascades and both SBC and SBE are set;
           // otherwise SbeEditState stays null.
           if (SbeEditState ==null && SBC !=null && SBE!=null) 
           {
                // Built with a null fourth argument and the injected service provider.
                SbeEditState = new ExtendedServices.SbeEditState(Solution, SBC, SBE, null, servicerProvider);
           }
        }
    }
}
