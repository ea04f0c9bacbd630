/*
 * Wraps child content in a link when the property's label mapping has a navigation URL, and
 * otherwise renders the content unchanged. The cascaded DisableNavigationWrapper flag turns the
 * link off for a whole subtree. The flag stays false when no ancestor cascades it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.BusinessControllers;
using Silver.BusinessEntities;
using Silver.Services;

namespace Silver.Blazor.Components.BusinessEntity.Property
{
    public class NavigationWrapper : SilverSolutionComponentBase
    {
        [Inject] private INavigationService navigationService { get; set; } = null!;

        [CascadingParameter(Name = "DisableNavigationWrapper")]
        public bool DisableNavigationWrapper { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public IBusinessEntity BusinessEntity { get; set; }

        [Parameter]
        public BusinessEntityProperty BusinessEntityProperty { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // BusinessEntityProperty is dereferenced here without a null check, so it must be
            // supplied.
            if (!DisableNavigationWrapper && BusinessEntityProperty.Mapping.Label.NavigationUrl != null)
            {
                builder.OpenElement(0, "a");
                // Click propagation is stopped so that following the link does not also fire click
                // handlers on enclosing elements.
                builder.AddEventStopPropagationAttribute(1, "onclick", true);
                builder.AddAttribute(2, "href", navigationService.CunstructNavigationUrl(BusinessEntityProperty, this.BusinessEntity));
                builder.AddContent(3, ChildContent);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(4, ChildContent);
            }
        }
    }
}
