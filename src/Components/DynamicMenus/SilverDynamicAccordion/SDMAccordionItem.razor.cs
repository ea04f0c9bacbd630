/*
 * Renders one entry of a recursive accordion menu, with markup chosen from the menu item's Type
 * string. Link-like types become anchors, and a custom component type embeds a component found in
 * a cascaded list. Logout, user profile and separator types get their own blocks, and any other
 * type gets a plain icon-and-text header. Header-type items with children get a toggle button and
 * a nested SDMAccordion one level deeper. Expansion is stored on the menu item model itself and is
 * flipped by the button or set after the pointer hovers for half a second.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Blazor.Components.General;
using Silver.Blazor.Components.User;
using Silver.Blazor.Models;
using Silver.Models.EditModel.BusinessEntity;
using Silver.Models.SilverMenus;
using Silver.Services;
using System.Web;

namespace Silver.Blazor.Components.DynamicMenus.SilverDynamicAccordion
{
    public class SDMAccordionItem:SilverSolutionComponentBase
    {
        private bool expanded { get; set; }
        [Parameter]
        public SilverMenuItem SilverMenuItem { get; set; }

        [CascadingParameter(Name = "CustomComponentList")] public List<CustomComponentInfo> CustomComponentList { get; set; }

        [Inject] private NavigationManager Navigation { get; set; } = null!;

        [Inject] IValueEvaluatorService valEvaluator { get; set; } = null!;

        /// <summary>
        /// Set by OnParametersSet for custom component items. It is null when no entry's FullName
        /// equals the item's Target.
        /// </summary>
        private CustomComponentInfo componentInfo;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // An empty Enable means enabled. Otherwise the text is parsed as a bool, so anything
            // that fails to parse counts as disabled.
            var isEnabled = CheckBCallOnDisable(SilverMenuItem);
            var headerClass = "accordion-item-header " + (isEnabled ? "" : "disabled");
            var icon = SilverMenuItem.Icon ?? "";
            // Every type except these three gets the standard header block. The type strings,
            // including the spelling "Seperator", must match the menu data exactly.
            var isHeaderType = SilverMenuItem.Type != "Seperator" && SilverMenuItem.Type != "Logout" && SilverMenuItem.Type != "UserProfile";
            var hasChildren = SilverMenuItem.Items != null && SilverMenuItem.Items.Count > 0;

            builder.OpenComponent<ErrorsComponent>(0);
            // Passes a fresh copy of the evaluator's current errors on every render.
            builder.AddAttribute(1, "Errors", valEvaluator.Errors.ToList());
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            // Combines the item's own style, a type-based class and an expanded or shrink marker.
            // A null Style leaves only the leading spaces.
            builder.AddAttribute(3, "class", SilverMenuItem.Style + "  " + CheckAccordionItemClass() + " " + (SilverMenuItem.Expanded ? "expanded" : "shrink"));
            builder.AddAttribute(4, "Id", SilverMenuItem.Id);

            if (isHeaderType)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", headerClass);

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "accordion-item-header-text");
                // Indents 15 pixels per nesting level, so an item at Dept 2 gets 30px. The padding
                // is 0 when CheckPadding says the type is not indented.
                builder.AddAttribute(9, "style", "padding-left:" + (CheckPadding() ? Dept * 15 : 0) + "px");
                builder.AddAttribute(10, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OpensOnHover));
                builder.AddAttribute(11, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, CancelOpen));

                // Types outside the link and custom-component group, such as a plain heading, show
                // an icon and text with no link.
                if (SilverMenuItem.Type != "Link" && SilverMenuItem.Type != "ListOfItems" && SilverMenuItem.Type != "SingleItem" && SilverMenuItem.Type != "CustomComponent")
                {
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "icon-container");
                    builder.OpenElement(14, "i");
                    builder.AddAttribute(15, "class", icon);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(16, "\n");
                    builder.OpenElement(17, "div");
                    builder.AddContent(18, SilverMenuItem.DisplayText);
                    builder.CloseElement();
                }
                else if (SilverMenuItem.Type == "CustomComponent")
                {
                    // The icon beside a custom component is shown only when the item inherits the
                    // common style.
                    if (SilverMenuItem.InheritStyle)
                    {
                        builder.OpenElement(19, "div");
                        builder.AddAttribute(20, "class", "icon-container");
                        builder.OpenElement(21, "i");
                        builder.AddAttribute(22, "class", icon);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.OpenComponent<EmbeddedComponent>(23);
                    builder.AddAttribute(24, "ComponentInfo", componentInfo);
                    builder.AddAttribute(25, "ComponentName", SilverMenuItem.Target);
                    builder.AddAttribute(26, "Properties", SilverMenuItem.Parameters.ToList());
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenElement(27, "a");
                    // Adds "active" when the item's target matches the current location.
                    builder.AddAttribute(28, "class", "text-decoration-none text-dark d-flex " + CheckActiveUrl());
                    builder.AddAttribute(29, "target", SilverMenuItem.TargetType);
                    builder.AddAttribute(30, "href", GetLink(SilverMenuItem));
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "icon-container");
                    builder.OpenElement(33, "i");
                    builder.AddAttribute(34, "class", icon);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(35, "\n");
                    builder.OpenElement(36, "div");
                    builder.AddContent(37, SilverMenuItem.DisplayText);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                if (hasChildren)
                {
                    builder.OpenElement(38, "button");
                    builder.AddAttribute(39, "type", "button");
                    builder.AddAttribute(40, "class", "btn accordion-btn");
                    // Flipping Expanded on the shared model changes both this item's class and the
                    // button's chevron on the re-render that follows the click.
                    builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SilverMenuItem.Expanded = !SilverMenuItem.Expanded));
                    // Uses the same Enable parsing as the header class, so a disabled item's
                    // children cannot be toggled open.
                    builder.AddAttribute(42, "disabled", !CheckBCallOnDisable(SilverMenuItem));
                    builder.OpenElement(43, "i");
                    builder.AddAttribute(44, "class", "fas  " + (SilverMenuItem.Expanded ? "fa-chevron-up" : "fa-chevron-down"));
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            if (SilverMenuItem.Type == "Logout")
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", headerClass);
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "accordion-item-header-text");
                builder.AddAttribute(49, "style", "padding-left:" + (CheckPadding() ? Dept * 15 : 0) + "px");
                builder.AddAttribute(50, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OpensOnHover));
                builder.AddAttribute(51, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, CancelOpen));
                builder.OpenComponent<LogoutButton>(52);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (SilverMenuItem.Type == "UserProfile")
            {
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", headerClass);
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "accordion-item-header-text");
                builder.AddAttribute(57, "style", "padding-left:" + (CheckPadding() ? Dept * 15 : 0) + "px");
                builder.AddAttribute(58, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, OpensOnHover));
                builder.AddAttribute(59, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, CancelOpen));
                builder.OpenComponent<LogOut>(60);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            if (SilverMenuItem.Type == "Seperator")
            {
                builder.AddMarkupContent(61, "<hr>");
            }

            // Children of Logout, UserProfile and Seperator items are never rendered, because
            // those types are not header types.
            if (hasChildren && isHeaderType)
            {
                builder.OpenComponent<SDMAccordion>(62);
                // The child accordion gets the next depth level, which drives the deeper
                // indentation.
                builder.AddAttribute(63, "Dept", Dept + 1);
                builder.AddAttribute(64, "ItemsContainer", SilverMenuItem);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        protected override void OnParametersSet()
        {
            // Runs before each render that follows a parameter change. Custom component items need
            // CustomComponentList to be cascaded for this lookup.
            if (SilverMenuItem.Type == "CustomComponent")
            {
                componentInfo = CustomComponentList.FirstOrDefault(x => x.FullName == SilverMenuItem.Target);
            }
        }

        /// <summary>
        /// A SingleItem with exactly one parameter puts its value in the path, so target Orders
        /// with value 42 gives "/Orders/42". Otherwise a SingleItem gives "/Orders". Other types
        /// with no parameters also get the bare target. With parameters, each name and value pair
        /// becomes a query pair, such as "/Orders?Status=open&amp;Page=2".
        /// </summary>
        public string ControllerQueryString(SilverMenuItem menuItem)
        {
            if (menuItem.Type== "SingleItem")
            {
                if (menuItem.Parameters != null && menuItem.Parameters.Count == 1)
                {
                    return "/" + menuItem.Target + "/" + menuItem.Parameters.FirstOrDefault()?.Value;
                }
                else
                {
                    return "/" + menuItem.Target;
                }
            }
            
            if (menuItem.Parameters == null || menuItem.Parameters.Count == 0)
            {
                return "/" + menuItem.Target;
            }
            // The collection returned for an empty string URL-encodes names and values in
            // ToString, which a plain NameValueCollection would not do.
            var query = HttpUtility.ParseQueryString(string.Empty);

            foreach (var p in menuItem.Parameters)
            {
                query.Add(p.PropertyName, p.Value);
            }
            return "/" + menuItem.Target + "?" + query.ToString();
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case. A failed parse leaves result
        /// false, so a value such as "yes" disables the item.
        /// </summary>
        private bool CheckBCallOnDisable(SilverMenuItem menuItem)
        {
            if (!string.IsNullOrEmpty(menuItem.Enable))
            {
                bool result;
                bool.TryParse(menuItem.Enable, out result);
                return result;
            }
            else
            {
                return true;
            }
        }

        private bool ValidateBasementCallBoolean(string bCall)
        {
            
            return true;
        }

        /// <summary>
        /// Only these three types produce a link. Any other type gets an empty string, though the
        /// render only calls this for the link-like types.
        /// </summary>
        public string GetLink(SilverMenuItem menuItem)
        {
            return menuItem.Type switch
            {
                "Link" => menuItem.Target,
                "ListOfItems" => ControllerQueryString(menuItem),
                "SingleItem" => ControllerQueryString(menuItem),
                _ => ""
            };
        }

        /// <summary>
        /// The target counts as active only when it equals the full current URI, or the URI with
        /// BaseUri removed. The removed form has no leading slash and still includes any query
        /// string.
        /// </summary>
        private string CheckActiveUrl()
        {
            var currentUri = Navigation.Uri;
            var currentPath = Navigation.Uri.Replace(Navigation.BaseUri, "");
            if (SilverMenuItem.Target == currentUri || SilverMenuItem.Target == currentPath)
            {
                return "active";
            }
            else
            {
                return "";
            }

        }
        /// <summary>
        /// Marks a pending open, waits 500 ms, then expands only if the pointer has not left in the
        /// meantime, the item is not click-to-open and it is not already expanded. The event
        /// callback re-renders the component after this task completes.
        /// </summary>
        private async Task OpensOnHover(MouseEventArgs args)
        {
            openProcess = true;
            await Task.Delay(500);
            if (!SilverMenuItem.OpenOnClick && !SilverMenuItem.Expanded && openProcess)
            {
                SilverMenuItem.Expanded = true;
            }

        }

        private async Task CancelOpen()
        {
            openProcess = false;
        }
        /// <summary>
        /// Shared by the hover and leave handlers. Because a new mouseover sets it back to true, an
        /// earlier pending delay can still expand the item if the pointer returns within that
        /// delay.
        /// </summary>
        private bool openProcess { get; set; }

        /// <summary>
        /// With InheritStyle, every type gets "accordion-item" except separators, which get
        /// "seperator". Without it, Logout, UserProfile, Seperator and CustomComponent get their
        /// own classes, and everything else gets "accordion-item".
        /// </summary>
        private string CheckAccordionItemClass()
        {
            if (SilverMenuItem.InheritStyle)
            {
                if (SilverMenuItem.Type == "Logout")
                {
                    return "accordion-item";
                }
                else
                {
                    if (SilverMenuItem.Type == "UserProfile")
                    {
                        return "accordion-item";
                    }
                    else
                    {
                        if (SilverMenuItem.Type == "Seperator")
                        {
                            return "seperator";
                        }
                        else
                        {
                            if (SilverMenuItem.Type == "CustomComponent")
                            {
                                return "accordion-item";
                            }
                            else
                            {
                                return "accordion-item";
                            }
                        }
                    }
                }
            }
            else
            {
                if (SilverMenuItem.Type == "Logout")
                {
                    return "Logout";
                }
                else
                {
                    if (SilverMenuItem.Type == "UserProfile")
                    {
                        return "user-profile";
                    }
                    else
                    {
                        if (SilverMenuItem.Type == "Seperator")
                        {
                            return "seperator";
                        }
                        else
                        {
                            if (SilverMenuItem.Type == "CustomComponent")
                            {
                                return "custom-component";
                            }
                            else
                            {
                                return "accordion-item";
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Separators are never indented. Custom components are indented only when they inherit the
        /// common style, and all other types are always indented.
        /// </summary>
        private bool CheckPadding()
        {
            if (SilverMenuItem.InheritStyle)
            {
                if (SilverMenuItem.Type != "Seperator")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (SilverMenuItem.Type == "Seperator")
                {
                    return false;
                }
                else
                {
                    if (SilverMenuItem.Type == "CustomComponent")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        /// <summary>
        /// Nesting level used for indentation. It stays 0 unless a parent passes it, and nested
        /// accordions receive this value plus one.
        /// </summary>
        [Parameter]
        public int Dept { get; set; }

    }
}
