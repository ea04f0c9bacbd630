/*
 * Lays out the authenticated application shell. Signed-in users get a sidebar and header menu
 * built from the current solution's dynamic menus, the page body, a development-only editor button
 * and notification panels; anonymous users get the login component instead. Initialization
 * redirects to /maintenance in maintenance mode, subscribes to refresh, theme and app-reload
 * events, and for authenticated users loads the menus and a per-user preferences cookie. The
 * stored theme decides whether dark stylesheets go into the page head. Dispose removes the event
 * subscriptions.
 */
using System.Security.Claims;
using Blazored.Toast;
using Blazored.Toast.Configuration;
using Blazored.Toast.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using Silver.Application;
using Silver.Blazor.ExtendedServices;
using Silver.Blazor.Models;
using Silver.Configuration;
using Silver.Models.SilverMenus;
using Silver.Services;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration.UserSecrets;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Silver.Blazor.Components.General;
using Silver.Blazor.Navigation;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;

namespace Silver.Blazor.Components.Shared
{
    public class SilverMainLayout : LayoutComponentBase, IDisposable
    {
        public List<SilverDynamicMenu>? Menus { get; set; }

        [Inject]
        public ISolutionService solutionService { get; set; }
        [Inject]
        private Microsoft.AspNetCore.Hosting.IWebHostEnvironment env { get; set; }
        [Inject]
        private UserPreferences userPreferences { get; set; }
        [Inject]
        private ISilverCookieService silverCookieService { get; set; }
        [Inject]
        private AuthenticationStateProvider authStateProvider { get; set; }
        [Inject]
        private ISilverJsHandler jsHandler { get; set; }
        [Inject]
        private ICssService cssService { get; set; }
        /// <summary>
        /// Drives the sidebar's "show"/"collapse" class: the arrow link sets it false, and the
        /// header menu's OnSideBarOpen callback sets it to whatever value it passes.
        /// </summary>
        public bool SidebarToggle = true;
        public string Target = ".maincontent";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "silver-page");
            builder.OpenComponent<AuthorizeView>(2);
            // The Authorized fragment ignores the authentication state it receives and always
            // renders BuildAuthorizedContent.
            builder.AddComponentParameter(3, "Authorized", (RenderFragment<AuthenticationState>)(context => BuildAuthorizedContent));
            builder.AddComponentParameter(4, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => loginContent =>
            {
                loginContent.OpenComponent<Silver.Blazor.Components.User.Login>(0);
                loginContent.CloseComponent();
            }));
            builder.CloseComponent();
            // Toasts and the dialog provider sit outside AuthorizeView, so they render for
            // signed-in and anonymous users alike.
            builder.OpenComponent<BlazoredToasts>(5);
            builder.AddComponentParameter(6, "Position", ToastPosition.BottomRight);
            builder.CloseComponent();
            builder.OpenComponent<SfDialogProvider>(7);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildHeadContent(RenderTreeBuilder builder)
        {
            // Dark stylesheets are added for theme "Dark", or for "Auto" while the system reports
            // dark mode; any other value, or null preferences, leaves only the custom styling
            // component.
            if (userPreferences is not null && (userPreferences.Theme == "Dark" || (userPreferences.Theme == "Auto" && userPreferences.SystemIsDarkMode)))
            {
                builder.AddMarkupContent(0, "<link rel=\"stylesheet\" href=\"_content/Silver.Blazor/css/darkTheme.css\">\n<link href=\"_content/Brism/prism-vsc-dark-plus.css\" rel=\"stylesheet\">");
            }
            builder.OpenComponent<CustomStylingComponent>(1);
            builder.CloseComponent();
        }

        private void BuildAuthorizedContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<HeadContent>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)BuildHeadContent);
            builder.CloseComponent();

            // The aside appears only when at least one Accordion or MenuColumn menu exists, so a
            // solution with only menu bars has no sidebar.
            if (_sideMenus != null && _sideMenus.Count > 0)
            {
                builder.OpenElement(2, "aside");
                builder.AddAttribute(3, "class", "d-flex flex-column h-100 " + (SidebarToggle ? "show" : "collapse") + " ");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "d-flex flex-row align-items-center m-2");
                builder.OpenElement(6, "a");
                builder.AddAttribute(7, "class", "flex-grow-1 hand");
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SidebarToggle = false; }));
                // Preventing the default keeps the anchor from navigating, so the click only
                // collapses the sidebar.
                builder.AddEventPreventDefaultAttribute(9, "onclick", true);
                builder.AddMarkupContent(10, "<i class=\"fas fa-arrow-left fa-3x\"></i>");
                builder.CloseElement();
                builder.OpenComponent<SilverAppLogo>(11);
                builder.AddComponentParameter(12, "MaxWidth", "170px");
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenComponent<SilverNavMenu>(13);
                builder.AddComponentParameter(14, "Menus", _sideMenus);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(15, "main");
            builder.AddAttribute(16, "style", "height:100% !important;");
            if (_menuBars != null && _menuBars.Count > 0)
            {
                builder.OpenComponent<HeaderMenu>(17);
                builder.AddComponentParameter(18, "MenuBars", _menuBars);
                builder.AddComponentParameter(19, "OnSideBarOpen", EventCallback.Factory.Create<bool>(this, (bool open) => { SidebarToggle = open; }));
                builder.AddComponentParameter(20, "ShowSideBarToggle", SidebarToggle);
                builder.CloseComponent();
            }
            builder.OpenElement(21, "section");
            builder.AddContent(22, Body);
            builder.CloseElement();
            builder.CloseElement();

            // The wrench button that opens /editor exists only in the Development environment.
            if (env.IsDevelopment())
            {
                builder.OpenComponent<SfFab>(23);
                builder.AddComponentParameter(24, "Position", FabPosition.BottomRight);
                builder.AddComponentParameter(25, "IconCss", "fas fa-wrench");
                builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateEditor));
                builder.AddComponentParameter(27, "Visible", env.IsDevelopment());
                builder.CloseComponent();
            }

            builder.OpenComponent<UserNotificationHandler>(28);
            builder.CloseComponent();
            builder.OpenComponent<OutgoingAuthorizationPanel>(29);
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            SilverApplication silverApplication = SilverApplication.Instance;

            // The maintenance check from OnInitialized is repeated here so the layout still
            // redirects whenever it receives parameters again.
            if (silverApplication.Configuration.MaintenanceMode)
            {
                NavManager.NavigateTo("/maintenance");
            }
        }

        private bool _preferencesLoaded;
        private List<SilverDynamicMenu> _sideMenus = new List<SilverDynamicMenu>();
        private List<SilverDynamicMenu> _menuBars = new List<SilverDynamicMenu>();

        protected override async Task OnInitializedAsync()

        {
            // Once preferences have been read, a repeat call returns immediately.
            if (_preferencesLoaded) return;
            var authState = await authStateProvider.GetAuthenticationStateAsync();
            // Only an explicit false stops here; when User or Identity is null the comparison is
            // null, not false, so loading carries on.
            if (authState.User?.Identity?.IsAuthenticated == false) { return; }

            LoadMenu();
            var userId = silverCookieService.GetUserId(authState);

                // A user id of 42, for example, reads the cookie "Preference:42". A missing or
                // empty cookie keeps the injected preferences.
                string cookieName = "Preference:" + userId;
                string jsonCookie = await jsHandler.GetCookie(cookieName);
                if (!string.IsNullOrEmpty(jsonCookie))
                {
                    // The deserialized object replaces the reference that BuildHeadContent and
                    // OnThemeChange use from then on.
                    userPreferences = JsonConvert.DeserializeObject<UserPreferences>(jsonCookie);
                }

            _preferencesLoaded = true;
        }


        private void NavigateEditor()
        {
            NavManager.NavigateTo("/editor");
        }

        private void LoadMenu()
        {
            var solution = solutionService.GetCurrentSolution();
            if (solution is not null)
            {
                // Menus are split by Type: "Accordion" and "MenuColumn" go to the sidebar and
                // "MenuBar" to the header. Any other type stays only in Menus.
                Menus = solutionService.GetSolutionConfigurations(solution).Building.DynamicMenus.Menus.ToList();

                _sideMenus = Menus.Where(x => x.Type == "Accordion" || x.Type=="MenuColumn").ToList();
                _menuBars = Menus.Where(x => x.Type == "MenuBar").ToList();
            }
            // Without a current solution, Menus becomes an empty list, while the sidebar and bar
            // lists keep their earlier values.
            if (Menus is null)
            {
                Menus = new List<SilverDynamicMenu>();
            }
        }

        private void OnSideBarOpen()
        {
            appState.NotifySideBarOpened();
        }

        private void OnSideBarClose()
        {
            appState.NotifySidebarClosed();
        }

        [Inject]
        private IAppState appState { get; set; }

        protected override void OnInitialized()
        {
            if (SilverApplication.Instance.Configuration.MaintenanceMode)
            {
                NavManager.NavigateTo("/maintenance");
            }

            // Each of these subscriptions is undone in Dispose. The static OnAppReload event keeps
            // this instance referenced until then.
            userService.RefreshRequested += Refresh;
            appState.OnThemeChange += OnThemeChange;
            SilverApplication.OnAppReload += OnAppReload;
        }
        private void OnThemeChange(string theme)
        {
            // Changing the theme and re-rendering makes BuildHeadContent choose its stylesheets
            // again.
            userPreferences.Theme = theme;
            Refresh();
        }

        private void OnAppReload(string x)
        {
            try
            {
                // forceLoad reloads the current address from the server. A NavigationException is
                // written to the console and then rethrown.
                NavManager.NavigateTo(NavManager.Uri, forceLoad: true);
            }
            catch (NavigationException e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        [Inject] private AuthenticationStateProvider authenticationStateProvider { get; set; }

        [Inject] private NavigationManager? NavManager { get; set; }

        [Inject] private IUserService userService { get; set; }
        private void Refresh()
        {
            // Event handlers can run outside the renderer's synchronization context, so the
            // re-render is dispatched through InvokeAsync.
            this.InvokeAsync(StateHasChanged);
        }

        void IDisposable.Dispose()
        {
            userService.RefreshRequested -= Refresh;
            appState.OnThemeChange -= OnThemeChange;
            SilverApplication.OnAppReload -= OnAppReload;
        }
    }
}
