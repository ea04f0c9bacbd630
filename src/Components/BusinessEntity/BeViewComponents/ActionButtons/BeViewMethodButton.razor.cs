/*
 * Button for one of a business controller's extended methods. A click passes only the method's
 * name to the cascaded edit state, whose NotifyOnExtendedMethodClick handles it.
 */
using Microsoft.AspNetCore.Components;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using System.Threading.Tasks;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.ActionButtons
{
    public partial class BeViewMethodButton : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SilverBc")] public SilverBusinessController SilverBc { get; set; }

        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

        [CascadingParameter(Name = "MainSbe")] public SilverBusinessEntity MainSbe { get; set; }

        [Parameter] public BusinessControllerExtendedMethod ExtendedMethod { get; set; }

        private async Task OnClick()
        {
            SbeEditState.NotifyOnExtendedMethodClick(ExtendedMethod.Name);
        }

    }
}
