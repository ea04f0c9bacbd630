/*
 * Wraps child content in markup chosen by the app-wide form view mode: both table modes put it
 * inside a table body, while form mode puts it in a plain div.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.ExtendedServices;

namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents.Form
{
    public class FormViewWrapper: SilverSolutionComponentBase
    {
        [Inject]
        private IAppState appState { get; set; }

        [Parameter]
        public RenderFragment Child { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The mode is read on every render; a value outside the three listed cases renders
            // nothing, not even Child.
            switch (appState.FormView)
            {
                case FormViewMode.Table:
                case FormViewMode.CompactTable:
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "table-wrapper");
                    builder.OpenElement(2, "table");
                    builder.AddAttribute(3, "class", "table-view");
                    builder.OpenElement(4, "tbody");
                    builder.AddContent(5, Child);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
                case FormViewMode.Form:
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "form-wrapper");
                    builder.AddContent(8, Child);
                    builder.CloseElement();
                    break;
            }
        }
    }
}
