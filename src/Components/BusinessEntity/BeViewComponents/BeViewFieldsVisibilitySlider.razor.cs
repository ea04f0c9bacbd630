/*
 * Gives the slider component the current edit state and business controller, taken as named
 * cascading values from an ancestor component.
 */
using Microsoft.AspNetCore.Components;
using Silver.BusinessControllers;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents
{
    public partial class BeViewFieldsVisibilitySlider
    {
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState SbeEditState { get; set; } = null!;
        [CascadingParameter(Name = "SilverBc")]
        public SilverBusinessController SilverBc { get; set; } = null!;
    }
}
