/*
 * Shows a business entity card as HTML through DynamicHtmlViewer. The markup comes from the
 * solution's BusinessEntityCards entry whose ControlId, as text, equals the grid item's
 * TemplateId. When there is no grid item, or the item has no TemplateId, the markup comes from the
 * card held by the cascaded edit state.
 */
namespace Silver.Blazor.Components.BusinessEntity.BeViewComponents
{
    using Microsoft.AspNetCore.Components;
    using Silver.BusinessControllers;
    using Silver.BusinessEntities;
    using Silver.Core;
    using Silver.Models.Dashboard.Grid;
    using Silver.Models.Template;
    using Silver.Services;

    public class BeTemplateView : SilverSolutionComponentBase
    {
        [Inject]
        ISolutionService solutionService { get; set; } = null;
        [CascadingParameter(Name = "GridBusinessEntityItem")]
        public GridBusinessEntityItem GridBusinessEntityItem { get; set; }

        [CascadingParameter(Name = "SbeEditState")]
        public Silver.Blazor.ExtendedServices.SbeEditState SbeEditState { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // GetHtmlContent runs on every render, so the template lookup is repeated each time
            // rather than kept between renders.
            __builder.OpenComponent<Silver.Blazor.Components.General.DynamicHtmlViewer>(0);
            __builder.AddComponentParameter(1, "Template", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(GetHtmlContent()));
            __builder.CloseComponent();
        }

        private string GetHtmlContent()
        {
            string htmlContent = "";
            // Templates are matched by ControlId as text; when no template matches, the content
            // stays empty.
            if (GridBusinessEntityItem != null && GridBusinessEntityItem.TemplateId != null)
            {
                // The template path also reads SbeEditState here, so the cascaded edit state is
                // needed even when a grid item supplies the template.
                var solutionConfiguration = solutionService.GetSolutionConfigurations(SbeEditState.Solution);
                var template = solutionConfiguration.BusinessEntityCards.FirstOrDefault(x => x.ControlId.ToString() == GridBusinessEntityItem.TemplateId);
                htmlContent = template?.HtmlContent ?? "";
            }
            else
            {
                // Fallback when there is no grid item or no TemplateId: the edit state's card
                // HtmlContent is used as it stands.
                htmlContent = SbeEditState.Card.HtmlContent;
            }
            return htmlContent;
        }
    }
}
