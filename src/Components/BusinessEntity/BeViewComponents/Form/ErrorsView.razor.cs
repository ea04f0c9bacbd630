/*
 * Renders each error in the Errors parameter as a danger-styled item in a list-group list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;
using Silver.Core;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public class ErrorsView : SilverSolutionComponentBase
    {
        [CascadingParameter(Name = "SbeEditState")]
        public SbeEditState EditState { get; set; }

        [Parameter]
        public Errors Errors { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A null or empty collection produces no markup at all, not an empty list.
            if (Errors != null && Errors.Count > 0)
            {
                builder.OpenElement(0, "ul");
                builder.AddAttribute(1, "class", "list-group");

                foreach (Error error in Errors)
                {
                    builder.OpenElement(2, "li");
                    builder.AddAttribute(3, "class", "list-group-item list-group-item-danger");
                    builder.AddContent(4, error.Message);
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
        }
    }
}
