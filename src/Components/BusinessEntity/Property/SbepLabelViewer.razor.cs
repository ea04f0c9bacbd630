/*
 * Renders a property's label. The output is a div marked required when the property is required,
 * an edit button that links to the label editor page, the translated label text and an optional
 * icon. It needs a SilverBc cascaded by an ancestor, because the main entity's configuration name
 * is read from it during rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.General;
using Silver.Blazor.ExtendedServices;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Models.Addons;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class SbepLabelViewer : SilverSolutionComponentBase
    {
        [Inject] private IAppState appState { get; set; } = null!;

        [Parameter]
        public BusinessEntityProperty Sbep { get; set; }

        [CascadingParameter(Name ="SilverBc")]
        public SilverBusinessController? SilverBc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // A required property gives the class "label required d-flex". Otherwise the empty
            // string leaves "label  d-flex".
            builder.AddAttribute(1, "class", "label " + (Sbep.Required ? "required" : "") + " d-flex");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex align-items-center");
            builder.OpenComponent<EditButton>(4);
            builder.AddComponentParameter(5, "BtnCss", "btn-sm");
            builder.AddComponentParameter(6, "Title", "Edit " + SilverBc.MainBusinessEntity.Configuration.Name + " Property");
            // The route is built from the solution ID, the main entity's name and the property's
            // base mapping name. For example, ID 5, entity Order and property Name give
            // /Editor/5/BusinessEntities/Order/Properties/Name/Label.
            builder.AddComponentParameter(7, "Link", $"/Editor/{Solution.Configuration.ID}/BusinessEntities/{SilverBc.MainBusinessEntity.Configuration.Name}/Properties/{Sbep.BaseMappingBaseEntityPropertyName}/Label");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\n    ");
            builder.AddContent(9, appState.Translate(Sbep.Mapping.Label.LabelText));
            // The icon value is used directly as the CSS class of an i element inside a
            // margin-spaced span.
            if (Sbep.Mapping.Label.Icon != null)
            {
                builder.OpenElement(10, "span");
                builder.AddAttribute(11, "class", "ml-1");
                builder.OpenElement(12, "i");
                builder.AddAttribute(13, "class", Sbep.Mapping.Label.Icon);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
