/*
 * Provides the main page shell. Signed-in users get a header bar, an overlay sidebar with logo and
 * navigation menu, and the routed Body; anonymous users get the Login component, and a toast host
 * is rendered in both cases. SidebarToggle drives the sidebar's IsOpen and is set by the header
 * and sidebar buttons and by the sidebar's IsOpenChanged callback. The sidebar's open and close
 * events switch mainWidthClass and notify the shared app state. The layout also re-renders when
 * the user service requests a refresh, and it forces a full page reload when the application
 * raises its reload event.
 */
using Blazored.Toast;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Silver.Application;
using Silver.Blazor.Components;
using Silver.Blazor.Components.User;
using Silver.Blazor.ExtendedServices;
using Silver.Configuration;
using Silver.Services;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;

namespace Silver.Blazor.Shared
{
    public class SilverMainLayout:LayoutComponentBase, IDisposable {
        [Inject]
        public IIndexButtonService IndexButtonService { get; set; }


        [Inject] NavigationManager navManager { get; set;  }
        [Inject] IAppState appState { get; set; }
        [Inject] IUserService userService { get; set; }

        /// <summary>
        /// Starts true, so the sidebar is open on first render; the bars button reopens it and the
        /// arrow button closes it.
        /// </summary>
        public bool SidebarToggle = true;
        /// <summary>
        /// Either empty or 'shrinked', appended to the main content div's class while the sidebar
        /// is open.
        /// </summary>
        private string mainWidthClass = "";
        public string Target = ".maincontent";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "page");
            // Attribute-only entries like this one are the scoped-CSS marker that this layout's
            // isolated styles match, so styled elements must keep it.
            __builder.AddAttribute(2, "b-7ziwl6hx4e");
            __builder.OpenElement(3, "main");
            __builder.AddAttribute(4, "class", "w-100");
            __builder.AddAttribute(5, "b-7ziwl6hx4e");
            __builder.OpenComponent<AuthorizeView>(6);
            __builder.AddAttribute(7, "Authorized", (RenderFragment<AuthenticationState>)(context => RenderAuthorized));
            // Sequence numbers here continue after the 8–56 range used by RenderAuthorized and
            // RenderSidebarContent.
            __builder.AddAttribute(57, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => loginBuilder =>
            {
                loginBuilder.OpenComponent<Login>(58);
                loginBuilder.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.OpenComponent<BlazoredToasts>(60);
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        private void RenderAuthorized(RenderTreeBuilder builder)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "header-bar d-flex");
            builder.AddAttribute(10, "b-7ziwl6hx4e");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "logout");
            builder.AddAttribute(13, "b-7ziwl6hx4e");
            builder.OpenElement(14, "a");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SidebarToggle = true; }));
            builder.AddAttribute(16, "class", "ml-2 mt-2");
            // Prevents the anchor's default click action so only the callback runs.
            builder.AddEventPreventDefaultAttribute(17, "onclick", true);
            builder.AddAttribute(18, "b-7ziwl6hx4e");
            builder.AddMarkupContent(19, "<i class=\"fas fa-bars fa-3x\" b-7ziwl6hx4e></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n                    <div class=\"flex-grow-1\" b-7ziwl6hx4e></div> \r\n                    ");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "mr-1");
            builder.AddAttribute(23, "b-7ziwl6hx4e");
            builder.OpenComponent<IndexButtonsView>(24);
            // The button list is fetched from the service on every render of this fragment.
            builder.AddAttribute(25, "IndexButtons", IndexButtonService.GetIndexButtons());
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<SfSidebar>(27);
            // The Over type lays the sidebar on top of the page; the 'shrinked' class set in
            // OnSideBarOpen narrows the main area alongside it.
            builder.AddAttribute(28, "Type", SidebarType.Over);
            builder.AddAttribute(29, "OnOpen", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.EventArgs>(this, OnSideBarOpen));
            builder.AddAttribute(30, "EnableGestures", true);
            builder.AddAttribute(31, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.Navigations.EventArgs>(this, OnSideBarClose));
            builder.AddAttribute(32, "IsOpen", SidebarToggle);
            // Keeps SidebarToggle in step when the sidebar opens or closes by itself, for example
            // by a swipe gesture, so the next render passes the current state.
            builder.AddAttribute(33, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, value => { SidebarToggle = value; }));
            builder.AddAttribute(34, "ChildContent", (RenderFragment)RenderSidebarContent);
            builder.CloseComponent();

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "main " + mainWidthClass);
            builder.AddAttribute(55, "b-7ziwl6hx4e");
            builder.AddContent(56, Body);
            builder.CloseElement();
        }

        private void RenderSidebarContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "d-flex flex-column h-100");
            builder.AddAttribute(37, "b-7ziwl6hx4e");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "d-flex flex-row align-items-center m-2");
            builder.AddAttribute(40, "b-7ziwl6hx4e");
            builder.OpenElement(41, "a");
            builder.AddAttribute(42, "class", "flex-grow-1");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SidebarToggle = false; }));
            builder.AddEventPreventDefaultAttribute(44, "onclick", true);
            builder.AddAttribute(45, "b-7ziwl6hx4e");
            builder.AddMarkupContent(46, "<i class=\"fas fa-arrow-left fa-3x\" b-7ziwl6hx4e></i>");
            builder.CloseElement();
            builder.OpenComponent<SilverAppLogo>(48);
            builder.AddAttribute(49, "MaxWidth", "170px");
            builder.CloseComponent();
            builder.CloseElement();
            builder.OpenComponent<SilverNavMenu>(51);
            builder.CloseComponent();
            builder.CloseElement();
        }

        void OnSideBarOpen()
        {
            mainWidthClass = "shrinked";
            appState.NotifySideBarOpened() ;
        }

        void OnSideBarClose()
        {

            mainWidthClass = "";
            appState.NotifySidebarClosed();
        }
        protected override void OnInitialized()
        {
            // Another component can ask for a redraw through the user service; Refresh goes
            // through InvokeAsync because the event may fire outside the renderer's
            // synchronization context.
            userService.RefreshRequested += Refresh;
        }
        protected override void OnAfterRender(bool firstRender)
        {
            // This subscribes on the first render only, so the static event holds one handler
            // for this layout; Dispose removes it.
            if (!firstRender)
            {
                return;
            }
            // Reloads the current address with forceLoad, so the browser fetches the app afresh
            // rather than routing in place.
            appReloadHandler = s =>
            {
                try
                {
                    navManager.NavigateTo(navManager.Uri, true);
                }
                catch (NavigationException)
                {
                    throw;
                }
            };
            SilverApplication.OnAppReload += appReloadHandler;
        }

        private Action<string> appReloadHandler;

        public void Dispose()
        {
            // Unsubscribes the reload handler so the static event no longer keeps this layout
            // alive after it is torn down.
            SilverApplication.OnAppReload -= appReloadHandler;
        }

        private void Refresh()
        {
            InvokeAsync(StateHasChanged);
        }
    }
}
