/*
 * Shows the title bar of a business controller: the controller's icon and its main entity's
 * UiName, linked by the controller name, between two edit buttons. One button leads to the main
 * entity's security editor and the other to its entity editor, both built from the solution ID and
 * the entity's configured Name.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Syncfusion.Blazor.Buttons;

namespace Silver.Blazor.Components.BusinessController
{
    /// <summary>
    /// Holds Basic Functionality For Displaying Controller Title
    /// </summary>
    public class ControllerTitle : SilverSolutionComponentBase
    {
        /// <summary>
        /// Silver Bc from Cascading Parameter
        /// </summary>
        [CascadingParameter(Name = "SilverBc")] public SilverBusinessController SilverBc { get; set; }
        /// <summary>
        /// Current Rendering  SbeState from Cascading Parameter
        /// carry all information related to controller
        /// </summary>
        [CascadingParameter(Name = "SbeEditState")] public SbeEditState SbeEditState { get; set; }

        private SilverBusinessEntityList Sbel;
        /// <summary>
        /// Basic Markup For Title and Edit Button
        /// </summary>
        /// <param name="__builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        #region Markup
                {
#pragma warning disable 0219
#pragma warning disable 0168
// Open element
__builder.OpenElement(0, "div");
__builder.AddAttribute(1, "class", "d-flex ms-3 me-3");
// Open component
__builder.OpenComponent<Silver.Blazor.Components.General.EditButton>(2);
// The left button's tooltip and link are both built from the entity's configured Name, not its
// UiName, and the link ends in /Security.
__builder.AddComponentParameter(3, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Edit " + SilverBc.MainBusinessEntity.Configuration.Name + " BusinessEntity security"));
__builder.AddComponentParameter(4, "Link", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>($"/Editor/{Solution.Configuration.ID}/BusinessEntities/{SilverBc.MainBusinessEntity.Configuration.Name}/Security"));
__builder.CloseComponent();
// Close element
__builder.CloseElement();

__builder.AddMarkupContent(5, "\n\n\n");
// Open element
__builder.OpenElement(6, "div");
__builder.AddAttribute(7, "class", "title-container");
// Open element
__builder.OpenElement(8, "a");
__builder.AddAttribute(9, "class", "control-title");
// The link target is the controller's configured name, or an empty string when that name is null.
__builder.AddAttribute(10, "href", SilverBc.Configuration.Name ?? "");
// The icon element is written only when an icon class is configured; the icon class is then
// combined with control-icon.
if (SilverBc.Configuration.Icon != null)
{
__builder.OpenElement(11, "i");
__builder.AddAttribute(12, "class", SilverBc.Configuration.Icon + " control-icon");
__builder.CloseElement();
}
// Open element
__builder.OpenElement(13, "h3");

// The heading shows the entity's UiName, while both edit links use its Name.
__builder.AddContent(14, SilverBc.MainBusinessEntity.Configuration.UiName);
// Close element
__builder.CloseElement();
// Close element
__builder.CloseElement();

__builder.AddMarkupContent(15, "\n    ");
// Open component
__builder.OpenComponent<Silver.Blazor.Components.General.EditButton>(16);
__builder.AddComponentParameter(17, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Edit " + SilverBc.MainBusinessEntity.Configuration.Name + " BusinessEntity"));
// This link matches the security link without the /Security suffix, so it opens the entity editor
// itself.
__builder.AddComponentParameter(18, "Link", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("/Editor/" + Solution.Configuration.ID + "/BusinessEntities/" + SilverBc.MainBusinessEntity.Configuration.Name));
__builder.CloseComponent();
// Close element
__builder.CloseElement();

#pragma warning restore 0219
#pragma warning restore 0168
}
        #endregion
    }
    }
}
