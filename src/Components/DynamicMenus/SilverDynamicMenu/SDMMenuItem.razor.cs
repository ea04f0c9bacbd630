/*
 * Turns one SilverMenuItem into a Syncfusion MenuItem, choosing the shape from the item's exact
 * Type string. Visibility is resolved asynchronously by the method evaluator each time parameters
 * are set, and nothing is rendered until it comes back true. Separators, a theme selector with
 * fixed Light and Dark children, new-tab links without a Url, MainMenuItem headers and a default
 * form with a computed Url are handled separately. Child items recurse through SDMMenuItems, which
 * renders one SDMMenuItem per child, and clicks are handled by the top-level menu component, which
 * matches on the Id given here.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using Silver.Blazor.Components.Base;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.SilverMenus;
using Silver.Services;
using Syncfusion.Blazor.Navigations;
using System.Linq;
using System.Web;

namespace Silver.Blazor.Components.DynamicMenus.SilverDynamicMenu
{
    public class SDMMenuItem : SilverSolutionComponentBase
    {
        /// <summary>
        /// Starts false, so a newly created item renders nothing until OnParametersSetAsync gets
        /// the evaluator's answer and re-renders.
        /// </summary>
        private bool isVisible = false;

        [Parameter]
        public SilverMenuItem SilverMenuItem { get; set; }

        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (isVisible)
            {
                // Type comparisons are exact and case-sensitive, so data must use the spelling
                // "Seperator" for this branch to apply.
                if (SilverMenuItem.Type == "Seperator")
                {
                    builder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(0);
                    builder.AddComponentParameter(1, "Separator", true);
                    builder.AddComponentParameter(2, "IconCss", SilverMenuItem.Icon);
                    builder.AddComponentParameter(3, "HtmlAttributes", CheckStyleAndTargetType(SilverMenuItem));
                    builder.AddComponentParameter(4, "Id", SilverMenuItem.Id);
                    // Keying on the item object lets the diff keep each rendered MenuItem tied to
                    // the same SilverMenuItem instance across re-renders.
                    builder.SetKey(SilverMenuItem);
                    builder.CloseComponent();
                }
                else if (SilverMenuItem.Type == "ThemeSelector")
                {
                    builder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(5);
                    builder.AddComponentParameter(6, "HtmlAttributes", CheckStyleAndTargetType(SilverMenuItem));
                    builder.AddComponentParameter(7, "Id", SilverMenuItem.Id);
                    builder.AddComponentParameter(8, "Text", SilverMenuItem.DisplayText);
                    builder.AddComponentParameter(9, "Url", CheckUrl(SilverMenuItem));
                    builder.AddComponentParameter(10, "IconCss", SilverMenuItem.Icon);
                    // The theme selector always gets two hard-coded children. Their Ids
                    // "LightTheme" and "DarkTheme" are what SilverDynamicMenuComponent.SelectItem
                    // checks to write the theme cookie, so renaming them breaks theme switching.
                    builder.AddAttribute(11, "ChildContent", (RenderFragment)(itemsBuilder =>
                    {
                        itemsBuilder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItems>(12);
                        itemsBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(themeBuilder =>
                        {
                            themeBuilder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(14);
                            themeBuilder.AddComponentParameter(15, "Id", "LightTheme");
                            themeBuilder.AddComponentParameter(16, "Text", "Light");
                            themeBuilder.CloseComponent();

                            themeBuilder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(18);
                            themeBuilder.AddComponentParameter(19, "Id", "DarkTheme");
                            themeBuilder.AddComponentParameter(20, "Text", "Dark");
                            themeBuilder.CloseComponent();
                        }));
                        itemsBuilder.CloseComponent();
                    }));
                    builder.SetKey(SilverMenuItem);
                    builder.CloseComponent();
                }
                else if ((SilverMenuItem.Type == "Link" || SilverMenuItem.Type == "ListOfItems" || SilverMenuItem.Type == "SingleItem") && SilverMenuItem.TargetType == "_blank")
                {
                    builder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(21);
                    builder.AddComponentParameter(22, "HtmlAttributes", CheckStyleAndTargetType(SilverMenuItem));
                    builder.AddComponentParameter(23, "Id", SilverMenuItem.Id);
                    builder.AddComponentParameter(24, "Text", SilverMenuItem.DisplayText);
                    builder.AddComponentParameter(25, "IconCss", SilverMenuItem.Icon);
                    builder.AddAttribute(26, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        // Children are rendered only when the list is non-empty. That is also the
                        // only case in which SDMMenuItems, which iterates Items without a null
                        // check, is created.
                        if (SilverMenuItem.Items != null && SilverMenuItem.Items.Count > 0)
                        {
                            childBuilder.OpenComponent<SDMMenuItems>(27);
                            childBuilder.AddComponentParameter(28, "ItemsContainer", SilverMenuItem);
                            childBuilder.SetKey(SilverMenuItem);
                            childBuilder.CloseComponent();
                        }
                    }));
                    builder.SetKey(SilverMenuItem);
                    builder.CloseComponent();
                }
                else if (SilverMenuItem.Type == "MainMenuItem")
                {
                    builder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(29);
                    builder.AddComponentParameter(30, "Text", SilverMenuItem.DisplayText);
                    builder.AddComponentParameter(31, "IconCss", SilverMenuItem.Icon);
                    builder.AddAttribute(32, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        if (SilverMenuItem.Items != null && SilverMenuItem.Items.Count > 0)
                        {
                            if (SilverMenuItem.Type != "Seperator" && SilverMenuItem.Type != "ThemeSelector" && SilverMenuItem.Type != "Logout" && SilverMenuItem.Type != "UserProfile")
                            {
                                childBuilder.OpenComponent<SDMMenuItems>(33);
                                childBuilder.AddComponentParameter(34, "ItemsContainer", SilverMenuItem);
                                childBuilder.SetKey(SilverMenuItem);
                                childBuilder.CloseComponent();
                            }
                        }
                    }));
                    builder.SetKey(SilverMenuItem);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<Syncfusion.Blazor.Navigations.MenuItem>(35);
                    builder.AddComponentParameter(36, "HtmlAttributes", CheckStyleAndTargetType(SilverMenuItem));
                    builder.AddComponentParameter(37, "Id", SilverMenuItem.Id);
                    builder.AddComponentParameter(38, "Text", SilverMenuItem.DisplayText);
                    builder.AddComponentParameter(39, "Url", CheckUrl(SilverMenuItem));
                    builder.AddComponentParameter(40, "IconCss", SilverMenuItem.Icon);
                    builder.AddAttribute(41, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        if (SilverMenuItem.Items != null && SilverMenuItem.Items.Count > 0)
                        {
                            if (SilverMenuItem.Type != "Seperator" && SilverMenuItem.Type != "ThemeSelector" && SilverMenuItem.Type != "Logout" && SilverMenuItem.Type != "UserProfile")
                            {
                                childBuilder.OpenComponent<SDMMenuItems>(42);
                                childBuilder.AddComponentParameter(43, "ItemsContainer", SilverMenuItem);
                                childBuilder.SetKey(SilverMenuItem);
                                childBuilder.CloseComponent();
                            }
                        }
                    }));
                    builder.SetKey(SilverMenuItem);
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Runs on every parameter change, so a reused item is re-evaluated for its new
        /// SilverMenuItem. StateHasChanged then renders the result.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {

            isVisible = await methodEvaluator.ValidateVisible(SilverMenuItem);

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// "Link" uses Target as given, "ListOfItems" and "SingleItem" build a route through
        /// ControllerQueryString, and every other type gets an empty string.
        /// </summary>
        public string CheckUrl(SilverMenuItem SilverMenuItem)
        {
            return SilverMenuItem.Type switch
            {
                "Link" => SilverMenuItem.Target,
                "ListOfItems" => ControllerQueryString(SilverMenuItem),
                "SingleItem" => ControllerQueryString(SilverMenuItem),

                _ => "",
            };
        }

        /// <summary>
        /// Returns a new dictionary holding only a class entry. A null Style becomes "", so the
        /// class attribute is always present.
        /// </summary>
        private Dictionary<string, object> CheckStyleAndTargetType(SilverMenuItem SilverMenuItem)
        {
            var htmlAttributes = new Dictionary<string, object> {
                { "class", SilverMenuItem.Style ?? "" },
            };

            return htmlAttributes;
        }

        /// <summary>
        /// SingleItem with Target "orders" and exactly one parameter whose Value is "42" gives
        /// "/orders/42". With zero parameters, or two or more, it gives "/orders". Other types with
        /// no parameters give "/orders", and with parameters status=open and page=2 they give
        /// "/orders?status=open&amp;page=2".
        /// </summary>
        public string ControllerQueryString(SilverMenuItem SilverMenuItem)
        {
            if (SilverMenuItem.Type == "SingleItem")
            {
                if (SilverMenuItem.Parameters != null && SilverMenuItem.Parameters.Count == 1)
                {
                    // Only the single parameter's Value is used, and it is appended as a path
                    // segment. Its PropertyName is dropped.
                    return "/" + SilverMenuItem.Target + "/" + SilverMenuItem.Parameters.FirstOrDefault()?.Value;
                }
                else return "/" + SilverMenuItem.Target;
            }
            else
            {
                if (SilverMenuItem.Parameters == null || SilverMenuItem.Parameters.Count == 0)
                {
                    return "/" + SilverMenuItem.Target;
                }
                else
                {
                    // An empty parsed collection serves as a builder whose ToString URL-encodes
                    // the names and values into key=value pairs joined by '&'.
                    var parameters = HttpUtility.ParseQueryString(string.Empty);

                    foreach (Parameter item in SilverMenuItem.Parameters)
                    {
                        parameters.Add(item.PropertyName, item.Value);
                    }

                    return "/" + SilverMenuItem.Target + "?" + parameters.ToString();
                }
            }
        }
    }
}
