/*
 * Top-level dynamic menu. Each time parameters are set, it asks the method evaluator whether the
 * whole menu is visible and shows a toast if that evaluation throws. When visible and not
 * reloading, it renders a Syncfusion SfMenu, vertical for Type "MenuColumn" and horizontal
 * otherwise, containing an ItemSelected hook and the recursive SDMMenuItems tree. SelectItem
 * handles clicks: the fixed theme Ids and theme-selector items write a preference cookie through
 * SetCookie, and other items navigate according to their TargetType after a lookup by Id in the
 * flattened tree. ChangeState briefly removes and restores the menu so it is built again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Silver.Blazor.Components.Base;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Models;
using Silver.Models.Enums;
using Silver.Models.SilverMenus;
using Silver.Services;
using Blazored.Toast.Services;
using Newtonsoft.Json;
using Syncfusion.Blazor.Navigations;

namespace Silver.Blazor.Components.DynamicMenus.SilverDynamicMenu
{
    public class SilverDynamicMenuComponent : SilverSolutionComponentBase
    {
        /// <summary>
        /// Stays false until the evaluator returns true. If evaluation throws, the previous value
        /// is kept, so a first failure leaves the menu hidden.
        /// </summary>
        private bool isVisible = false;

        private SDMMenuItems sdmMenuItems;

        /// <summary>
        /// Set only by ChangeState; while true, the SfMenu is left out of the render.
        /// </summary>
        private bool isLoading;

        [Parameter]
        public Silver.Models.SilverMenus.SilverDynamicMenu Menu { get; set; }

        [Inject]
        private IToastService toastService { get; set; } = null;

        [Inject]
        private IMethodEvaluator methodEvaluator { get; set; } = null;

        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; } = null;

        [Inject]
        private NavigationManager navManager { get; set; } = null;

        [Inject]
        private UserPreferences userPreferences { get; set; } = null;

        [Inject]
        private ISilverCookieService silverCookieService { get; set; } = null;

        [Inject]
        private IAppState appState { get; set; } = null;

        [Inject]
        private ISilverJsHandler jsHandler { get; set; } = null;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "dynamic-menu-container");
            // The min-height keeps 40px of space reserved while the menu is hidden or reloading.
            builder.AddAttribute(2, "style", "min-height:40px;");
            if (Menu != null && !isLoading && isVisible)
            {
                builder.OpenComponent<SfMenu<Syncfusion.Blazor.Navigations.MenuItem>>(3);
                builder.AddComponentParameter(4, "Orientation", Menu.Type == "MenuColumn"
                    ? Syncfusion.Blazor.Navigations.Orientation.Vertical
                    : Syncfusion.Blazor.Navigations.Orientation.Horizontal);
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.OpenComponent<MenuEvents<Syncfusion.Blazor.Navigations.MenuItem>>(6);
                    // All clicks anywhere in the nested tree arrive at SelectItem through this
                    // single callback.
                    menuBuilder.AddComponentParameter(7, "ItemSelected",
                        EventCallback.Factory.Create<MenuEventArgs<Syncfusion.Blazor.Navigations.MenuItem>>(this, SelectItem));
                    menuBuilder.CloseComponent();

                    if (Menu.Items != null && Menu.Items.Count > 0)
                    {
                        menuBuilder.OpenComponent<SDMMenuItems>(8);
                        menuBuilder.AddComponentParameter(9, "ItemsContainer", Menu);
                        // Keying on Menu means a different Menu instance replaces the SDMMenuItems
                        // subtree rather than updating it.
                        menuBuilder.SetKey(Menu);
                        menuBuilder.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            try
            {
                // If this throws, the toast shows the exception message and isVisible keeps its
                // earlier value.
                isVisible = await methodEvaluator.ValidateVisible(Menu);
            }
            catch (Exception e)
            {
                toastService.ShowError(e.Message);
            }

            await InvokeAsync(StateHasChanged);
        }

        public async Task SelectItem(MenuEventArgs<Syncfusion.Blazor.Navigations.MenuItem> arg)
        {
            // Clicks on items with neither an Id nor HtmlAttributes are ignored.
            if (string.IsNullOrEmpty(arg.Item.Id) && arg.Item.HtmlAttributes == null)
            {
                return;
            }

            if (arg.Item.Id == "DarkTheme")
            {
                await SetCookie("Dark");
            }

            if (arg.Item.Id == "LightTheme")
            {
                await SetCookie("Light");
            }

            // Flatten walks each top-level item depth-first, parent before children. Items A
            // (children B and C) and D give the list A, B, C, D, so items at any depth can be
            // matched.
            var flatList = Menu.Items
                .SelectMany(x => Flatten(x))
                .ToList();

            // The first item with the clicked Id wins. If none matches, target is null and each
            // null-conditional check below is false, so nothing more happens.
            var target = flatList.FirstOrDefault(x => x.Id == arg.Item.Id);

            // For a theme-selector target, the item's Name is stored as the theme.
            if (target?.TargetType == "ThemeSelector")
            {
                await SetCookie(target.Name);
            }

            // "_blank" opens through the JS handler, and "_self" uses NavigationManager without
            // forcing a page load or replacing the history entry. Any other TargetType causes no
            // navigation.
            if (target?.TargetType == "_blank")
            {
                await jsHandler.NavigateTo(target.Target, target.TargetType);
            }
            else if (target?.TargetType == "_self")
            {
                navManager.NavigateTo(target.Target, false, false);
            }
        }

        /// <summary>
        /// Lazy recursive generator; a null Items list ends that branch.
        /// </summary>
        private IEnumerable<SilverMenuItem> Flatten(SilverMenuItem menuItem)
        {
            // First, return the current item itself
            yield return menuItem;

            // Recursively return the children (if any) of the current item
            if (menuItem.Items != null)
            {
                foreach (var child in menuItem.Items)
                {
                    // Recursively flatten the children
                    foreach (var descendant in Flatten(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }


        /// <summary>
        /// Sets isLoading so a render drops the SfMenu, waits 5 ms, then clears it and renders
        /// again. The menu and its item components are therefore recreated rather than diffed.
        /// </summary>
        public async Task ChangeState()
        {
            isLoading = true;
            await InvokeAsync(StateHasChanged);

            await Task.Delay(5);
            isLoading = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The cookie name is "Preference:" plus the user id, so user id "u1" gives
        /// "Preference:u1". The injected UserPreferences object is updated and serialized as a
        /// whole, and app state is notified only after the cookie write has completed.
        /// </summary>
        private async Task SetCookie(string theme)
        {
            var authState = await authStateProvider.GetAuthenticationStateAsync();
            string userId = silverCookieService.GetUserId(authState);
            string cookieName = "Preference:" + userId;


            userPreferences.UserId = userId;
            userPreferences.Theme = theme;

            var json = JsonConvert.SerializeObject(userPreferences);

            await jsHandler.SetCookie<string>(cookieName, json, false);
            appState.NotifyThemeChanged(theme);
        }
    }
}
